using UnityEngine;
using Define;

public class COM_ProfileMyInfo : GameBehaviour {

    private void Init(InfoRule.UserProfile profile) 
    {
        
    }

}
