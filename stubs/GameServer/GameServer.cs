// Stand-in for the game's comment database server and cross-promotion service, kept in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

/// <summary>
/// Serves an in-memory comment store and a promotion lookup over HTTP on the loopback address.
/// Start binds the listener and runs Loop on a background thread, which passes each request to
/// Serve and sets status 500 if it throws. Posted comments get rising sequence numbers under a
/// lock. The two views read comments newest first, filtered either by field or by a cool value of
/// "1" (one row per field), and cut to the optional limit query value.
/// </summary>
public class GameServer {
	class Comment {
		public int Seq;
		public string Username, Field, Text, Cool;
	}

	static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

	readonly HttpListener listener = new HttpListener ();
	readonly List<Comment> comments = new List<Comment> ();
	int lastSeq;

	static void Main (string[] args) {
		int port = args.Length > 0 ? int.Parse (args[0]) : 5984;
		Start (port);
		Console.WriteLine ("Game server stand-in on http://127.0.0.1:" + port);
		Thread.Sleep (Timeout.Infinite);
	}

	public static GameServer Start (int port) {
		GameServer server = new GameServer ();
		server.listener.Prefixes.Add ("http://127.0.0.1:" + port + "/");
		server.listener.Start ();
		new Thread (server.Loop) { IsBackground = true }.Start ();
		return server;
	}

	public void Stop () {
		listener.Close ();
	}

	public static int FreePort () {
		TcpListener l = new TcpListener (IPAddress.Loopback, 0);
		l.Start ();
		int port = ((IPEndPoint)l.LocalEndpoint).Port;
		l.Stop ();
		return port;
	}

	void Loop () {
		while (listener.IsListening) {
			HttpListenerContext context;
			try {
				context = listener.GetContext ();
			} catch (Exception) {
				return;
			}
			try {
				Serve (context);
			} catch (Exception) {
				context.Response.StatusCode = 500;
			}
			try {
				context.Response.Close ();
			} catch (Exception) {
			}
		}
	}

	void Serve (HttpListenerContext context) {
		HttpListenerRequest req = context.Request;
		string path = req.Url.AbsolutePath.TrimEnd ('/');
		if (req.HttpMethod == "POST" && path == "/main/_design/mp/_update/update-comment") {
			Comment c = ParseComment (new StreamReader (req.InputStream, Encoding.UTF8).ReadToEnd ());
			if (c == null) {
				Reply (context, 400, new JsonObject { ["error"] = "bad_request" });
				return;
			}
			lock (comments) {
				c.Seq = ++lastSeq;
				comments.Add (c);
			}
			Reply (context, 201, new JsonObject { ["ok"] = true });
		} else if (req.HttpMethod != "GET") {
			context.Response.StatusCode = 404;
		} else if (path == "/main/_design/mp/_view/comments-of-field") {
			string field = JsonNode.Parse (req.QueryString["startkey"])[0].ToString ();
			JsonArray rows = new JsonArray ();
			foreach (Comment c in Newest ().Where (c => c.Field == field).Take (Limit (req)))
				rows.Add (new JsonObject {
					["key"] = new JsonArray (c.Field, c.Seq),
					["value"] = new JsonObject { ["username"] = c.Username, ["text"] = c.Text, ["field"] = c.Field, ["cool"] = c.Cool }
				});
			Reply (context, 200, new JsonObject { ["rows"] = rows });
		} else if (path == "/main/_design/mp/_view/valid-fields") {
			JsonArray rows = new JsonArray ();
			foreach (Comment c in Newest ().Where (c => c.Cool == "1").DistinctBy (c => c.Field).Take (Limit (req)))
				rows.Add (new JsonObject { ["key"] = c.Seq, ["value"] = c.Field });
			Reply (context, 200, new JsonObject { ["rows"] = rows });
		} else if (path == "/cps/cpscontroller.php") {
			JsonObject promos = JsonNode.Parse (File.ReadAllText (Path.Combine (AppContext.BaseDirectory, "promotions.json"))).AsObject ();
			JsonObject answer = new JsonObject ();
			if (req.QueryString["p"] != null && promos[req.QueryString["p"]] is JsonObject promo) {
				answer["image_url"] = req.Url.GetLeftPart (UriPartial.Authority) + (string)promo["image"];
				answer["link_url"] = (string)promo["link"];
			}
			Reply (context, 200, answer);
		} else if (path == "/cps/promo.png") {
			byte[] png = File.ReadAllBytes (Path.Combine (AppContext.BaseDirectory, "promo.png"));
			context.Response.ContentType = "image/png";
			context.Response.OutputStream.Write (png, 0, png.Length);
		} else {
			context.Response.StatusCode = 404;
		}
	}

	static Comment ParseComment (string body) {
		try {
			if (JsonNode.Parse (body) is not JsonObject o)
				return null;
			string[] keys = { "username", "field", "text", "cool" };
			if (keys.Any (k => o[k] is not JsonValue))
				return null;
			return new Comment { Username = o["username"].ToString (), Field = o["field"].ToString (), Text = o["text"].ToString (), Cool = o["cool"].ToString () };
		} catch (JsonException) {
			return null;
		}
	}

	List<Comment> Newest () {
		lock (comments)
			return comments.OrderByDescending (c => c.Seq).ToList ();
	}

	static int Limit (HttpListenerRequest req) {
		return int.TryParse (req.QueryString["limit"], out int n) ? n : int.MaxValue;
	}

	static void Reply (HttpListenerContext context, int status, JsonNode body) {
		byte[] bytes = Encoding.UTF8.GetBytes (body.ToJsonString (JsonOptions));
		context.Response.StatusCode = status;
		context.Response.ContentType = "application/json";
		context.Response.OutputStream.Write (bytes, 0, bytes.Length);
	}
}
