// The social jobs run as a player would: friends, posse, leaderboards and the Top 13, the contest and the
// worldwide games-played counter, each from the start against the game server stand-in.
using System;
using System.Net.Http;
using Xunit;

namespace Game.Tests
{
	public class SocialTests : IClassFixture<ServerFixture>
	{
		private static readonly HttpClient s_http = new HttpClient();

		// Prepares what no short player path reaches (e.g. 25 online wins): an account of a new device with these
		// profile values (and unique name); returns a data folder whose game logs in as that device.
		private static string PreparedAccount(string values, string username = null)
		{
			string device = Guid.NewGuid().ToString("N");
			string folder = ServerPlayer.Returning(device, values);
			if (username != null) ServerPlayer.Named(device, username);
			return folder;
		}

		// Boots, takes the first-run coins, chooses Play Online and sets the unique name it asks for; ends in the lobby.
		private static GameProcess OnlinePlayer(string name, string dataFolder = null)
		{
			GameProcess game = new GameProcess(ServerFixture.PORT, dataFolder);
			Online.ToLobby(game, name);
			return game;
		}

		// From the lobby: the friends list's Add popup.
		private static void OpenAddFriend(GameProcess game)
		{
			Assert.True(game.Click("InviteFriendButton"));
			game.WaitFor("FriendListPanel");
			Assert.True(game.Click("AddButton"));
			game.WaitFor("FriendAddInputPopup");
		}

		// Types a unique name into the Add popup, waits for the answer and closes it; returns the friends list.
		private static string AddFriend(GameProcess game, string name, string answer)
		{
			Assert.True(game.Type("m_textInputField", name));
			Assert.True(game.Click("m_okButton"));
			game.WaitFor(answer);
			Assert.True(game.Click("ButtonLeft"));
			return game.WaitFor("FriendListPanel");
		}

