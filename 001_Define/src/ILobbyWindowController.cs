/*
 * Base of the lobby windows that LobbyWindowController opens: Load fills and shows the window,
 * Close hides it again.
 */
public abstract class ILobbyWindowController : GameBehaviour
{
	public abstract void Load();
	public abstract void Close();
}
