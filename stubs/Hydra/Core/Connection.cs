// Stand-in for the game-server SDK (AgoraGames.Hydra): its transport. One worker thread sends the
// session's calls to the loopback server (HYDRA_SERVER, default 127.0.0.1:8765) one at a time as
// HTTP+JSON, and polls for events when idle. Replies and events never run on that thread: each
// reply's callback, then the events that came with it, wait in the Dispatcher queue, which the
// engine's player loop drains on the main thread (EngineHost.frameStarted).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

namespace AgoraGames.Hydra.Core
{
	internal static class Dispatcher
	{
		static readonly ConcurrentQueue<Action> s_queue = new ConcurrentQueue<Action>();

		public static void Post(Action action)
		{
			s_queue.Enqueue(action);
			// exactly one subscription, even if the engine forgot its handlers on a reset
			UnityEngine.EngineHost.frameStarted -= Drain;
			UnityEngine.EngineHost.frameStarted += Drain;
		}

		static void Drain()
		{
			int count = s_queue.Count;
			Action action;
			while (count-- > 0 && s_queue.TryDequeue(out action))
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					UnityEngine.Debug.LogException(e);
				}
			}
		}
	}

	internal class Reply
	{
		public JsonObject Json;
		public Request Request;
	}

	internal class Connection
	{
		const int IDLE_POLL_MS = 50;

		class Call
		{
			public string Operation;
			public JsonObject Body;
			public Action<Reply> OnReply;
		}

		readonly BlockingCollection<Call> m_calls = new BlockingCollection<Call>();
		readonly HttpClient m_http = new HttpClient { Timeout = TimeSpan.FromSeconds(15) };
		readonly Action<JsonObject> m_onEvent;
		Thread m_worker;
		volatile string m_baseUrl;
		volatile string m_token;

		public Connection(Action<JsonObject> onEvent)
		{
			m_onEvent = onEvent;
		}

		public bool hasSession { get { return m_token != null; } }

		/// <summary>Reads HYDRA_SERVER again (before a startup).</summary>
		public void ResolveServer()
		{
			string server = Environment.GetEnvironmentVariable("HYDRA_SERVER");
			if (string.IsNullOrEmpty(server))
				server = "127.0.0.1:8765";
			if (!server.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
				server = "http://" + server;
			m_baseUrl = server.TrimEnd('/') + "/hydra/";
		}

		/// <summary>Queues a call; onReply runs later on the main thread, always with a Request.</summary>
		public void Send(string operation, JsonObject body, Action<Reply> onReply)
		{
			if (m_baseUrl == null)
				ResolveServer();
			lock (m_calls)
			{
				if (m_worker == null)
				{
					m_worker = new Thread(Work) { IsBackground = true, Name = "Hydra" };
					m_worker.Start();
				}
			}
			m_calls.Add(new Call { Operation = operation, Body = body ?? new JsonObject(), OnReply = onReply });
		}

		void Work()
		{
			while (true)
			{
				Call call;
				if (!m_calls.TryTake(out call, IDLE_POLL_MS))
				{
					if (m_token == null)
						continue;
					call = new Call { Operation = "poll", Body = new JsonObject() };
				}

				JsonObject body = call.Body;
				string token = m_token;
				if (token != null)
					body["session"] = token;
				JsonObject json = Exchange(call.Operation, body);

				if (json["ok"] != null && (bool)json["ok"])
				{
					if (call.Operation == "startup")
						m_token = (string)json["session"];
					else if (call.Operation == "shutdown")
						m_token = null;
				}
				else if ((string)json["code"] == "UNAUTHORIZED" && token != null && token == m_token)
				{
					m_token = null;     // the server dropped the session
				}

				Reply reply = new Reply { Json = json, Request = new Request(call.Operation, body, json) };
				if (call.OnReply != null)
					Dispatcher.Post(() => call.OnReply(reply));
				JsonArray events = json["events"] as JsonArray;
				if (events != null)
				{
					foreach (JsonNode e in events)
					{
						JsonObject ev = e as JsonObject;
						if (ev != null)
							Dispatcher.Post(() => m_onEvent(ev));
					}
				}
			}
		}

		JsonObject Exchange(string operation, JsonObject body)
		{
			try
			{
				using (HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Post, m_baseUrl + operation))
				{
					message.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
					using (HttpResponseMessage response = m_http.Send(message))
					{
						string text = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
						JsonObject json = JsonNode.Parse(text) as JsonObject;
						if (json == null)
							throw new FormatException("not a JSON object");
						return json;
					}
				}
			}
			catch (Exception e)
			{
				return new JsonObject { ["ok"] = false, ["status"] = 0, ["code"] = "NETWORK", ["error"] = "Could not reach the server: " + e.Message };
			}
		}
	}
}
