// Stand-in for the game's server on loopback: the HTTP listener (127.0.0.1 only) and its routes.
// /hydra/<operation> (POST, JSON) is the SDK stand-in's protocol (HydraService); a request whose
// file name is one of the studio's web endpoints goes to WebService; anything else is a CDN file.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
	public class ServerOptions
	{
		/// <summary>Folder whose files the CDN route serves (by default Cdn beside the server).</summary>
		public string CdnFolder = Path.Combine(AppContext.BaseDirectory, "Cdn");
		/// <summary>The published app version, the text of the CDN's AppVersion file.</summary>
		public string AppVersion = "3.0";
		/// <summary>Length of the contest that starts with the server.</summary>
		public int ContestHours = 168;
	}

	public class Server
	{
		HttpListener m_listener;
		readonly object m_lock = new object();

		public int Port { get; private set; }
		public HydraService Hydra { get; private set; }
		public WebService Web { get; private set; }

		public static Server Start(int port)
		{
			return Start(port, new ServerOptions());
		}

		public static Server Start(int port, ServerOptions options)
		{
			Server server = new Server();
			server.Hydra = new HydraService();
			server.Web = new WebService(options ?? new ServerOptions());
			server.Listen(port);
			return server;
		}

		void Listen(int port)
		{
			for (int attempt = 0; ; attempt++)
			{
				int chosen = port != 0 ? port : FreePort();
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + chosen + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					if (port != 0 || attempt > 10)
						throw;
					continue;
				}
				m_listener = listener;
				Port = chosen;
				break;
			}
			Task.Run(AcceptLoop);
		}

		static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		public void Stop()
		{
			HttpListener listener = m_listener;
			m_listener = null;
			if (listener != null)
			{
				try { listener.Stop(); listener.Close(); } catch (ObjectDisposedException) { }
			}
		}

		async Task AcceptLoop()
		{
			while (true)
			{
				HttpListener listener = m_listener;
				if (listener == null)
					return;
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception)
				{
					return;
				}
				_ = Task.Run(() => Handle(context));
			}
		}

		void Handle(HttpListenerContext context)
		{
			HttpListenerRequest request = context.Request;
			int status = 200;
			string contentType = "text/plain; charset=utf-8";
			byte[] body;
			try
			{
				string path = request.Url.AbsolutePath;
				string requestBody = string.Empty;
				if (request.HasEntityBody)
				{
					using (StreamReader reader = new StreamReader(request.InputStream, request.ContentEncoding ?? Encoding.UTF8))
						requestBody = reader.ReadToEnd();
				}

				if (path.StartsWith("/hydra/", StringComparison.Ordinal))
				{
					string reply;
					lock (m_lock)
						reply = Hydra.Handle(path.Substring("/hydra/".Length), requestBody);
					contentType = "application/json; charset=utf-8";
					body = Encoding.UTF8.GetBytes(reply);
				}
				else
				{
					WebReply reply;
					lock (m_lock)
						reply = Web.Handle(path, request.Url.Query, requestBody, request.ContentType);
					status = reply.Status;
					body = reply.Body;
					if (reply.ContentType != null)
						contentType = reply.ContentType;
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				status = 500;
				body = Encoding.UTF8.GetBytes("500 Internal Server Error");
			}

			try
			{
				context.Response.StatusCode = status;
				context.Response.ContentType = contentType;
				context.Response.ContentLength64 = body.Length;
				context.Response.OutputStream.Write(body, 0, body.Length);
				context.Response.OutputStream.Close();
			}
			catch (Exception)
			{
				// the client went away
			}
		}
	}

	public class WebReply
	{
		public int Status = 200;
		public byte[] Body;
		public string ContentType;

		public static WebReply Text(string text, int status = 200)
		{
			return new WebReply { Status = status, Body = Encoding.UTF8.GetBytes(text) };
		}
	}
}
