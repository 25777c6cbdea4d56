/*
 * Shows one selectable language row. Init must run before Start, because Start reads the stored
 * name, index and code to set the label, background sprite and check mark. Clicking a row that is
 * not checked asks for confirmation; on yes the code is saved, the language table is reloaded and
 * the Login scene is loaded.
 */
namespace Lobby.UpperMenuBar.Option {
    using UnityEngine;
    public class LanguageItem : MonoBehaviour {
        private const string spritePrefix = "popup_option_language_bg";

        private string languageCode;
        private string languageName;
        private int index;

        public GameObject chkButton;

        void Start() {
            transform.Find("Label").gameObject.GetComponent<UILabel>().text = languageName;

            UISprite sprite = transform.Find("Background").gameObject.GetComponent<UISprite>();
            sprite.spriteName = spritePrefix + (index + 1);

            chkButton.SetActive(languageCode == ISingleton<LanguageTable>.Inst.GetLanguageCode() ? true : false);
        }

        void OnClick() {
            if(chkButton.activeInHierarchy) {
                return;
            }

            PopupSelect.OPEN(new PopupSelect.PopupSelectParam(Define.UIRule.SELECT_TYPE.YES_NO, false, true) {
                strTitle = ISingleton<LanguageTable>.Inst.Get("option:language_title"),
                strDescription = ISingleton<LanguageTable>.Inst.Get("option:language_ask"),
                callbackConfirm = DoChangeLanguage
            });
        }

        void DoChangeLanguage() {
            ISingleton<LanguageTable>.Inst.SaveLanguage(languageCode);
            ISingleton<LanguageTable>.Inst.Load();

            Main.Inst.LoadScene("Login", false);
        }

        public void Init(string languageCode, string languageName, int index) {
            this.languageCode = languageCode;
            this.languageName = languageName;
            // Only the parity is kept, so rows alternate between two background sprites; for
            // example, index 5 stores 1 and uses popup_option_language_bg2.
            this.index = index % 2;
        }
    }
}
