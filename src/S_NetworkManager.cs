/*
 * Talks to a remote JSON document server through Unity's WWW: it fetches up to 100 valid start
 * fields, posts comments on a field and reads a field's comments. Each public method stores its
 * arguments in fields and starts a coroutine that reads them, so the coroutine sends whatever
 * those fields hold. Results go back by direct calls: start fields to S_GameHandler.SetUpPlayer,
 * and comments to the GetFieldCommentsResponse callback and ResponseText.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Text;
using System.Collections.Generic;
using SimpleJSON;

public class S_NetworkManager : MonoBehaviour
{ 
	public static S_NetworkManager instance;

	public string url = "https://game-server.example/main";

	private string user;
	private string text;
	private string responseText;

	private int currentField;
	private int currentFieldIndex = -1;

	void Awake()
	{
		// Unlike the other singletons, the last instance to wake overwrites this one.
		instance = this;
	}

	// Use this for initialization
	void Start ()
	{

	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	public void GetHundredValidFields ()
	{
		StartCoroutine ("GetHundredValidFieldsIE");
	}

	IEnumerator GetHundredValidFieldsIE ()
	{
		Dictionary<string, string> postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Content-Type", "application/json");

		// A null body makes WWW send a GET; the loading overlay is hidden whether the request
		// succeeds or fails.
		WWW www = new WWW (url + "/_design/mp/_view/valid-fields?limit=100&descending=true", null, postHeader);
		yield return www;

		S_GUIManager.instance.HideLoading ();

		if (www.error != null) {
			S_GUIManager.instance.Notify ("There was an error establishing connection to the server.");
			Debug.LogWarning (www.error);

		} else {
			S_GameHandler.instance.SetUpPlayer (www.text);
		}
	}

	/// <summary>
	/// Also saves the name into the player's data before the coroutine sends it.
	/// </summary>
	public void SendComment (int field, string user, string text)
	{
		currentField = field;
		this.user = user;
		this.text = text;
		DataManager.player.User = this.user;
		DataManager.Save ();
		StartCoroutine ("SendCommentIE");
	}

	IEnumerator SendCommentIE ()
	{
		JSONNode username = user;
		JSONClass root = new JSONClass ();
		root.Add ("username", username);

		JSONNode _field = currentField.ToString ();
		root.Add ("field", _field);

		JSONNode _text = text;
		root.Add ("text", _text);

		// "cool" is "1" when the road texture marks the field safe and "0" otherwise; every value
		// is sent as a string.
		JSONNode _cool = (S_GameHandler.instance.IsFieldIndexSafe (currentField) ? 1 : 0).ToString ();
		root.Add ("cool", _cool);

		Dictionary<string, string> postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Content-Type", "application/json");

		// A non-null body makes this a POST of the UTF-8 JSON text.
		WWW www = new WWW (url + "/_design/mp/_update/update-comment/", Encoding.UTF8.GetBytes (root.ToString ()), postHeader);
		yield return www;

		S_GUIManager.instance.HideLoading ();

		if (www.error != null) {
			S_GUIManager.instance.Notify ("There was an error establishing connection to the server.");
		} else {
			
			// The message depends on Alive; TotalComments counts only successful posts, and from
			// the tenth on each success reports the achievement again.
			if (DataManager.player.Alive) {
				S_GUIManager.instance.SuccessPostComment ("Whisper posted successfully.");
			} else {
				S_GUIManager.instance.SuccessPostComment ("Post mortem posted successfully.");
			}
			DataManager.player.TotalComments++;
			DataManager.Save ();
			if (DataManager.player.TotalComments >= 10) {
				Social.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER_COMMENTS", 100.0f, null);
			}
		}
	}

	public void GetFieldComments(int field)
	{
		currentField = field;
		StartCoroutine ("GetFieldCommentsIE");
	}

	IEnumerator GetFieldCommentsIE ()
	{
		JSONArray startKey = new JSONArray ();
		startKey.Add ("0", currentField.ToString());

		JSONArray endKey = new JSONArray ();
		endKey.Add ("0", currentField.ToString());
		endKey.Add ("1", "{}");

		JSONClass root = new JSONClass ();
		root.Add ("startkey", startKey);
		root.Add ("endkey", endKey);

		Dictionary<string, string> postHeader = new Dictionary<string, string> ();
		postHeader.Add ("Content-Type", "application/json");

		// With descending=true the start key is the upper bound (the field paired with "{}") and
		// the end key the bare field, so at most 100 rows for this field come back in reverse key
		// order.
		string surl = url + "/_design/mp/_view/comments-of-field?startkey=[\"" + currentField.ToString () + "\",\"{}\"]&endkey=[\"" + currentField.ToString () + "\"]&limit=100&descending=true";
		surl.Trim ();

		WWW www = new WWW (surl, null, postHeader);
		yield return www;

		S_GUIManager.instance.HideLoading ();

		if (www.error != null) {
			S_GUIManager.instance.Notify ("There was an error contacting the server. Check your internet connection and try again.");
			Debug.LogWarning (www.error);
		} else {
			// Keeps the last successful reply; S_GameHandler shows it in its post-mortem panels.
			responseText = www.text;
			if (GetFieldCommentsResponse != null)
				GetFieldCommentsResponse (www.text);
		}
	}

	public Action<string> GetFieldCommentsResponse { get; set;}

	public string ResponseText {
		get {
			return responseText;
		}
		set {
			responseText = value;
		}
	}
}