		[Fact]
		public void FriendsAddByNameShowPresenceInviteAndRemove()
		{
			using (GameProcess buddy = OnlinePlayer("Buddy02"))
			using (GameProcess game = OnlinePlayer("Rider01"))
			{
				OpenAddFriend(game);
				Assert.True(game.Type("m_textInputField", "Nobody99"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Could not add");
				Assert.True(game.Click("ButtonLeft"));
				Assert.Contains("Pending Response", AddFriend(game, "Buddy02", "Buddy02 added!"));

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

				// the invitation, sent before either has played, waits for the other player's Play Now
				Assert.True(buddy.Click("BackButton"));
				buddy.WaitFor("MPLobbyPanel");
				Assert.True(buddy.Click("PlayNowButton"));
				buddy.WaitFor("Would you like to accept a match invitation from Rider01?");
				Assert.True(buddy.Click("ButtonRight"));
				Assert.Contains("OpponentNameLabel label \"Rider01\"", Online.Versus(buddy));
				Assert.Contains("OpponentNameLabel label \"Buddy02\"", Online.Versus(game));
			}
		}

		[Fact]
		public void PosseCreateJoinMembersRemoveAndRanking()
		{
			using (GameProcess leader = OnlinePlayer("Leader01", PreparedAccount("{\"data.stats.online_wins\":25}")))
			using (GameProcess joiner = OnlinePlayer("Joiner02", PreparedAccount("{\"data.stats.online_wins\":5}")))
			{
				Assert.True(leader.Click("m_posseButton"));
				leader.WaitFor("PosseOptionsPopup");
				Assert.True(leader.Click("m_createButton"));
				leader.WaitFor("PosseCreateInputPopup");
				Assert.True(leader.Type("m_textInputField", "Dusty Riders"));
				Assert.True(leader.Click("m_okButton"));
				leader.WaitFor("Posse Formed:");
				Assert.True(leader.Click("ButtonLeft"));

				// a friend of the leader finds the posse among the friends' posses and joins it
				OpenAddFriend(joiner);
				AddFriend(joiner, "Leader01", "Leader01 added!");
				Assert.True(joiner.Click("BackButton"));
				joiner.WaitFor("MPLobbyPanel");
				Assert.True(joiner.Click("m_posseButton"));
				joiner.WaitFor("PosseOptionsPopup");
				Assert.True(joiner.Click("m_joinButton"));
				joiner.WaitFor("PosseRowItem(Dusty Riders)");
				Assert.True(joiner.Click("PosseRowItem(Dusty Riders)"));
				joiner.WaitFor("PosseJoinConfirmationPopup");
				Assert.True(joiner.Click("m_okButton"));
				joiner.WaitFor("Posse Joined:");
				Assert.True(joiner.Click("ButtonLeft"));

				// the leader's posse lists both members
				Assert.True(leader.Click("m_posseButton"));
				Assert.Contains("label \"Leader01\\nJoiner02\"", leader.WaitFor("m_membersLabel label \"Leader01"));
				Assert.True(leader.Click("BackButton"));
				leader.WaitFor("MPLobbyPanel");

				// the leader removes the member from the posse rows of the friends list
				Assert.True(leader.Click("InviteFriendButton"));
				Assert.Contains("label \"Dusty Riders\"", leader.WaitFor("FriendListPanel"));
				Assert.True(leader.Click("FriendRowItem(Clone)#4"));
				leader.WaitFor("PosseMemberOptionsPopup");
				Assert.True(leader.Click("m_removeButton"));
				leader.WaitFor("MemberRemoveConfirmationPopup");
				Assert.True(leader.Click("m_okButton"));
				leader.WaitFor("Member Removed:");
				Assert.True(leader.Click("ButtonLeft"));
				Assert.DoesNotContain("label \"Dusty Riders\"", leader.WaitFor("FriendListPanel"));
				Assert.True(leader.Click("BackButton"));
				leader.WaitFor("MPLobbyPanel");
				Assert.True(leader.Click("m_posseButton"));
				leader.WaitFor("m_membersLabel label \"Leader01\"");
				Assert.True(leader.Click("BackButton"));
				leader.WaitFor("MPLobbyPanel");

				// the posse ranking on the leaderboards
				Assert.True(leader.Click("BackButton"));
				leader.WaitFor("MainMenuPanel");
				Assert.True(leader.Click("PlayOnlineButton"));
				leader.WaitFor("MultiplayerOptionsPanel");
				Assert.True(leader.Click("m_leaderboardsButton"));
				leader.WaitFor("CenterLeaderboardsPanel");
				Assert.True(leader.Click("m_posseButton"));
				Assert.Contains("m_playerAliasLabel label \"Dusty Riders\"", leader.WaitFor("TOP POSSES"));
			}
		}

		[Fact]
		public void LeaderboardsAndTop13PlaceThePlayerAmongSavedScores()
		{
			// two other players' saved ratings, and this player's own
			PreparedAccount("{\"data.leaderboard.leader_marshal_rating\":200,\"data.stats.wins\":9}", "TopGun01");
			PreparedAccount("{\"data.leaderboard.leader_marshal_rating\":100,\"data.stats.wins\":4}", "Second02");
			using (GameProcess game = OnlinePlayer("Ranked03", PreparedAccount("{\"data.leaderboard.leader_marshal_rating\":150}")))
			{
				// the Top 13 of the lobby: the best marshal's card, and the player's own rank among them
				string lobby = game.Screen();
				Assert.Contains("TopMarshallAvatarHolder_03", lobby);
				Assert.True(game.Click("TopMarshallAvatarHolder_01"));
				Assert.Contains("Top13CardMarshRankNumber label \"1\"", game.WaitFor("Top13AvatarName label \"TopGun01\""));
				Assert.True(game.Click("CharacterCardCloser"));
				Assert.True(game.Click("CharacterCardOpener"));
				string mine = game.WaitFor("Top13CardHolder");
				Assert.Contains("Top13AvatarName label \"Ranked03\"", mine);
				Assert.Contains("Top13CardMarshRankNumber label \"2\"", mine);

				// the leaderboards panel downloads the boards again: the marshals in order, and the player's rank
				Assert.True(game.Click("BackButton"));
				Assert.True(game.Click("BackButton"));
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("PlayOnlineButton"));
				game.WaitFor("MultiplayerOptionsPanel");
				Assert.True(game.Click("m_leaderboardsButton"));
				game.WaitFor("CenterLeaderboardsPanel");
				Assert.True(game.Click("m_marshalButton"));
				string board = game.WaitFor("Your rank: 2  Score: 150");
				Assert.Matches("TopGun01(.|\n)*Ranked03(.|\n)*Second02", board);
			}
		}

		[Fact]
		public void ContestEntryNeedsAnEmailTakesTheFeeAndListsThePlayer()
		{
			using (GameProcess game = OnlinePlayer("Entrant04"))
			{
				Assert.True(game.Click("BackButton"));
				game.WaitFor("MainMenuPanel");
				Assert.True(game.Click("PlayOnlineButton"));
				game.WaitFor("MultiplayerOptionsPanel");
				Assert.True(game.Click("m_leaderboardsButton"));
				game.WaitFor("CenterLeaderboardsPanel");
				Assert.True(game.Click("m_contestButton"));
				game.WaitFor("ContestInfoPanel");
				Assert.True(game.Click("m_enterButton"));
				game.WaitFor("Spend 50 coins");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("Email Required");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("EmailAddInputPanel");

				// an empty and a malformed email are refused
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("One of the provided e-mails is blank!");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Type("m_textInputField", "entrant.example.com"));
				Assert.True(game.Type("m_confirmTextInputField", "entrant.example.com"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("That is not a valid email address.");
				Assert.True(game.Click("ButtonLeft"));
				Assert.True(game.Type("m_textInputField", "entrant@example.com"));
				Assert.True(game.Type("m_confirmTextInputField", "entrant@example.com"));
				Assert.True(game.Click("m_okButton"));
				game.WaitFor("Email updated!");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("Good luck!");
				Assert.True(game.Click("ButtonLeft"));
				game.WaitFor("MainMenuPanel");
				Assert.Equal(100 - 50, (int)ServerPlayer.SavedProfile(game.dataFolder)["data"]["purchases"]["gold_coins"]);

				// the contest's leaderboard lists the player
				Assert.True(game.Click("PlayOnlineButton"));
				game.WaitFor("MultiplayerOptionsPanel");
				Assert.True(game.Click("m_leaderboardsButton"));
				game.WaitFor("CenterLeaderboardsPanel");
				Assert.True(game.Click("m_contestButton"));
				game.WaitFor("You're now competing");
				Assert.True(game.Click("BackButton"));
				Assert.Contains("m_playerAliasLabel label \"Entrant04\"", game.WaitFor("PREMIER LEAGUE"));
			}
		}

		[Fact]
		public void TheLobbyShowsTheWorldwideGamesPlayed()
		{
			// three games reported by other players' versus screens
			for (int i = 0; i < 3; i++)
			{
				HttpResponseMessage reply = s_http.PostAsync("http://127.0.0.1:" + ServerFixture.PORT + "/gqtes/gp_941_process.php",
					new FormUrlEncodedContent(new[] { new System.Collections.Generic.KeyValuePair<string, string>("key", "YOUR_API_KEY") })).Result;
				Assert.True(reply.IsSuccessStatusCode);
			}
			using (GameProcess game = OnlinePlayer("Counter05"))
			{
				// with no invitation pending, no envelope shows and Play Now automatches
				string lobby = game.WaitFor("PlayersWorldWideNumberLabel label \"3\"");
				Assert.DoesNotContain("envelope", lobby, StringComparison.OrdinalIgnoreCase);
				Assert.Contains("Label label \"Auto-Match\"", Online.Block(lobby, "PlayNowButton"));
			}
		}
	}
}
