// The social jobs run as a player would: friends, posse, leaderboards and the Top 13, the contest and the
// worldwide games-played counter, each from the start against the game server stand-in.
using System;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace Game.Tests
{
	public class SocialTests : IClassFixture<ServerFixture>
	{
		// Boots, takes the first-run coins, chooses Play Online and sets the unique name it asks for; ends in the lobby.
		private static GameProcess OnlinePlayer(string name)
		{
			GameProcess game = new GameProcess(ServerFixture.PORT);
			game.WaitFor("We just added");
			Assert.True(game.Click("ButtonLeft"));
			Assert.True(game.Click("PlayOnlineButton"));
			game.WaitFor("UniqueNameEditPanel");
			Assert.True(game.Type("m_textInputField", name));
			Assert.True(game.Click("m_okButton"));
			game.WaitFor("Username set!");
			Assert.True(game.Click("ButtonLeft"));
			game.WaitFor("MPLobbyPanel");
			return game;
		}

		[Fact]
		public void FriendsAddByNameShowPresenceInviteAndRemove()
		{
			using (GameProcess buddy = OnlinePlayer("Buddy02"))
			using (GameProcess game = OnlinePlayer("Rider01"))
			{
				Assert.True(game.Click("InviteFriendButton"));
				game.WaitFor("FriendListPanel");
				Assert.True(game.Click("AddButton"));
				game.WaitFor("FriendAddInputPopup");
				Assert.True(game.Type("m_textInputField", "Nobody99"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Could not add");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Type("m_textInputField", "Buddy02"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Buddy02 added!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.Contains("Pending Response", game.WaitFor("FriendListPanel"));

				// the other player sees the request and accepts it
				Assert.True(buddy.Click("InviteFriendButton"));
				buddy.WaitFor("Rider01");
				Assert.True(buddy.Click("FriendRowItem(Clone)#2"));
				buddy.WaitFor("FriendOptionsPopup");
				Assert.True(buddy.Click("m_acceptButton"));
				buddy.WaitFor("Rider01 added!");
				Assert.True(buddy.Click("ButtonLeft"));
				buddy.WaitFor("FriendListPanel");

				// now friends both ways: the list shows the other player online, and an invitation goes out
				game.WaitFor("label \"Online\"", 30);
				Assert.True(game.Click("FriendRowItem(Clone)#2"));
				game.WaitFor("FriendOptionsPopup");
				Assert.True(game.Click("m_inviteButton"));
				game.WaitFor("CenterConnectPanel");

				// the other player removes the friend
				Assert.True(buddy.Click("FriendRowItem(Clone)#2"));
				buddy.WaitFor("FriendOptionsPopup");
				Assert.True(buddy.Click("m_removeButton"));
				buddy.WaitFor("FriendRemoveConfirmationPopup");
				Assert.True(buddy.Click("m_okButton"));
				buddy.WaitFor("Friend Removed!");
				Assert.True(buddy.Click("ButtonLeft"));
				Assert.DoesNotContain("Rider01", buddy.WaitFor("FriendListPanel"));
			}
		}
	}
}
