/*
 * Builds and keeps up the lobby's friend grid. Load shows a loading overlay and requests the
 * friend list. When the "getfriends" reply reaches OnReceiveNetwork, InitFriends rebuilds the grid
 * from the friend manager, placing five cells per row through CreateFriendCell and ending with a
 * count cell that shows current friends against the tier limit. Accept/ignore and remove replies
 * call Load again, so the grid is always rebuilt from scratch rather than patched. A one-second
 * coroutine toggles the request badge, and a named lock stops the invite button from running twice
 * at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using Define;
using Define.UIRule;
using Define.InfoRule;
using Helper;

public class LobbyFriendsController : ILobbyWindowController
{
    public GameObject PrefabGrid;
    public UIScrollViewEx ScrollView;
	public GameObject newIcon = null;
	
    Transform       Grid;
    GameObject      prefabFriend;
    GameObject      prefabFriendCount;

    int                             friendCount = 0;

    /// <summary>
    /// Set true in Start and false in OnDestroy, so it tracks whether an instance exists, not
    /// whether it is currently enabled.
    /// </summary>
    public static bool isOpened = false;

    void Start()
    {
        isOpened = true;
        BackButtonController.Inst.Register(this, OnClick_Exit, true);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        isOpened = false;
        BackButtonController.Inst.Unregister(this);
    }

    void OnEnable()
    {
        // Started on each open, as closing the window stops it; the loop inside Tick has no exit condition of its own.
        StartCoroutine(Tick());
        SceneLobbyV2.Inst.Show(SceneLobbyV2.LOBBYSCREEN.FRIENDS);
    }

    void OnDisable()
    {
        // Destroying the grid on disable means a later open shows nothing until a new getfriends
        // reply rebuilds it.
        if (Grid != null)
        {
            Destroy(Grid.gameObject);
            Grid = null;
        }
        SceneLobbyV2.Inst.Show(SceneLobbyV2.LOBBYSCREEN.MAIN);
    }

    public override void Load()
    {
        LoadingAttacher.ATTACH(gameObject);
        NetSender.Inst.Request_FriendList();
    }

    public override void Close()
    {
        gameObject.SetActive(false);
    }

    public void OnClick_Exit()
    {
        SceneLobbyV2.Inst.OpenMain();
    }

    void InitFriends()
    {
        if (prefabFriend == null) { prefabFriend = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Prefab_FriendSlot", "Prefab_FriendSlot", "Lobby_Common"); }
        if (prefabFriendCount == null) { prefabFriendCount = AssetBundleManager.getAsset<GameObject>("AssetBundles/Lobby_Common/Prefab/Prefab_FriendSlot_Count", "Prefab_FriendSlot_Count", "Lobby_Common"); }

        // Any earlier grid is destroyed before a new one is made, so repeated replies never stack
        // rows.
        if (Grid != null) { Destroy(Grid.gameObject); }

        Grid = Util.Instantiate(PrefabGrid).transform;
        Grid.gameObject.SetActive(true);

        // Reset because CreateFriendCell works out each cell's row and column from this counter.
        friendCount = 0;
        List<UserProfile> friends = Main.GetInstance().gameManager.FriendMgr.GetList();
        foreach (UserProfile fr in friends)
        {
            AddFriend(fr);
        }

        UserInfo info = Main.Inst.gameManager.UserMgr.Get();
        var dbVipTier = ISingleton<DBManager>.Inst.GetTable("vip_tier").Mapping<DB_VipTier>(DBTools.VipTier2ID(Main.Inst.gameManager.UserMgr.Get().vipOrigin));
        // The count cell comes after all friends, and CreateFriendCell does not advance
        // friendCount for it, so it takes the next free slot. With 7 friends it lands at index 7:
        // row 2, column 2, x = 0.
        AddFriendCount(friends.Count, dbVipTier.friends_num);

        // Tells UIGrid to lay out its rows again, and the scroll view is then moved back to its
        // start.
        Grid.GetComponent<UIGrid>().repositionNow = true;

        ScrollView.ResetPosition();
    }
    void AddFriend(UserProfile fr)
    {
        GameObject go = CreateFriendCell();
        go.GetComponent<COM_FriendSlot>().Load(fr, OnClick_FriendSlot);
    }

    void AddFriendCount(int curCount, int maxCount)
    {
        GameObject go = CreateFriendCell(false);
        go.GetComponent<COM_FriendSlotCount>().Load(curCount, maxCount);
    }


    GameObject CreateFriendCell(bool isFriend = true)
    {
        // One fixed x offset per column, symmetric around zero.
        int[] posX = new int[] { -454, -221, 0, 221, 454 };

        // With friendCount 12, the column is 12 % 5 = 2 (x = 0) and the row is 12 / 5 + 1 = 3,
        // which gives the row name "Row0003". Rows are 1-based and zero-padded to four digits.
        int posCnt      = friendCount % 5;
        int posY        = friendCount / 5 + 1;

        string name     = string.Format("Row{0:0000}", posY);
        Transform tr    = Grid.FindChild(name);
        GameObject row  = null;

        // A missing row is created as an empty object at the grid's local origin with unit scale.
        // Every row sits at local zero and is placed only by the grid's layout.
        if (tr == null)
        {
            GameObject go   = new GameObject();
            go.name             = name;
            go.transform.parent = Grid.transform;
            go.transform.localPosition  = Vector3.zero;
            go.transform.localScale     = Vector3.one;

            row = go as GameObject;
        }
        else
        {
            row = tr.gameObject;
        }

        GameObject obj  = null;

        if (isFriend == true)
        {
            obj = Util.Instantiate(prefabFriend, row);
            obj.transform.localPosition = new Vector3(posX[posCnt], 0f, 0f);
            obj.SetActive(true);

            // Only friend cells advance the index, so the count cell never shifts later cells.
            ++friendCount;
        }
        else
        {
            obj = Util.Instantiate(prefabFriendCount, row);
            obj.transform.localPosition = new Vector3(posX[posCnt], 0f, 0f);
            obj.SetActive(true);
        }

        return obj;
    }



    public void OnClick_AddFriends()
    {
        COM_PopupAddFriend.SHOW(this.gameObject);
    }


    public void OnClick_FriendRequests()
    {
        COM_PopupFriendRequests.SHOW(this.gameObject);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus == false)
        {
            // Returning from pause releases the invite lock, so a press that took the player out
            // of the app can be made again.
            LockExecute.UNLOCK("facebookbutton");
        }
    }

    public void OnClick_InviteFriends()
    {
        // LOCK returns false while an earlier press still holds the lock, so the press is ignored.
        if (LockExecute.LOCK("facebookbutton") == false)
        {
            return;
        }

        if (ValrinorPlatformController.Inst.IsFacebookLogin() == true)
        {
            SocialFacebook.Inst.Request_Invite();
        }
        else
        {
            // When not logged in to the social network, a yes/no popup offers to link the guest
            // account first. Cancelling only releases the lock.
            PopupSelect.OPEN(
                new PopupSelect.PopupSelectParam(SELECT_TYPE.YES_NO, false, true)
                {
                    strTitle = ISingleton<LanguageTable>.Inst.Get("fb_friend:guest_fb_title"),
                    strDescription = ISingleton<LanguageTable>.Inst.Get("fb_friend:guest_fb_dec"),
                    callbackConfirm = () =>
                    {
                        // The linking work runs through DelayAction with zero delay, then attaches
                        // the overlay and pauses back-button handling.
                        Util.DelayAction(this, 0f, () => 
                        {
                            LoadingAttacher.ATTACH();
                            BackButtonController.Inst.Pause();

                            ValrinorPlatformController.Inst.Connect_Facebook((isSuccess) =>
                            {
                                // On success the overlay stays and the Login scene is loaded, and
                                // the lock is not released here. On failure the overlay is
                                // removed, the lock released and the back button resumed.
                                if (isSuccess == true)
                                {
                                    LoadingAttacher.ATTACH();
                                    Main.Inst.LoadScene("Login", true);
                                }
                                else
                                {
                                    LoadingAttacher.DEATTACH();
                                    LockExecute.UNLOCK("facebookbutton");

                                    BackButtonController.Inst.Resume();
                                }
                            });
                        });
                    },
                    callbackCancel = () => 
                    {
                        LockExecute.UNLOCK("facebookbutton");
                    }
                });
        }
    }

    void OnClick_FriendSlot(string characterId)
    {
        Debug.Log(characterId);
        ProfileController.SHOW(ProfileController.Type.OtherInfo, characterId);
    }

    public override void OnSocialFacebook(Param param)
    {
        // The completion popup appears only for a successful "invite" result; other social
        // callbacks are ignored.
        if (param.facebookData.key == "invite" && param.facebookData.result == true)
        {
            COM_PopupInviteFriend_Complete.SHOW(this.gameObject);
        }
    }

    public override void OnReceiveNetwork(Param param)
    {
        switch (param.netData.key)
        {
            case "getfriends":
                {
                    LoadingAttacher.DEATTACH(this.gameObject);
                    InitFriends();
                }
                break;

            case "inviteacceptignore":
                {
                    // Every entry's "choice" is logged. Any value other than "accept" is counted
                    // as ignore, and an accept also calls AcceptFriend with an empty string.
                    JSONNode temp = param.netData.N["acceptIgnore"].AsArray;

                    for (int j = 0, count = temp.Count; j < count; ++j)
                    {
                        if (temp[j]["choice"].Value == "accept")
                        {
                            ISingleton<TrackLogManager>.Inst.AcceptFriend(string.Empty);
                            ISingleton<TrackLogManager>.Inst.FriendsAction("accept");
                        }
                        else
                        {
                            ISingleton<TrackLogManager>.Inst.FriendsAction("ignore");
                        }
                    }

                    // The whole packet goes to the mission manager before Load requests a fresh
                    // list.
                    Main.Inst.gameManager.missionAchieveMgr.NetworkPacketProcessing(param.netData.N);
                    Load();
                }
                break;

            case "removefriend":
                {
                    Load();
                }
                break;

            default:
                break;
        }
    }
	
	IEnumerator Tick()
	{
		while(true)
		{
			yield return new WaitForSeconds(1f);
            // The badge shows whenever the request manager reports a nonzero count, checked once
            // per second.
            newIcon.SetActive(Main.Inst.gameManager.FriendReqMgr.GetListCount() != 0);
		}		
	}
}
