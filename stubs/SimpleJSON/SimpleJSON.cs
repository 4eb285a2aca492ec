// Stand-in for the SimpleJSON Unity plug-in, written from how the game's scripts call it.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON {
	public abstract class JSONNode {
		static readonly JsonSerializerOptions quoteOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		// Missing keys and indexes give an empty (null) node, never null.
		public virtual JSONNode this [string key] { get { return new JSONData (null, false); } }
		public virtual JSONNode this [int index] { get { return new JSONData (null, false); } }
		public virtual int Count { get { return 0; } }
		public virtual string Value { get { return ""; } }
		public virtual void Add (string key, JSONNode value) { }

		/// <summary>
		/// Anything other than an array gives a new empty array here; the plug-in's AsArray gives
		/// null in that case.
		/// </summary>
		public JSONArray AsArray { get { return this as JSONArray ?? new JSONArray (); } }

		public int AsInt {
			get {
				int n;
				return int.TryParse (Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out n) ? n : 0;
			}
		}

		public static implicit operator JSONNode (string s) {
			return new JSONData (s, true);
		}

		internal static string Quote (string s) {
			return JsonSerializer.Serialize (s, quoteOptions);
		}
	}

	public class JSONClass : JSONNode {
		readonly List<KeyValuePair<string, JSONNode>> items = new List<KeyValuePair<string, JSONNode>> ();

		public override JSONNode this [string key] {
			get {
				foreach (var item in items)
					if (item.Key == key)
						return item.Value;
				return base [key];
			}
		}

		public override int Count { get { return items.Count; } }

		/// <summary>
		/// A repeated key is added again, and the indexer returns the first match; the plug-in's
		/// object replaces the earlier value instead.
		/// </summary>
		public override void Add (string key, JSONNode value) {
			items.Add (new KeyValuePair<string, JSONNode> (key, value ?? new JSONData (null, false)));
		}

		public override string ToString () {
			return "{" + string.Join (",", items.Select (i => Quote (i.Key) + ":" + i.Value.ToString ())) + "}";
		}
	}

	public class JSONArray : JSONNode {
		readonly List<JSONNode> items = new List<JSONNode> ();

		public override JSONNode this [int index] {
			get { return index >= 0 && index < items.Count ? items [index] : base [index]; }
		}

		public override int Count { get { return items.Count; } }

		// The key is ignored: an array just appends.
		public override void Add (string key, JSONNode value) {
			items.Add (value ?? new JSONData (null, false));
		}

		public override string ToString () {
			return "[" + string.Join (",", items.Select (i => i.ToString ())) + "]";
		}
	}

	// A string, number, bool or null; numbers and bools keep their JSON text and are written unquoted.
	public class JSONData : JSONNode {
		readonly string value;
		readonly bool quoted;

		public JSONData (string value, bool quoted) {
			this.value = value;
			this.quoted = quoted;
		}

		public override string Value { get { return value ?? ""; } }

		public override string ToString () {
			if (value == null)
				return "null";
			return quoted ? Quote (value) : value;
		}
	}

	public static class JSON {
		public static JSONNode Parse (string text) {
			if (string.IsNullOrEmpty (text))
				return new JSONData (null, false);
			try {
				using (JsonDocument doc = JsonDocument.Parse (text))
					return Convert (doc.RootElement);
			} catch (JsonException) {
				return new JSONData (null, false);
			}
		}

		static JSONNode Convert (JsonElement e) {
			switch (e.ValueKind) {
			case JsonValueKind.Object:
				JSONClass obj = new JSONClass ();
				foreach (JsonProperty p in e.EnumerateObject ())
					obj.Add (p.Name, Convert (p.Value));
				return obj;
			case JsonValueKind.Array:
				JSONArray arr = new JSONArray ();
				foreach (JsonElement item in e.EnumerateArray ())
					arr.Add (null, Convert (item));
				return arr;
			case JsonValueKind.String:
				return new JSONData (e.GetString (), true);
			case JsonValueKind.Null:
				return new JSONData (null, false);
			default:
				return new JSONData (e.GetRawText (), false);
			}
		}
	}
}
