// Stand-in for the game-server SDK (AgoraGames.Hydra): the namespace AgoraGames.Hydra.Client, with
// the request callback, the startup flags and the static Instance, which reaches the same session
// as AgoraGames.Hydra.Models.Client.Instance.
using System.Collections.Generic;
using AgoraGames.Hydra.Models;
using AgoraGames.Hydra.Services;

namespace AgoraGames.Hydra.Client
{
	public delegate void HydraRequestHandler(Request request);

	/// <summary>What Startup loads beside the account and its profile; (StartupData)(-1) is all.</summary>
	[System.Flags]
	public enum StartupData
	{
		NONE = 0,
		ACHIEVEMENTS = 1,
		FRIENDS = 2,
	}

	public static class Instance
	{
		static global::AgoraGames.Hydra.Models.Client session { get { return global::AgoraGames.Hydra.Models.Client.Instance; } }

		public static Account MyAccount { get { return session.MyAccount; } }
		public static Profile MyProfile { get { return session.MyProfile; } }
		public static bool IsLoggedIn { get { return session.IsLoggedIn; } }
		public static AccountsService Account { get { return session.Account; } }
		public static ProfilesService Profile { get { return session.Profile; } }
		public static MatchMakingService MatchMaking { get { return session.MatchMaking; } }
		public static MatchesService Match { get { return session.Match; } }
		public static LeaderboardsService Leaderboards { get { return session.Leaderboards; } }
		public static AchievementsService Achievements { get { return session.Achievements; } }
		public static Dictionary<string, Achievement> AllAchievements { get { return session.AllAchievements; } }

		public static void Startup(HydraAuth auth, StartupData data, HydraRequestHandler handler)
		{
			session.Startup(auth, data, handler);
		}

		public static void Shutdown(HydraRequestHandler handler = null)
		{
			session.Shutdown(handler);
		}

		public static void Logout(HydraRequestHandler handler = null)
		{
			session.Logout(handler);
		}
	}
}
