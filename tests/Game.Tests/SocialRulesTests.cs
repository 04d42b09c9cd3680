// The rules the social jobs rest on: how the posse and contest web replies are read, and how posse
// points are counted.
using System;
using BellesWar;
using Newtonsoft.Json;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The game's parsing and data classes are called directly in the test process, with no
	/// ServerFixture and no game process.
	/// </summary>
	public class SocialRulesTests
	{
		[Fact]
		public void PosseRepliesAreResultNamesAnEmptyReplyIsALostConnectionAndAnythingElseIsRefused()
		{
			PosseManager posse = PosseManager.instance;
			// A reply that spells a result name maps to that value.
			Assert.Equal(PosseRequestResult.POSSE_CREATED, posse.ParsePosseRequestResult("POSSE_CREATED"));
			Assert.Equal(PosseRequestResult.POSSE_FULL, posse.ParsePosseRequestResult("POSSE_FULL"));
			Assert.Equal(PosseRequestResult.POSSE_NOT_CREATOR, posse.ParsePosseRequestResult("POSSE_NOT_CREATOR"));
			// the web helper hands an error over as an empty reply
			Assert.Equal(PosseRequestResult.PLAYER_NOT_CONNECTED, posse.ParsePosseRequestResult(string.Empty));
			// A null reply counts the same as an empty one.
			Assert.Equal(PosseRequestResult.PLAYER_NOT_CONNECTED, posse.ParsePosseRequestResult(null));
			// Text naming no result, such as an error page, gives NONE rather than an exception,
			// unlike the contest parser below.
			Assert.Equal(PosseRequestResult.NONE, posse.ParsePosseRequestResult("<html>500</html>"));
		}

		[Fact]
		public void APosseReplyCarriesItsMembersAndCountsTwoPointsAWinAndOneATie()
		{
			const string reply = "{\"name\":\"Dusty Riders\",\"leadername\":\"Leader01\",\"win\":3,\"tie\":2,\"loss\":4,\"rank\":1,\"type\":\"posse\",\"count\":2,"
				+ "\"members\":[{\"name\":\"Leader01\",\"posseName\":\"Dusty Riders\",\"account\":\"a1\",\"disconnects\":1,\"win\":3,\"tie\":0,\"loss\":1},"
				+ "{\"name\":\"Joiner02\",\"posseName\":\"Dusty Riders\",\"account\":\"b2\",\"disconnects\":0,\"win\":0,\"tie\":2,\"loss\":3}]}";
			// Json.NET fills PosseData from the reply's keys; members keeps the order of the
			// reply's array.
			PosseManager.PosseData data = JsonConvert.DeserializeObject<PosseManager.PosseData>(reply);
			Assert.Equal("Leader01", data.leadername);
			Assert.Equal(new[] { "Leader01", "Joiner02" }, data.members.ConvertAll(m => m.name).ToArray());
			// GetTotalPoints counts two a win and one a tie: the posse's 3 wins and 2 ties give 3
			// * 2 + 2 = 8, and its 4 losses add nothing.
			Assert.Equal(3 * 2 + 2, data.GetTotalPoints());
			// Leader01's 3 wins and 0 ties give 6, and its loss and disconnect add nothing;
			// Joiner02's 0 wins and 2 ties give 2.
			Assert.Equal(6, data.members[0].GetScore());
			Assert.Equal(2, data.members[1].GetScore());
		}

		[Fact]
		public void ContestEntryRepliesMapByName()
		{
			LeaderboardManager leaderboards = LeaderboardManager.Instance;
			Assert.Equal(ContestEnterResult.USER_ADDED, leaderboards.ParseEmailAddResult("USER_ADDED"));
			Assert.Equal(ContestEnterResult.NO_EMAIL, leaderboards.ParseEmailAddResult("NO_EMAIL"));
			Assert.Equal(ContestEnterResult.ALREADY_ADDED, leaderboards.ParseEmailAddResult("ALREADY_ADDED"));
			// A reply that is not one of the result names throws ArgumentException instead of
			// mapping to a default value.
			Assert.Throws<ArgumentException>(() => leaderboards.ParseEmailAddResult("FAILED_ACCESS"));
		}

		[Fact]
		public void TheContestBoardFillsItsLeadersThroughTheirOnlyConstructor()
		{
			// The top-level rank, score and name describe the player's own entry, while the
			// leaders array carries the board's rows.
			const string reply = "{\"rank\":2,\"count\":5,\"avatar\":\"cowboy\",\"score\":310,\"name\":\"Rider01\",\"type\":\"player\",\"lbname\":\"Contest\","
				+ "\"lbslug\":\"contest-1\",\"active\":true,\"hours\":12,\"contestEnd\":\"2026-12-25 00:00:00\",\"contestDescription\":\"Best score\","
				+ "\"leaders\":[{\"leadername\":\"TopGun01\",\"avatar\":\"sheriff\",\"rank\":1,\"score\":420,\"type\":\"player\",\"count\":7},"
				+ "{\"leadername\":\"Rider01\",\"avatar\":\"cowboy\",\"rank\":2,\"score\":310,\"type\":\"player\",\"count\":5}]}";
			LeaderboardManager.ContestLeaderboardData data = JsonConvert.DeserializeObject<LeaderboardManager.ContestLeaderboardData>(reply);
			Assert.True(data.active);
			// contestEnd stays a string in the data, so DateTime.Parse must be able to read its
			// format.
			Assert.Equal(new DateTime(2026, 12, 25), DateTime.Parse(data.contestEnd));
			Assert.Equal(2, data.leaders.Count);
			// Every field of the first leader is checked, so a key the deserializer leaves unset
			// shows up here.
			LeaderboardManager.PlayerData first = data.leaders[0];
			Assert.Equal("TopGun01", first.leadername);
			Assert.Equal("sheriff", first.avatar);
			Assert.Equal(1, first.rank);
			Assert.Equal(420, first.score);
			Assert.Equal(7, first.count);
		}
	}
}
