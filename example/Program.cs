// Starts the game's scene and plays the commands typed on standard input, one a line.
using System;

public static class Program {
	public static void Main (string[] args) {
		string server = "http://127.0.0.1:5984", data = "save", roadMap = null;
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args [i] == "--server")
				server = args [i + 1];
			else if (args [i] == "--data")
				data = args [i + 1];
			else if (args [i] == "--road-map")
				roadMap = args [i + 1];
		}
		Scene.Build (server, data, roadMap);
		Scene.Play ();
		string line;
		while ((line = Console.ReadLine ()) != null) {
			Console.WriteLine ("> " + line);
			Scene.Command (line);
		}
	}
}
