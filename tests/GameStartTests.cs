// Start jobs through the host's scene table, against the stand-in server started in the test.
using Xunit;

namespace Tests
{
	public class GameStartTests : GameTest
	{
		[Fact]
		public void GuestLoginReachesTheLobbyWithTheAccountsChips()
		{
			// the login buttons are hidden at start and show once the platform has started
			GuestLoginToLobby();

			Assert.Equal(Account.Chips, User.chip);
			Assert.True(User.chip > 0);
		}
	}
}
