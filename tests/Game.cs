// Starts the example's scene on a game server stand-in of its own and plays commands on it.
using System;
using System.IO;
using System.Net.Http;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SocialPlatforms;

[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// Each test builds one Game; as Scene, Engine and Console output are static, the assembly
/// attribute above runs tests one at a time, and Dispose stops the server the constructor started.
/// </summary>
public class Game : IDisposable {
	public const int Home = 100 + 100 * 1024, North = 100 + 101 * 1024;
	public static readonly string[] FirstRun = { "wait 2", "click StartWithSound", "wait 1", "click SkipGPG", "wait 0.5", "click GPGAlertOk", "wait 4" };
	public static readonly string[] Tutorial = { "click NextTutorial1", "wait 0.5", "click NextTutorial2", "wait 0.5", "click NextTutorial3", "wait 0.5", "click NextTutorial4", "wait 0.5" };

	GameServer server;
	StringWriter output = new StringWriter ();
	/// <summary>
	/// Data is a fresh random temp path for each Game, which Start hands to Scene.Build.
	/// </summary>
	public string Url, Data = Path.Combine (Path.GetTempPath (), Path.GetRandomFileName ());

	public Game () {
		int port = GameServer.FreePort ();
		server = GameServer.Start (port);
		Url = "http://127.0.0.1:" + port;
		// Debug.Log writes to Console, so everything the scene logs lands in output, which Play
		// then slices.
		Console.SetOut (output);
		PlayGamesPlatform.SignInFails = false;
	}

	// A player placed on Home by a first run, past the tutorial.
	public static Game Ready () {
		var game = new Game ();
		game.Post (Home, "sam", "safe here");
		game.Start ().Play (FirstRun);
		game.Play (Tutorial);
		return game;
	}

	// Builds and starts the scene; with the same Data again, the player returns.
	public Game Start (string url = null) {
		Social.Active = new Local ();
		Scene.Build (url ?? Url, Data, null);
		Scene.Play ();
		return this;
	}

	public string Play (params string[] commands) {
		// Text already in output is skipped, so the result holds only what these commands logged.
		int from = output.GetStringBuilder ().Length;
		foreach (string command in commands)
			Scene.Command (command);
		return output.ToString ().Substring (from);
	}

	public string Screen () {
		return Play ("screen");
	}

	public void Post (int field, string user, string text, string cool = "1") {
		string body = "{\"username\":\"" + user + "\",\"field\":\"" + field + "\",\"text\":\"" + text + "\",\"cool\":\"" + cool + "\"}";
		// Blocks on the request; a status other than success throws and so fails the test.
		new HttpClient ().PostAsync (Url + "/main/_design/mp/_update/update-comment/", new StringContent (body)).Result.EnsureSuccessStatusCode ();
	}

	public string Comments (int field) {
		// With descending=true CouchDB treats startkey as the high end and endkey as the low end
		// of the key range, returning at most 100 rows for this field.
		return new HttpClient ().GetStringAsync (Url + "/main/_design/mp/_view/comments-of-field?startkey=[\"" + field + "\",\"{}\"]&endkey=[\"" + field + "\"]&limit=100&descending=true").Result;
	}

	public void Dispose () {
		server.Stop ();
	}
}
