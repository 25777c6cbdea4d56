/*
 * Keeps one lobby background music player that survives scene loads. ATTACH creates it from a
 * prefab; its Awake registers the static instance and applies the saved music volume. DEATTACH
 * destroys it, and volume events change only BGM.
 */
using UnityEngine;

public class COM_LobbyAudio : GameBehaviour
{
	public static COM_LobbyAudio Inst = null ;
	
	AudioSource audioSource ;
	
	protected override void Awake()
	{
		base.Awake() ;

		Inst = this ;
		DontDestroyOnLoad(this) ;

		audioSource = GetComponent<AudioSource>() ;		
		audioSource.volume = EncryptedPlayerPrefs.GetFloat("MusicVol", 0.5f);
	}
	
	void Start()
	{
		audioSource.Play() ;
	}
	
	public static void ATTACH()
	{
		// Inst is set only in Awake, so calling ATTACH while a player exists does nothing.
		if( Inst != null )
			return ;
			
		GameObject prefab = Resources.Load<GameObject>(@"Prefab/Lobby_AudioBGM") ;
		GameObject inst = GameObject.Instantiate(prefab) as GameObject ;
		inst.name = "Lobby_AudioBGM" ;
	}
	
	public static void DEATTACH()
	{
		if( Inst == null )
			return ;

		Destroy(Inst.gameObject) ;
		
		// Cleared so that a later ATTACH builds a fresh player.
		Inst = null ;			
	}
	
	public override void OnChangeVolume( Param param )
	{
		if( param.volume.isBGM == true )
		{
			audioSource.volume = param.volume.volume ;
		}
	}

}
