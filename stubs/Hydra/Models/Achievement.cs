// Stand-in for the game-server SDK (AgoraGames.Hydra): an achievement definition (id, slug, name,
// the profile key path it counts and the value that completes it), and one account's progress.
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra.Models
{
	public class Achievement
	{
		public Achievement(string slug, string name, string keyPath, long threshold)
		{
			Slug = slug;
			Name = name;
			KeyPath = keyPath;
			Threshold = threshold;
		}

		internal Achievement(JsonObject json)
		{
			Id = (string)json["id"];
			Slug = (string)json["slug"];
			Name = (string)json["name"];
			KeyPath = (string)json["keyPath"];
			Threshold = json["threshold"] != null ? (long)json["threshold"] : 1;
		}

		internal JsonObject ToJson()
		{
			return new JsonObject { ["slug"] = Slug, ["name"] = Name, ["keyPath"] = KeyPath, ["threshold"] = Threshold };
		}

		public string Id { get; private set; }
		public string Slug { get; private set; }
		public string Name { get; private set; }
		public string KeyPath { get; private set; }
		public long Threshold { get; private set; }
	}

	public class AchievementProgress
	{
		internal AchievementProgress(Achievement achievement, JsonObject json)
		{
			Achievement = achievement;
			Value = json["value"] != null ? (double)json["value"] : 0;
			Progress = json["progress"] != null ? (float)(double)json["progress"] : 0f;
			Complete = json["complete"] != null && (bool)json["complete"];
		}

		public Achievement Achievement { get; private set; }
		public string Slug { get { return Achievement.Slug; } }
		/// <summary>The account's value at the key path.</summary>
		public double Value { get; private set; }
		/// <summary>min(1, value / threshold).</summary>
		public float Progress { get; private set; }
		public bool Complete { get; private set; }
	}
}
