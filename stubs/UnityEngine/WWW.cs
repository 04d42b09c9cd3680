// Stand-in for the Unity engine's WWW, WWWForm and AssetBundle: real HTTP, with WWW_REDIRECT for addresses not on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) { m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

		internal List<KeyValuePair<string, string>> fields { get { return m_fields; } }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient s_client = new HttpClient();
		readonly Task m_task;
		byte[] m_bytes = new byte[0];
		string m_error;
		AssetBundle m_bundle;

		public WWW(string url) : this(url, (WWWForm)null) { }

		public WWW(string url, WWWForm form)
		{
			m_task = Run(url, form);
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		public AssetBundle assetBundle
		{
			get
			{
				if (!isDone || m_error != null) return null;
				if (m_bundle == null) m_bundle = AssetBundle.FromBytes(m_bytes);
				return m_bundle;
			}
		}

		/// <summary>
		/// Disposing does nothing in this stub and the request runs on to its end, unlike Unity,
		/// where Dispose aborts a running download.
		/// </summary>
		public void Dispose() { }

		// Unity escapes like a form: spaces become '+'.
		public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }

		/// <summary>
		/// The version and crc are ignored in this stub and every call starts a fresh download,
		/// unlike Unity, which keeps the bundle in a disk cache by version and checks the crc.
		/// </summary>
		public static WWW LoadFromCacheOrDownload(string url, int version, uint crc)
		{
			WWW www = new WWW(url);
			return www;
		}

		async Task Run(string url, WWWForm form)
		{
			try
			{
				Uri uri = new Uri(url);
				if (uri.IsFile)
				{
					m_bytes = await File.ReadAllBytesAsync(uri.LocalPath).ConfigureAwait(false);
					return;
				}
				uri = Redirect(uri);
				if (uri == null)
				{
					m_error = "Couldn't resolve host name";
					return;
				}
				HttpResponseMessage response;
				if (form == null) response = await s_client.GetAsync(uri).ConfigureAwait(false);
				else response = await s_client.PostAsync(uri, new FormUrlEncodedContent(form.fields)).ConfigureAwait(false);
				using (response)
				{
					m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
					if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.InnerException != null ? e.InnerException.Message : e.Message;
			}
		}

		// A request to another machine goes to the WWW_REDIRECT server instead (same path and query), or nowhere.
		static Uri Redirect(Uri uri)
		{
			if (uri.IsLoopback) return uri;
			string target = Environment.GetEnvironmentVariable("WWW_REDIRECT");
			if (string.IsNullOrEmpty(target)) return null;
			return new Uri(new Uri(target.TrimEnd('/') + "/"), uri.PathAndQuery.TrimStart('/'));
		}
	}

	public class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	// A bundle file is JSON: {"name": ..., "mainAsset": <asset or name>, "assets": {"Name": <asset>, ...}}, where an
	// asset is written as in Resources (a prefab or {"type", "fields"}); a file that is one asset is its main asset.
	public class AssetBundle : Object
	{
		readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();
		Object m_mainAsset;

		internal static AssetBundle FromBytes(byte[] bytes)
		{
			using (JsonDocument doc = Resources.ParseOrNull(bytes))
			{
				if (doc == null || doc.RootElement.ValueKind != JsonValueKind.Object) return null;
				JsonElement root = doc.RootElement;
				AssetBundle bundle = new AssetBundle();
				JsonElement v;
				if (root.TryGetProperty("assets", out v) || root.TryGetProperty("mainAsset", out _))
				{
					if (root.TryGetProperty("name", out JsonElement n)) bundle.name = n.GetString();
					if (v.ValueKind == JsonValueKind.Object)
						foreach (JsonProperty p in v.EnumerateObject())
							bundle.m_assets[p.Name] = Resources.FromJson(p.Value, typeof(Object), p.Name);
					if (root.TryGetProperty("mainAsset", out v))
					{
						if (v.ValueKind == JsonValueKind.String) bundle.m_assets.TryGetValue(v.GetString(), out bundle.m_mainAsset);
						else bundle.m_mainAsset = Resources.FromJson(v, typeof(Object), "mainAsset");
					}
				}
				else
				{
					bundle.m_mainAsset = Resources.FromJson(root, typeof(Object), root.TryGetProperty("name", out v) ? v.GetString() : "");
				}
				return bundle;
			}
		}

		public Object mainAsset { get { return m_mainAsset; } }

		public Object Load(string name) { return Load(name, typeof(Object)); }

		Object Load(string name, Type type)
		{
			Object o;
			if (!m_assets.TryGetValue(name, out o) && m_mainAsset != null && m_mainAsset.name == name) o = m_mainAsset;
			return o != null && type.IsInstanceOfType(o) ? o : null;
		}

		public Object[] LoadAll(Type type)
		{
			List<Object> list = new List<Object>();
			foreach (Object o in m_assets.Values)
				if (o != null && type.IsInstanceOfType(o)) list.Add(o);
			if (m_mainAsset != null && type.IsInstanceOfType(m_mainAsset) && !list.Contains(m_mainAsset)) list.Add(m_mainAsset);
			return list.ToArray();
		}

		/// <summary>
		/// The request is complete when it is returned, with the bundle already parsed, unlike
		/// Unity, where CreateFromMemory finishes loading on later frames.
		/// </summary>
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			AssetBundleCreateRequest request = new AssetBundleCreateRequest();
			request.assetBundle = FromBytes(binary);
			request.m_progress = 1f;
			request.m_isDone = true;
			return request;
		}
	}
}
