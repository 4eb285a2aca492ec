/*
 * Keeps one persistent DataManager that loads the player's progress from a binary save file at
 * startup. Its static Save, Load and DeleteSavedGame all work on the shared static player. It also
 * signs in to Google Play Games, shows and re-requests interstitial ads, fetches a cross-promotion
 * image, and holds a player cost table. SaveGameBinder limits what the save may deserialize into
 * PlayerData.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;

public class DataManager : MonoBehaviour {

	public static DataManager instance;
	public static PlayerData player;
	/// <summary>
	/// Save path relative to Application.persistentDataPath; Save, Load and DeleteSavedGame all
	/// build the full path from it.
	/// </summary>
	private static string sgLoc = "/tiles.gd";
	private InterstitialAd interstitial;
	private string appVersion;
	private Action cpsLoaded;
	public string promotionsUrl = "http://promotions.example/cps/cpscontroller.php";
	private string cpsLink;
	private string cpsImageUrl;
	private Texture2D cpsImage;
	private int gameCpsId = 4;
	private int[] playerCosts;

	void Awake () {

		// The first instance becomes the singleton and loads data; any later copy saves the
		// current player and destroys its own object.
		if (instance == null) {
			appVersion = Application.version;
			instance = this;
			Application.targetFrameRate = 60;
			player = new PlayerData ();
			Load ();

		} else {
			Save ();
			Destroy (this.gameObject);
		}

	}

	/// <summary>
	/// Picks a fullscreen height of 1080, 720 or 480 from the screen size and scales the width by
	/// the aspect ratio; for example a 1440x2560 portrait screen gives ratio 0.5625 and sets
	/// 607x1080.
	/// </summary>
	public void ResolutionFix () {
	
		float ratio = (float)Screen.width / (float)Screen.height;

		if (ratio < 1) {
			if (Screen.height > 1920 || Screen.width > 1080) {
				Screen.SetResolution ((int)(1080 * ratio), 1080, true);
			} else if (Screen.height > 1080 && Screen.width > 1920) {
				Screen.SetResolution ((int)(480 * ratio), 480, true);
			} else if (Screen.height > 720 || Screen.width > 1280) {
				Screen.SetResolution ((int)(720 * ratio), 720, true);
			} else {
				Screen.SetResolution ((int)(480 * ratio), 480, true);
			}
		} else {
			if (Screen.width > 1920 || Screen.height > 1080) {
				Screen.SetResolution ((int)(1080 * ratio), 1080, true);
			} else if (Screen.width > 1080 && Screen.height > 1920) {
				Screen.SetResolution ((int)(480 * ratio), 480, true);
			} else if (Screen.width > 1280 || Screen.height > 720) {
				Screen.SetResolution ((int)(720 * ratio), 720, true);
			} else {
				Screen.SetResolution ((int)(480 * ratio), 480, true);
			}
		}
	}

	void Start () {
		StartCoroutine ("StartIE");
		// PlayerCosts stays null until this table is filled here.
		playerCosts = new int[9];
		playerCosts [0] = 0;
		playerCosts [1] = 100;
		playerCosts [2] = 120;
		playerCosts [3] = 140;
		playerCosts [4] = 160;
		playerCosts [5] = 180;
		playerCosts [6] = 200;
		playerCosts [7] = 250;
		playerCosts [8] = 300;
	}

	/// <summary>
	/// Waits two seconds, activates Play Games, and signs in only when the player has opted in; a
	/// failed sign-in shows an alert through S_GUIManager.
	/// </summary>
	IEnumerator StartIE (){
		yield return new WaitForSeconds (2f);
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate ();

		if (player.UseGpg == true) {

			Social.localUser.Authenticate ((bool success) => {
				if (success != true) {
					S_GUIManager.instance.ShowGPGAlert();
				}
			});
	
		}

	}

	/// <summary>
	/// Each call overwrites the whole save file with the current static player, because File.Create
	/// truncates earlier contents.
	/// </summary>
	public static void Save (){
		
		BinaryFormatter bf = new BinaryFormatter ();
		FileStream saveGame = File.Create (Application.persistentDataPath + sgLoc);
		bf.Serialize (saveGame, player);
		saveGame.Close ();

	}

	/// <summary>
	/// A missing file is created from the current player; a file that fails to deserialize,
	/// including one with types the binder rejects, is deleted and replaced with defaults.
	/// </summary>
	public static void Load () {

		if (File.Exists (Application.persistentDataPath + sgLoc)) {
			BinaryFormatter bf = new BinaryFormatter ();
			bf.Binder = new SaveGameBinder ();
			FileStream saveGame = File.Open (Application.persistentDataPath + sgLoc, FileMode.Open); 
		
			try {
				player = (PlayerData)bf.Deserialize (saveGame);
				saveGame.Close ();
			} catch {
				saveGame.Close ();
				DeleteSavedGame ();
			}
		} else {
			Save ();
		}


	}

	/// <summary>
	/// Acts only when the file exists: it deletes it and resets player, and the following Load
	/// finds no file and saves those defaults.
	/// </summary>
	public static void DeleteSavedGame () {

		if (File.Exists (Application.persistentDataPath + sgLoc)) {
			File.Delete (Application.persistentDataPath + sgLoc);
			player = new PlayerData ();
			Load ();
		}

	}

	/// <summary>
	/// Freezes game time while the app is unfocused and restores normal speed when focus returns.
	/// </summary>
	void OnApplicationFocus (bool focus) {
		if (focus == false) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}

	public string AppVersion {
		get { return appVersion; }
		set { appVersion = value; }
	}

	public void RequestInterstitial () {

		string adUnitId = "ca-app-pub-XXXXXXXXXXXXXXXX/NNNNNNNNNN";
		interstitial = new InterstitialAd(adUnitId);

		AdRequest request = new AdRequest.Builder().Build(); 
		interstitial.LoadAd(request);

	}

	/// <summary>
	/// RequestInterstitial must have run first so interstitial is set; the next ad is requested two
	/// seconds after showing.
	/// </summary>
	public void ShowInterstitial () {
		interstitial.Show ();
		StartCoroutine (RequestNewInterstitialIE ());
	}

	IEnumerator RequestNewInterstitialIE () {
		yield return new WaitForSeconds (2f);
		instance.RequestInterstitial ();
	}

	public Action CpsLoaded {
		get {
			return cpsLoaded;
		}
		set {
			cpsLoaded = value;
		}
	}

	public void GetAppCps () {
		StartCoroutine ("GetAllCpsIE");
	}

	/// <summary>
	/// Asks for this game's promotion, e.g. ?p=4; a reply lacking image_url or link_url throws
	/// KeyNotFoundException, which is logged, and no image download starts.
	/// </summary>
	IEnumerator GetAllCpsIE () {
		string url = promotionsUrl;
		WWW www = new WWW(url + "?p="+gameCpsId);
		yield return www;
		JsonData jsonCps = JsonMapper.ToObject (www.text);
		try {
			cpsImageUrl = jsonCps ["image_url"].ToString ();
			cpsLink = jsonCps ["link_url"].ToString ();

			StartCoroutine ("GetCPSImage");
		} catch ( KeyNotFoundException e) {
			print ("no cross promotions to show yet");
			print (e.Data);
		}

	}

	IEnumerator GetCPSImage () {
		WWW www1 = new WWW(cpsImageUrl);
		yield return www1;
		cpsImage = www1.texture;
		// The callback is invoked directly, so CpsLoaded must be assigned before GetAppCps.
		cpsLoaded ();
	}

	public string CpsLink {
		get {
			return cpsLink;
		}
	}

	public string CpsImageUrl {
		get {
			return cpsImageUrl;
		}
	}

	public Texture2D CpsImage {
		get {
			return cpsImage;
		}
	}

	public int[] PlayerCosts {
		get {
			return playerCosts;
		}
	}
}

/// <summary>
/// Binds only PlayerData and List&lt;int&gt; by full type name; any other type throws
/// SerializationException, which Load catches.
/// </summary>
sealed class SaveGameBinder : SerializationBinder {

	public override Type BindToType (string assemblyName, string typeName) {
		if (typeName == typeof(PlayerData).FullName) {
			return typeof(PlayerData);
		}
		// Matched by prefix because the rest of the generic name carries assembly details.
		if (typeName != null && typeName.StartsWith ("System.Collections.Generic.List`1[[System.Int32,")) {
			return typeof(List<int>);
		}
		throw new SerializationException ("Unexpected type in saved game: " + typeName);
	}
}

[System.Serializable]
public class PlayerData	{

	private bool music = true;
	private bool sound = true;
	private bool crashedForFirstTime;
	private float highScore;
	private int numberOfDeaths;
	private bool showCps;
	private bool rated;
	private int enemiesCrashed;
	private bool firstLogIn;
	private bool useGpg;
	private string user = string.Empty;
	private List<int> previousFields;
	private int x, y;
	private int showRateTries = 10;
	private bool alive;
	private int totalComments;
	private bool effects = true;

	/// <summary>
	/// Constructor values override the field initializers, so a new player starts with effects off.
	/// </summary>
	public PlayerData	() {
		highScore = 0;
		numberOfDeaths = 0;
		music = true;
		sound = true;
		effects = false;
		showCps = false;
		showRateTries = 10;
		rated = false;
		enemiesCrashed = 0;
		firstLogIn = false;
		useGpg = false;
		crashedForFirstTime = false;
		x = 0;
		y = 0;
		user = string.Empty;
		alive = false;
		previousFields = new List<int>();
		totalComments = 0;
	}

	public bool Music { 
		get { return music; } 
		set { music = value; }
	}

	public bool Sound { 
		get { return sound; } 
		set { sound = value; }
	}

	public bool CrashedForFirstTime { 
		get { return crashedForFirstTime; } 
		set { crashedForFirstTime = value; }
	}

	public float HighScore { 
		get { return highScore; } 
		set { highScore = value; }
	}

	public int NumberOfDeaths { 
		get { return numberOfDeaths; } 
		set { numberOfDeaths = value; }
	}

	public bool ShowCps { 
		get { return showCps; } 
		set { showCps = value; }
	}

	public int ShowRateTries { 
		get { return showRateTries; } 
		set { showRateTries = value; }
	}

	public bool Rated { 
		get { return rated; } 
		set { rated = value; }
	}

	public int EnemiesCrashed { 
		get { return enemiesCrashed; } 
		set { enemiesCrashed = value; }
	}

	public bool FirstLogIn { 
		get { return firstLogIn; } 
		set { firstLogIn = value; }
	}

	public bool UseGpg { 
		get { return useGpg; } 
		set { useGpg = value; }
	}

	public bool Effects { 
		get { return effects; } 
		set { effects = value; }
	}

	public int X { 
		get { return x; } 
		set { x = value; }
	}

	public int Y { 
		get { return y; } 
		set { y = value; }
	}

	public string User { 
		get { return user; } 
		set { user = value; }
	}

	public bool Alive { 
		get { return alive; } 
		set { alive = value; }
	}

	public void AddField (int field) {

		// Duplicates are ignored, so adding 3, 5 and 3 gives 2. highScore keeps the best count.
		if (!previousFields.Contains (field)) {
			previousFields.Add (field);
		}

		if (previousFields.Count > highScore) {
			highScore = previousFields.Count;
		}

	}

	public bool VisitedField (int field) {
		return previousFields.Contains (field);
	}

	public int Score () {
		return previousFields.Count;
	}

	/// <summary>
	/// Starts a run at 0,0 marked alive with no visited fields, so Score returns 0 while highScore
	/// keeps its best.
	/// </summary>
	public void Restart () {
		x = 0;
		y = 0;
		alive = true;
		previousFields.Clear ();
		previousFields = new List<int>();
	}

	public int TotalComments {
		get { return totalComments; }
		set { totalComments = value; }
	}

}
