/*
 * Lazily created singleton holding the first-play guide flag. The flag starts from whether the
 * current user's account is new, and UseGuide clears it and also stores a marker in PlayerPrefs.
 */
using UnityEngine;

public class FirstGameExperience
{
    static FirstGameExperience _inst = null;
    public static FirstGameExperience Inst
    {
        get
        {
            if (_inst == null)
            {
                _inst = new FirstGameExperience();
                // Init reads Main.Inst.gameManager.UserMgr, so the first access to Inst must come
                // after those are ready.
                _inst.Init();
            }
            return _inst;
        }
    }

    void Init()
    {
        isGuide = Main.Inst.gameManager.UserMgr.Get().isNewAccount ? true : false;
    }
    private bool isGuide = false;

    public bool IsGuide() { return isGuide; }
    public void UseGuide() {
        isGuide = false;
        // The in-memory flag comes only from isNewAccount; this class never reads the stored key
        // back.
        PlayerPrefs.SetInt("first_guide", 1);
    }
}
