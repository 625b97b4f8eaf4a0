/*
 * Stands in for the application server: `appserver PORT FOLDER` listens on 127.0.0.1:PORT. GET
 * returns the file of FOLDER that the path names; each POST is printed and answered with the next
 * file of FOLDER/replies in name order (an empty reply when none is left, and to the unload command,
 * which ends the session and takes no reply file). Where FOLDER holds a file named `login`
 * ("user:password"), a POST without those Basic credentials gets 401 with a Basic challenge; files
 * are served to any GET.
 */
using System;
using System.IO;
using System.Net;
using System.Text;

namespace appserver
{
	public class AppServer
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly String folder;
		private readonly int port;
		private int nextReply;

		public AppServer(int port, String folder)
		{
			this.folder = Path.GetFullPath(folder);
			this.port = port;
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public static void Main(String[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: appserver PORT FOLDER");
				Environment.Exit(2);
			}
			new AppServer(Int32.Parse(args[0]), args[1]).run();
		}

		public void run()
		{
			listener.Start();
			Console.WriteLine("appserver: listening on 127.0.0.1:" + port);
			while (listener.IsListening)
			{
				HttpListenerContext ctx;
				try
				{
					ctx = listener.GetContext();
				}
				catch (HttpListenerException)
				{
					break;
				}
				catch (ObjectDisposedException)
				{
					break;
				}
				handle(ctx);
			}
		}

		public void stop()
		{
			listener.Close();
		}

		private void handle(HttpListenerContext ctx)
		{
			HttpListenerRequest req = ctx.Request;
			HttpListenerResponse resp = ctx.Response;
			byte[] body = new byte[0];
			String login = Path.Combine(folder, "login");
			if (req.HttpMethod == "POST" && File.Exists(login) && req.Headers["Authorization"] !=
				"Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(File.ReadAllText(login).Trim())))
			{
				Console.WriteLine("appserver: " + req.HttpMethod + " " + req.Url.PathAndQuery + " -> 401");
				resp.StatusCode = 401;
				resp.AddHeader("WWW-Authenticate", "Basic realm=\"appserver\"");
			}
			else if (req.HttpMethod == "POST")
			{
				String posted = new StreamReader(req.InputStream, req.ContentEncoding).ReadToEnd();
				Console.WriteLine("appserver: POST " + req.Url.PathAndQuery);
				Console.WriteLine(posted);
				String repliesDir = Path.Combine(folder, "replies");
				String[] replies = Directory.Exists(repliesDir) ? Directory.GetFiles(repliesDir) : new String[0];
				Array.Sort(replies, StringComparer.Ordinal);
				if (nextReply < replies.Length && !WebUtility.UrlDecode(posted).Contains("<command type=\"U\""))
					body = File.ReadAllBytes(replies[nextReply++]);
			}
			else
			{
				String file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(req.Url.AbsolutePath).TrimStart('/')));
				if (file.StartsWith(folder) && File.Exists(file))
					body = File.ReadAllBytes(file);
				else
					resp.StatusCode = 404;
				Console.WriteLine("appserver: GET " + req.Url.PathAndQuery + " -> " + resp.StatusCode);
			}
			resp.ContentLength64 = body.Length;
			resp.OutputStream.Write(body, 0, body.Length);
			resp.Close();
		}
	}
}
