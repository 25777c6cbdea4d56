/*
 * Load passes false to the roulette's Init, and Close only deactivates this window's GameObject.
 */
using UnityEngine;

public class LobbyRouletteController : ILobbyWindowController
{
	public RouletteController roulette;

	public LobbyRouletteController()
	{
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public override void Load()
	{
		// roulette must be assigned before Load runs, or this call throws.
		this.roulette.Init(false);
	}

	public override void Close()
	{
		base.gameObject.SetActive(false);
	}

	public void OnDisable()
	{
	}
}
