// Stand-in for the games-services plug-in: the local player signs in unless SignInFails is set;
// reported scores and achievements are kept, and the two UI calls print them.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {

	public class PlayGamesClientConfiguration {

		public class Builder {
			public PlayGamesClientConfiguration Build () {
				return new PlayGamesClientConfiguration ();
			}
		}
	}
}

namespace GooglePlayGames {

	public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
		public static PlayGamesPlatform Instance;
		public static bool SignInFails;

		Dictionary<string, long> scores = new Dictionary<string, long> ();
		Dictionary<string, double> achievements = new Dictionary<string, double> ();

		/// <summary>
		/// The configuration is ignored here; the plug-in applies the configuration it is given.
		/// </summary>
		public static void InitializeInstance (PlayGamesClientConfiguration configuration) {
			Instance = new PlayGamesPlatform ();
		}

		public static PlayGamesPlatform Activate () {
			Social.Active = Instance;
			return Instance;
		}

		public bool authenticated { get; private set; }

		public ILocalUser localUser {
			get { return this; }
		}

		/// <summary>
		/// The callback runs before this returns, whereas the plug-in signs in asynchronously.
		/// </summary>
		public void Authenticate (Action<bool> callback) {
			authenticated = !SignInFails;
			callback (authenticated);
		}

		public void ReportScore (long score, string board, Action<bool> callback) {
			scores [board] = score;
			callback?.Invoke (authenticated);
		}

		public void ReportProgress (string achievement, double progress, Action<bool> callback) {
			achievements [achievement] = progress;
			callback?.Invoke (authenticated);
		}

		public void ShowLeaderboardUI () {
			Debug.Log ("Leaderboards: " + string.Join (", ", scores));
		}

		public void ShowAchievementsUI () {
			Debug.Log ("Achievements: " + string.Join (", ", achievements));
		}
	}
}
