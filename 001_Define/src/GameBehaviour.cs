/*
 * Base class for scripts that receive named broadcast events. Each instance joins a static
 * registry in Awake and leaves it in OnDestroy. The Trigger overloads wrap one value into the
 * matching field of a fresh Param. They then use reflection to call the public method whose name
 * equals the event name on every registered instance that is active and enabled. Subclasses
 * override only the handlers they need, and the rest stay empty. A subclass that overrides Awake
 * or OnDestroy must call the base version, or it is never reached or is left in the registry.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Reflection;

/// <summary>
/// Pairs a BGM flag with a volume level so both travel together in Param.volume.
/// </summary>
public class VolumeParam
{
    public bool  isBGM;
    public float volume;

    public VolumeParam(bool isBGM, float volume)
    {
        this.isBGM = isBGM;
        this.volume = volume;
    }
}

public class GameBehaviour : MonoBehaviour
{
	private static List<GameBehaviour> gameBehaviours = new List<GameBehaviour>();

	/// <summary>
	/// Only the field that matches the Trigger overload used is filled. The others keep their
	/// defaults (0, null or the enum's zero value), so each handler must read the field that goes
	/// with its event.
	/// </summary>
	public class Param
	{
		public int	                        iVal;
		public float	                    fVal;
		public string                       sVal;
        public AUDIO_TYPE                   audioType;
        public Define.GameRule.WIN_GRADE    slotWinGrade;
        public Define.GameRule.NEW_WINGRADE slotNewWinGrade;
        public NetRecvData                  netData;
        public SocialFacebookData           facebookData;
        public SocialGooglePlayData         googleData;
        public VolumeParam                  volume;
    }

	public virtual void OnReceiveNetwork(Param param) { }
    public virtual void OnSocialFacebook(Param param) { }
    public virtual void OnSocialGoogle(Param param) { }
    public virtual void OnLoadScene( Param param ) { }
    public virtual void OnUseChip(Param param) { }
    public virtual void OnLevelUp(Param param) { }
    public virtual void OnEarnExp(Param param) { }
    public virtual void OnUpdatedUserInfo(Param param) { }
    public virtual void OnUpdatedFreeChip(Param param) { }
    public virtual void OnSlotState(Param param) { }
    public virtual void OnPlayAudio(Param param) { }
    public virtual void OnStopAudio(Param param) { }
    public virtual void OnAllAudioStop(Param param) { }
    public virtual void OnLobbyReady(Param param) {  }
    public virtual void OnEnableLobby(Param param) { }
    public virtual void OnDisableLobby(Param param) { }
    public virtual void OnUpdateLobbyUser(Param param) { }
    public virtual void OnGetChipsEvent(Param param) { }
	public virtual void OnLabelTimerEnd() { }
    public virtual void OnValrinorPlatform_Login(Param param) { }
    public virtual void OnChangeVolume(Param param) { }
    public virtual void OnPopupSchedule_Next(Param param) { }
    public virtual void OnButtonClickSound(Param param) { }
    public virtual void OnCloseProfile(Param param) { }
    public virtual void OnFinishSlotEvent(Param param) { }
    public virtual void OnRefreshLobbyMain(Param param) { }
    public virtual void OnResetPopupScheduler(Param param) { }
    public virtual void OnLeaveInGame(Param param) { }
    public virtual void OnHideKeyboard(Param param) { }
    public virtual void OnNetworkError(Param param) { }
    public virtual void OnUpdateLuckbox(Param param) { }
    public virtual void OnClosePopup(Param param) { }
    public virtual void OnConnectedFacebook(Param param) { }

    public static void Trigger( string name )
    {
		Param param = new Param();
		Trigger(name, param);
    }
    public static void Trigger( string name, int val)
    {
        Param param = new Param();
        param.iVal = val;
		Trigger(name, param);
    }
    public static void Trigger( string name, float val)
    {
        Param param = new Param();
        param.fVal = val;
		Trigger(name, param);
    }
    public static void Trigger( string name, string val)
    {
        Param param = new Param();
        param.sVal = val;
		Trigger(name, param);
    }

    public static void Trigger( string name, AUDIO_TYPE val)
    {
        Param param = new Param();
        param.audioType = val;
		Trigger(name, param);
    }


    public static void Trigger(string name, Define.GameRule.WIN_GRADE val)
    {
        Param param = new Param();
        param.slotWinGrade = val;
        Trigger(name, param);
    }

    public static void Trigger(string name, Define.GameRule.NEW_WINGRADE val)
    {
        Param param = new Param();
        param.slotNewWinGrade = val;
        Trigger(name, param);
    }

    public static void Trigger(string name, NetRecvData val)
    {
        Param param = new Param();
        param.netData = val;
        Trigger(name, param);
    }

    public static void Trigger(string name, SocialFacebookData val)
    {
        Param param = new Param();
        param.facebookData = val;
        Trigger(name, param);
    }

    public static void Trigger(string name, SocialGooglePlayData val)
    {
        Param param = new Param();
        param.googleData = val;
        Trigger(name, param);
    }

    public static void Trigger(string name, VolumeParam val)
    {
        Param param = new Param();
        param.volume = val;
        Trigger(name, param);
    }


    public static void Trigger( string name, Param paramVal )
	{
		// The lookup is by exact, case-sensitive name among GameBehaviour's public methods.
		// Because the handlers are virtual, Invoke runs each subclass's override. If the name
		// matches nothing, method is null, and every per-instance call throws and is logged as a
		// warning.
		MethodInfo method = typeof(GameBehaviour).GetMethod(name);
		object[]   args   = new object[]{ paramVal };
		// The count is read once, so instances created during dispatch are not visited until the
		// next Trigger.
		for( int i=0, max=gameBehaviours.Count ; i<max ; i++ )
		{
			GameBehaviour gameBeh = gameBehaviours[i];
			
			try
			{
                // Inactive or disabled instances stay in the registry and are only skipped.
                if( !gameBeh.isActiveAndEnabled ) continue;

				// An exception thrown by one handler is logged, and the remaining instances still
				// receive the event.
				method.Invoke(gameBeh, args);
			
			}
			catch (Exception ex)
			{
				Debug.LogWarning(ex.ToString());
			}
		}
	}

    protected virtual void Awake()
    {
        // Registration happens in Awake, so an object that has never been active gets no events.
        gameBehaviours.Add(this);
    }
    protected virtual void OnDestroy()
    {
        gameBehaviours.Remove(this);
    }
    [HideInInspector]
	public float	fLabelTimer;
	public Coroutine coroutineTimer;
}
