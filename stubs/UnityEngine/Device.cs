// Stand-in for the engine's web requests, social platform, UI and Android bridge.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using UnityEngine.Events;
using UnityEngine.SocialPlatforms;

namespace UnityEngine {

	// A real HTTP request, answered before the constructor returns.
	public class WWW {
		static HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds (10) };

		public string error;
		byte[] bytes = new byte[0];

		public WWW (string url) : this (url, null, new Dictionary<string, string> ()) {
		}

		public WWW (string url, byte[] postData, Dictionary<string, string> headers) {
			var request = new HttpRequestMessage (postData == null ? HttpMethod.Get : HttpMethod.Post, url);
			if (postData != null)
				request.Content = new ByteArrayContent (postData);
			foreach (var header in headers) {
				if (!request.Headers.TryAddWithoutValidation (header.Key, header.Value))
					request.Content?.Headers.TryAddWithoutValidation (header.Key, header.Value);
			}
			try {
				HttpResponseMessage response = client.Send (request);
				bytes = response.Content.ReadAsByteArrayAsync ().Result;
				if (!response.IsSuccessStatusCode)
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
			} catch (Exception e) {
				error = e.InnerException?.Message ?? e.Message;
			}
		}

		public string text {
			get { return Encoding.UTF8.GetString (bytes); }
		}

		public Texture2D texture {
			get {
				var t = new Texture2D (8, 8);
				t.LoadImage (bytes);
				return t;
			}
		}
	}

	public static class Social {
		public static ISocialPlatform Active = new Local ();

		public static ILocalUser localUser {
			get { return Active.localUser; }
		}

		public static void ReportScore (long score, string board, Action<bool> callback) {
			Active.ReportScore (score, board, callback);
		}

		public static void ReportProgress (string achievement, double progress, Action<bool> callback) {
			Active.ReportProgress (achievement, progress, callback);
		}

		public static void ShowLeaderboardUI () {
			Active.ShowLeaderboardUI ();
		}

		public static void ShowAchievementsUI () {
			Active.ShowAchievementsUI ();
		}
	}

	// A Java object on the device: it keeps what is set on it and prints the intents it starts.
	public class AndroidJavaObject {
		string className;
		Dictionary<string, object> values = new Dictionary<string, object> ();

		public AndroidJavaObject (string className, params object[] args) {
			this.className = className;
		}

		/// <summary>
		/// Records the first argument, or an extra's key and value, and returns this object cast to
		/// T instead of calling Java. Unity calls the Java method and returns its converted result.
		/// </summary>
		public T Call<T> (string method, params object[] args) {
			if (method == "putExtra")
				values ["extra " + args [0]] = args [1];
			else
				values [method.Replace ("set", "").ToLower ()] = args [0];
			return (T)(object)this;
		}

		public void Call (string method, params object[] args) {
			if (method == "startActivity")
				Debug.Log ("startActivity: " + args [0]);
		}

		/// <summary>
		/// Does not call the static Java method; it returns a new object of the same class holding
		/// the first argument.
		/// </summary>
		public T CallStatic<T> (string method, params object[] args) {
			var result = new AndroidJavaObject (className);
			result.values ["value"] = args [0];
			return (T)(object)result;
		}

		/// <summary>
		/// A string field gives the text "class.field", not the field's value as in Unity.
		/// </summary>
		public T GetStatic<T> (string field) {
			if (typeof(T) == typeof(string))
				return (T)(object)(className + "." + field);
			return (T)(object)new AndroidJavaObject (field);
		}

		public override string ToString () {
			var text = new StringBuilder (className);
			foreach (var v in values)
				text.Append (" " + v.Key + "=" + v.Value);
			return text.ToString ();
		}
	}

	public class AndroidJavaClass : AndroidJavaObject {
		public AndroidJavaClass (string className) : base (className) {
		}
	}
}

namespace UnityEngine.Events {

	public class UnityEvent {
		List<Action> listeners = new List<Action> ();

		public void AddListener (Action call) {
			listeners.Add (call);
		}

		public void Invoke () {
			foreach (Action call in listeners.ToArray ())
				call ();
		}
	}
}

namespace UnityEngine.UI {

	public class Graphic : Behaviour {
		public Color color = Color.white;
	}

	public class Text : Graphic {
		public string text = "";

		/// <summary>
		/// Counts twenty units per line; Unity measures the laid-out text with its font.
		/// </summary>
		public float preferredHeight {
			get { return text.Split ('\n').Length * 20; }
		}
	}

	public class Image : Graphic {
		public Sprite sprite;
	}

	public class InputField : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public UnityEvent onClick = new UnityEvent ();
	}

	public class CanvasGroup : Behaviour {
		public float alpha = 1;
	}
}

namespace UnityEngine.SocialPlatforms {

	public interface ILocalUser {
		bool authenticated { get; }
		void Authenticate (Action<bool> callback);
	}

	public interface ISocialPlatform {
		ILocalUser localUser { get; }
		void ReportScore (long score, string board, Action<bool> callback);
		void ReportProgress (string achievement, double progress, Action<bool> callback);
		void ShowLeaderboardUI ();
		void ShowAchievementsUI ();
	}

	// The engine's default platform: the local user signs in at once, and reports are kept.
	public class Local : ISocialPlatform, ILocalUser {
		Dictionary<string, double> reports = new Dictionary<string, double> ();

		public bool authenticated { get; private set; }

		public ILocalUser localUser {
			get { return this; }
		}

		public void Authenticate (Action<bool> callback) {
			authenticated = true;
			callback (true);
		}

		public void ReportScore (long score, string board, Action<bool> callback) {
			ReportProgress (board, score, callback);
		}

		public void ReportProgress (string achievement, double progress, Action<bool> callback) {
			reports [achievement] = progress;
			callback?.Invoke (true);
		}

		public void ShowLeaderboardUI () {
			Debug.Log ("Leaderboards: " + string.Join (", ", reports));
		}

		public void ShowAchievementsUI () {
			ShowLeaderboardUI ();
		}
	}
}
