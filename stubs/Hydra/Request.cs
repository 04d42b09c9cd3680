// Stand-in for the game-server SDK (AgoraGames.Hydra): the outcome of one call, handed to every
// callback (never null): HasError(), ErrorMessage, Status (HTTP-like; 0 when the server could not
// be reached), HydraErrorCode, and Param, the call's own string parameters plus those the server
// names in its error (for a taken username: "username").
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace AgoraGames.Hydra
{
	public enum HydraErrorCode
	{
		NONE,
		NETWORK,
		UNAUTHORIZED,
		INVALID,
		NOT_FOUND,
		TAKEN,
		BAD_CREDENTIALS,
	}

	public class Request
	{
		bool m_ok;

		internal Request(string operation, JsonObject body, JsonObject reply)
		{
			Operation = operation;
			m_ok = reply["ok"] != null && (bool)reply["ok"];
			Status = reply["status"] != null ? (int)reply["status"] : 0;
			ErrorMessage = m_ok ? string.Empty : ((string)reply["error"] ?? "error");
			HydraErrorCode code = HydraErrorCode.NONE;
			if (!m_ok && !System.Enum.TryParse((string)reply["code"] ?? string.Empty, out code))
				code = HydraErrorCode.INVALID;
			HydraErrorCode = code;

			Dictionary<string, string> param = new Dictionary<string, string>();
			Collect(body, param);
			Collect(reply["param"] as JsonObject, param);
			param.Remove("session");
			param.Remove("password");
			Param = param;
		}

		internal Request(string operation, string error, HydraErrorCode code)
		{
			Operation = operation;
			m_ok = false;
			ErrorMessage = error;
			HydraErrorCode = code;
			Param = new Dictionary<string, string>();
		}

		static void Collect(JsonObject json, Dictionary<string, string> param)
		{
			if (json == null)
				return;
			foreach (KeyValuePair<string, JsonNode> pair in json)
			{
				JsonValue value = pair.Value as JsonValue;
				if (value != null && value.GetValueKind() == System.Text.Json.JsonValueKind.String)
					param[pair.Key] = value.GetValue<string>();
			}
		}

		/// <summary>The server operation this request made (e.g. "friends.add").</summary>
		public string Operation { get; private set; }
		public string ErrorMessage { get; private set; }
		public int Status { get; private set; }
		public object Param { get; private set; }
		public HydraErrorCode HydraErrorCode { get; private set; }

		public bool HasError()
		{
			return !m_ok;
		}

		public override string ToString()
		{
			return m_ok ? Operation + ": OK" : Operation + ": " + Status + " " + HydraErrorCode + " " + ErrorMessage;
		}
	}
}
