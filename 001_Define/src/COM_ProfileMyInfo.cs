/*
 * Own-profile view component; its private Init takes a loaded user profile.
 */
using UnityEngine;
using Define;
using InfoRule = Define.InfoRule;

public class COM_ProfileMyInfo : GameBehaviour {

    private void Init(InfoRule.UserProfile profile) 
    {
        
    }

}
