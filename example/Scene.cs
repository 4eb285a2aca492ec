// The host's part: builds the scene that the scripts read, starts it and plays typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

/// <summary>
/// Program calls Build and Play once, then Command for each typed line; Command, Click and Find
/// reach the built objects only through their names and component types, so renaming an object in
/// Build changes which command text finds it.
/// </summary>
public static class Scene {
	/// <summary>
	/// Holds the top-level panels in creation order, plus the Fields panel. Print walks only this
	/// list, so a panel missing from it is never printed.
	/// </summary>
	static List<GameObject> panels = new List<GameObject> ();

	/// <summary>
	/// Build can run again: the panels list is cleared here, next to the engine reset, so Print
	/// does not walk panels from an earlier build.
	/// </summary>
	public static void Build (string server, string dataPath, string roadMapFile) {
		Engine.Reset ();
		panels.Clear ();
		// CreateDirectory makes the whole path and does nothing if it already exists, so the save
		// folder exists before persistentDataPath points at it.
		Directory.CreateDirectory (dataPath);
		Application.persistentDataPath = dataPath;

		// With the default server, the promotions address ends in /cps/cpscontroller.php and the
		// network address ends in /main. These match the route prefixes GameServer serves on its
		// default port 5984.
		Make ("DataManager", null, typeof(DataManager)).GetComponent<DataManager> ().promotionsUrl = server + "/cps/cpscontroller.php";
		Make ("Timekeeper", null, typeof(S_Timekeeper));
		Make ("NetworkManager", null, typeof(S_NetworkManager)).GetComponent<S_NetworkManager> ().url = server + "/main";

		var prefabs = Make ("PrefabManager", null, typeof(S_PrefabManager)).GetComponent<S_PrefabManager> ();
		// Player () builds a new hierarchy on each call, so the prefab registered here and the
		// player handed to the handler below are two separate objects.
		prefabs.player = Prefab (Player ());
		GameObject explosion = Make ("Explosion", null, typeof(TrailRenderer), typeof(S_FadeOutTrail));
		explosion.tag = "SFX";
		// The particle child is attached before the explosion goes to Prefab, so it is already
		// under the explosion when the explosion is registered.
		Make ("Particles", explosion.transform, typeof(ParticleSystem), typeof(Renderer), typeof(ParticleRenderOrder)).GetComponent<ParticleRenderOrder> ().renderOrder = 5;
		prefabs.explosionEffect = Prefab (explosion);
		prefabs.deathEffect = Prefab (Make ("DeathEffect", null, typeof(ParticleSystem)));
		prefabs.segment = Prefab (Make ("Segment", null));
		prefabs.coin = Prefab (Make ("Coin", null, typeof(Collider2D), typeof(S_Point)));
		prefabs.ark = Prefab (Make ("Ark", null));
		prefabs.burningBush = Prefab (Make ("BurningBush", null));
		// Prefabs numbers its names from 0, so this registers Tree0, Tree1 and Tree2.
		prefabs.trees = Prefabs ("Tree", 3);
		prefabs.rocks = Prefabs ("Rock", 3);
		prefabs.riverParts = Prefabs ("River", 5);

		var handler = Make ("GameHandler", null, typeof(S_GameHandler)).GetComponent<S_GameHandler> ();
		handler.player = Player ().GetComponent<S_Player> ();
		handler.roadMap = new Texture2D (1024, 1024);
		// The file's bytes are loaded only when --road-map was given; otherwise the road map stays
		// as created, and the river map is never loaded.
		if (roadMapFile != null)
			handler.roadMap.LoadImage (File.ReadAllBytes (roadMapFile));
		handler.riverMap = new Texture2D (1024, 1024);
		handler.terrainSeed = 42;

		var tornado = Make ("TornadoController", null, typeof(S_TornadoController)).GetComponent<S_TornadoController> ();
		// The tornado is a child of its controller; S_TornadoController.Activate later moves it to
		// the player and activates it.
		tornado.tornado = Make ("Tornado", tornado.transform, typeof(S_FixedRotation));

		GameObject camera = Make ("MainCamera", null, typeof(Camera), typeof(S_CameraController));
		camera.tag = "MainCamera";
		// The camera follows the handler's player, which is the second one built, not the prefab.
		camera.GetComponent<S_CameraController> ().target = handler.player.transform;
		camera.GetComponent<S_CameraController> ().offset = new Vector3 (0, 10, -7);

		var gui = Make ("GUIManager", null, typeof(S_GUIManager)).GetComponent<S_GUIManager> ();
		gui.screenShotCamera = Make ("ScreenShotCamera", null, typeof(Camera)).GetComponent<Camera> ();
		gui.screenShotDistance = Label ("ScreenShotDistance", null);
		// Print reads the Music and Sfx values from this mixer.
		gui.mixer = new AudioMixer ();

		// Each Panel call returns an inactive object with a CanvasGroup and an S_GUIFadeInOut. A
		// panel with no parent also joins the panels list. Nested ones, such as RightSteer below,
		// appear in Print only through their parent, and only once something activates them.
		gui.mainMenuCanvas = Panel ("MainMenu");
		Button ("StartGame", gui.mainMenuCanvas, gui.StartGame);
		Button ("OpenShop", gui.mainMenuCanvas, gui.OpenShop);
		Button ("DisplaySettings", gui.mainMenuCanvas, gui.DisplaySettings);

		gui.ingameCanvas = Panel ("Ingame");
		Panel ("RightSteer", gui.ingameCanvas);
		Text fps = Label ("FpsCounter", gui.ingameCanvas);
		fps.gameObject.AddComponent<S_FPS> ().text = fps;
		handler.scoreText = Label ("Score", gui.ingameCanvas);
		handler.goldText = Label ("Fields", gui.ingameCanvas);
		// Whisper is a plain UI object, not a panel, so it starts active and is printed whenever
		// Ingame is.
		GameObject whisper = Ui ("Whisper", gui.ingameCanvas.transform);
		Label ("WhisperTitle", whisper, "Leave a whisper");
		Label ("WhisperHint", whisper, "Text and name");
		Input ("WhisperText", whisper);
		Input ("WhisperName", whisper);
		Button ("PostComment", whisper, gui.PostComment);
		Button ("ShowPost", gui.ingameCanvas, gui.ShowPost);
		Button ("ReadCommentsAtYourField", gui.ingameCanvas, gui.ReadCommentsAtYourField);
		Button ("ShowSettingsCanvas", gui.ingameCanvas, gui.ShowSettingsCanvas);
		Button ("PauseGame", gui.ingameCanvas, handler.PauseGame);
		Button ("ShareOnSocials", gui.ingameCanvas, gui.ShareOnSocials);
		Button ("EndGameWithoutRestart", gui.ingameCanvas, handler.EndGameWithoutRestart);

		gui.fadeCanvas = Panel ("Fade");

		gui.endScreenCanvas = Panel ("EndScreen");
		Label ("EndTitle", gui.endScreenCanvas);
		Label ("EndScore", gui.endScreenCanvas);
		Panel ("EndButtons", gui.endScreenCanvas);
		Panel ("EndShare", gui.endScreenCanvas);

		gui.settingsCanvas = Panel ("Settings");
		GameObject settings = Ui ("SettingsBox", gui.settingsCanvas.transform);
		Label ("SettingsTitle", settings, "Settings");
		Button ("HideSettingsCanvas", settings, gui.HideSettingsCanvas);
		Button ("DeleteSavedGames", settings, gui.DeleteSavedGames);
		// The label sits inside the button, so PrintTexts prints the button's name and then, one
		// level deeper, the label's text.
		Label ("SoundText", Button ("ToggleSound", settings, gui.ToggleSound));
		Label ("MusicText", Button ("ToggleMusic", settings, gui.ToggleMusic));
		Button ("ShowLeaderboards", settings, gui.ShowLeaderboards);
		Button ("ShowAchievements", settings, gui.ShowAchievements);
		Button ("ShowRateUs", settings, gui.ShowRateUs);

		gui.pauseCanvas = Panel ("Pause");
		Label ("PauseText", gui.pauseCanvas, "Paused");
		Button ("ResumeGame", gui.pauseCanvas, handler.PauseGame);

		gui.welcomeCanvas = Panel ("Welcome");
		Label ("WelcomeTitle", gui.welcomeCanvas, "Welcome");
		Label ("WelcomeText", Panel ("WelcomeTextPanel", gui.welcomeCanvas), "Whispers of the fallen guide you across the desert.");

		gui.crossPromoCanvas = Panel ("CrossPromo");
		Ui ("PromoImage", Panel ("Promo", gui.crossPromoCanvas).transform, typeof(Image));
		Button ("GoToCPS", gui.crossPromoCanvas, gui.GoToCPS);
		Button ("CloseCPS", gui.crossPromoCanvas, gui.CloseCPS);

		gui.rateCanvas = Panel ("Rate");
		Label ("RateText", gui.rateCanvas, "Enjoying the game? Rate it!");
		Button ("RateGame", gui.rateCanvas, gui.RateGame);
		Button ("RateLater", gui.rateCanvas, gui.RateLater);
		Button ("RateNever", gui.rateCanvas, gui.RateNever);

		gui.silentStartCanvas = Panel ("SilentStart");
		Label ("SilentStartText", gui.silentStartCanvas, "Play with sound?");
		Button ("StartMuted", gui.silentStartCanvas, gui.StartMuted);
		Button ("StartWithSound", gui.silentStartCanvas, gui.StartWithSound);

		gui.gpgPromptCanvas = Panel ("GpgPrompt");
		Label ("GpgPromptText", gui.gpgPromptCanvas, "Sign in to keep your scores and achievements?");
		Button ("StartWithGPG", gui.gpgPromptCanvas, gui.StartWithGPG);
		Button ("SkipGPG", gui.gpgPromptCanvas, gui.SkipGPG);

		gui.gpgAlertCanvas = Panel ("GpgAlert");
		GameObject alert = Ui ("GpgAlertBox", gui.gpgAlertCanvas.transform);
		Button ("GPGAlertOk", alert, gui.GPGAlertOk);
		Label ("GpgAlertText", alert, "You can sign in later from Achievements or Leaderboards.");

		gui.shopCanvas = Panel ("Shop");
		Button ("ReturnFromShopToMenu", gui.shopCanvas, gui.ReturnFromShopToMenu);
		gui.shopBg = Panel ("ShopBackground");

		gui.notificationCanvas = Panel ("Notification");
		// At alpha 0, S_GUIFadeInOut.Awake does not count this panel as shown when it is first
		// activated, and Print skips it until its alpha rises. The other panels keep the
		// CanvasGroup default of 1 until FadeIn zeroes it.
		gui.notificationCanvas.GetComponent<CanvasGroup> ().alpha = 0;
		GameObject notice = Ui ("NotificationBox", gui.notificationCanvas.transform);
		Button ("HideNotificationCanvas", notice, gui.HideNotificationCanvas);
		Label ("NotificationText", notice);

		gui.previousCommentsCanvas = Panel ("PreviousComments");
		GameObject previous = Ui ("PreviousBox", gui.previousCommentsCanvas.transform);
		Label ("PreviousTitle", previous, "Whispers from the next field");
		Button ("MoveToField", previous, gui.MoveToField);
		ScrollView ("PreviousScroll", previous);
		Button ("HidePrevious", previous, gui.HidePrevious);

		gui.postMortemCanvas = Panel ("PostMortem");
		GameObject postMortem = Ui ("PostMortemBox", gui.postMortemCanvas.transform);
		Ui ("PostMortemBackground", postMortem.transform, typeof(Image));
		Label ("PostMortemTitle", postMortem);
		ScrollView ("PostMortemScroll", postMortem);
		Input ("PostMortemText", postMortem);
		Input ("PostMortemName", postMortem);
		Button ("PostComment2", postMortem, gui.PostComment2);
		Label ("PostMortemCloseText", Button ("HidePost", postMortem, gui.HidePost));

		GameObject fieldsAnchor = Make ("FieldsAnchor", null);
		gui.fields = Panel ("Fields", fieldsAnchor);
		// Fields has a parent, so Panel does not list it; it is added here by hand so that Print
		// still shows it.
		panels.Add (gui.fields);
		Ui ("FieldsCenter", gui.fields.transform);
		for (int i = 0; i < 9; i++) {
			// Each lambda captures its own copy. Capturing i instead would give every tile the
			// loop's final value, 9; with the copy, Tile4 calls ReadCommentsRelative (4).
			int offset = i;
			// The Image makes PrintTexts show each tile's colour after its button name.
			Button ("Tile" + i, gui.fields, () => gui.ReadCommentsRelative (offset)).AddComponent<Image> ();
		}

		// Panel always adds an S_GUIFadeInOut, so this GetComponent, and the ones below, find one.
		gui.tapText = Panel ("TapText").GetComponent<S_GUIFadeInOut> ();
		gui.tapText.gameObject.AddComponent<S_SetActive> ();
		Label ("TapTextLabel", gui.tapText.gameObject, "Tap a field to hear its whispers");

		gui.secretDescription = Panel ("SecretDescription").GetComponent<S_GUIFadeInOut> ();
		GameObject secret = Ui ("SecretBox", gui.secretDescription.transform);
		Button ("HideSecretDescription", secret, gui.HideSecretDescription);
		Label ("SecretName", secret);
		Label ("SecretText", ScrollView ("SecretScroll", secret).gameObject);

		gui.retry = Panel ("Retry").GetComponent<S_GUIFadeInOut> ();
		Label ("RetryText", gui.retry.gameObject);
		Button ("ReTry", gui.retry.gameObject, gui.ReTry);

		gui.loadingAnim = Panel ("Loading").GetComponent<S_GUIFadeInOut> ();
		gui.loadingAnim.gameObject.AddComponent<S_ConstantRotate> ();
		Label ("LoadingText", gui.loadingAnim.gameObject, "Loading...");

		string[] tutorial = {
			"Each field of the desert either holds you or consumes you.",
			"Tap a field next to you to hear the whispers others left there.",
			"Move on when you trust them, and leave whispers of your own.",
			"If the Dust God takes you, leave a post mortem for those who follow."
		};
		// The array size, the loop bound and the number of tutorial texts are all four; the names
		// run from Tutorial1 to Tutorial4 because of the i + 1.
		gui.tutorials = new S_GUIFadeInOut[4];
		for (int i = 0; i < 4; i++) {
			gui.tutorials [i] = Panel ("Tutorial" + (i + 1)).GetComponent<S_GUIFadeInOut> ();
			Label ("TutorialText" + (i + 1), gui.tutorials [i].gameObject, tutorial [i]);
			Button ("NextTutorial" + (i + 1), gui.tutorials [i].gameObject, gui.NextTutorial);
		}

		// The vignette, the sounds and the comment template are built with Ui or Make, not Panel,
		// so they never enter the panels list or Print.
		gui.vigneteImage = Ui ("Vignete", null, typeof(Image)).GetComponent<Image> ();
		gui.audioEffects = Make ("AudioEffects", null);
		foreach (string sound in new[] { "ClickSound", "DeathSound", "WalkSound", "BonusSound", "SurvivedSound", "CoinSound", "TornadoSound" })
			Make (sound, gui.audioEffects.transform, typeof(AudioSource));

		// Builds a Text with an Author label child and registers it as the comment template.
		GameObject comment = Ui ("Comment", null, typeof(Text));
		Label ("Author", comment);
		gui.commentPrefab = Prefab (comment);
	}

	/// <summary>
	/// The player's parts are children of one root; only the Eyes particle system is wired in here,
	/// as the single entry of eyesEmitters.
	/// </summary>
	static GameObject Player () {
		GameObject player = Make ("Player", null, typeof(S_Player));
		GameObject model = Make ("Model", player.transform, typeof(Animator));
		Make ("Body", model.transform, typeof(SkinnedMeshRenderer)).GetComponent<SkinnedMeshRenderer> ().sharedMaterials = new[] { new Material () };
		GameObject eyes = Make ("Eyes", player.transform, typeof(ParticleSystem), typeof(S_FixRotation));
		Make ("SurvivedEffect", player.transform, typeof(ParticleSystem));
		Make ("DeathEffect", player.transform, typeof(ParticleSystem));
		player.GetComponent<S_Player> ().eyesEmitters = new[] { eyes.GetComponent<ParticleSystem> () };
		return player;
	}

	/// <summary>
	/// Creates the object with the listed components and attaches it under parent; every builder
	/// below ends up here.
	/// </summary>
	static GameObject Make (string name, Transform parent, params Type[] types) {
		var go = new GameObject (name, types);
		go.transform.SetParent (parent, false);
		return go;
	}

	/// <summary>
	/// A RectTransform is always created first, and the other components are then added one by one,
	/// in the order given.
	/// </summary>
	static GameObject Ui (string name, Transform parent, params Type[] types) {
		GameObject go = Make (name, parent, typeof(RectTransform));
		foreach (Type type in types)
			go.AddComponent (type);
		return go;
	}

	static GameObject Prefab (GameObject go) {
		Engine.Prefab (go);
		return go;
	}

	static GameObject[] Prefabs (string name, int count) {
		var list = new GameObject[count];
		for (int i = 0; i < count; i++)
			list [i] = Prefab (Make (name + i, null));
		return list;
	}

	static GameObject Panel (string name, GameObject parent = null) {
		GameObject go = Ui (name, parent?.transform, typeof(CanvasGroup), typeof(S_GUIFadeInOut));
		// Panels start hidden. S_GUIFadeInOut.FadeIn activates one at alpha 0 and its Update
		// raises the alpha, so Print shows a panel only after that first fade step.
		go.SetActive (false);
		if (parent == null)
			panels.Add (go);
		return go;
	}

	/// <summary>
	/// The parent may be null here, as for the root label ScreenShotDistance. Input and Button read
	/// parent.transform directly, so they need a parent.
	/// </summary>
	static Text Label (string name, GameObject parent, string text = "") {
		Text label = Ui (name, parent?.transform, typeof(Text)).GetComponent<Text> ();
		label.text = text;
		return label;
	}

	static void Input (string name, GameObject parent) {
		Ui (name, parent.transform, typeof(InputField));
	}

	static GameObject Button (string name, GameObject parent, Action click) {
		GameObject go = Ui (name, parent.transform, typeof(Button));
		go.GetComponent<Button> ().onClick.AddListener (click);
		return go;
	}

	// A scroll view, its viewport and the content that the comments go into.
	static Transform ScrollView (string name, GameObject parent) {
		// For PreviousScroll this makes PreviousScroll, then PreviousScrollView under it, then
		// PreviousScrollContent under that, and returns the content.
		Transform view = Ui (name + "View", Ui (name, parent.transform).transform).transform;
		return Ui (name + "Content", view).transform;
	}

	public static void Play () {
		Engine.Play ();
	}

	public static void Command (string line) {
		// A count of 3 keeps the rest of the line whole, so "type WhisperText hello there" sets
		// the text to "hello there". An empty line gives one empty word, which the empty case
		// takes. Two spaces in a row give an empty argument.
		string[] words = line.Trim ().Split (' ', 3);
		string argument = words.Length > 1 ? words [1] : "";
		switch (words [0]) {
		case "click":
			Click (argument);
			break;
		case "type":
			// Find matches only active input fields, so a field on a hidden panel is reported as
			// missing.
			InputField input = Find<InputField> (argument);
			if (input)
				input.text = words.Length > 2 ? words [2] : "";
			else
				Console.WriteLine ("No input field " + argument);
			break;
		case "wait":
			// The invariant culture makes "0.5" parse the same on every machine. A missing or
			// non-numeric argument throws from float.Parse, and Command does not catch it.
			Wait (float.Parse (argument, CultureInfo.InvariantCulture));
			break;
		case "focus":
			// Any argument other than "on" sends false.
			Engine.Send ("OnApplicationFocus", argument == "on");
			break;
		case "screen":
			Print ();
			break;
		case "":
			break;
		default:
			Console.WriteLine ("Unknown command: " + line);
			break;
		}
	}

	public static void Wait (float seconds) {
		// Rounds to the nearest whole frame of 1/60 second. For example, 0.5 gives 30 frames, 0.01
		// gives 1, 0.005 gives 0, and a negative time runs none.
		for (int i = 0; i < Mathf.FloorToInt (seconds * 60 + 0.5f); i++)
			Engine.Frame (1 / 60f);
	}

	public static void Click (string name) {
		Button button = Find<Button> (name);
		if (!button) {
			Console.WriteLine ("No active button " + name);
			return;
		}
		// A listener that throws is logged, and the command loop carries on.
		try {
			button.onClick.Invoke ();
		} catch (Exception e) {
			Debug.LogException (e);
		}
	}

	static T Find<T> (string name) where T : Component {
		// FindObjectsOfTypeAll also returns inactive objects, so the activeInHierarchy test is
		// what limits matches to what is showing. Among active objects with the same name, the
		// first one returned wins. Only components of type T are searched, so a panel or label
		// that shares a button's name is never clicked.
		foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll (typeof(T))) {
			var c = (T)o;
			if (c.name == name && c.gameObject.activeInHierarchy)
				return c;
		}
		return null;
	}

	// Prints what a player sees.
	public static void Print () {
		Console.WriteLine ("--- screen ---");
		foreach (GameObject panel in panels) {
			// A panel must be active and have some alpha; a panel that is fading out is still
			// printed until its alpha reaches 0.
			if (panel.activeInHierarchy && panel.GetComponent<CanvasGroup> ().alpha > 0) {
				Console.WriteLine ("[" + panel.name + "]");
				PrintTexts (panel.transform);
			}
		}
		S_GUIManager.instance.mixer.GetFloat ("Music", out float music);
		S_GUIManager.instance.mixer.GetFloat ("Sfx", out float sfx);
		Console.WriteLine ("Music " + music + " dB, Sfx " + sfx + " dB, time scale " + Time.timeScale);
		Console.WriteLine ("Player at field (" + DataManager.player.X + ", " + DataManager.player.Y + ")");
	}

	/// <summary>
	/// Walks the children depth first, in child order. An inactive child is skipped along with its
	/// whole subtree, because the recursion comes after the continue.
	/// </summary>
	static void PrintTexts (Transform parent) {
		for (int i = 0; i < parent.childCount; i++) {
			Transform child = parent.GetChild (i);
			if (!child.gameObject.activeSelf)
				continue;
			// Empty texts are left out, but an input field is printed even when empty, as [].
			if (child.GetComponent<Text> () && child.GetComponent<Text> ().text != "")
				Console.WriteLine ("  " + child.name + ": " + child.GetComponent<Text> ().text);
			Image image = child.GetComponent<Image> ();
			// A button prints as <name>, with its Image colour when it has one. Only an Image that
			// is not a button and has a sprite prints the sprite's pixel size.
			if (child.GetComponent<Button> ())
				Console.WriteLine ("  <" + child.name + ">" + (image ? " " + image.color : ""));
			else if (image?.sprite)
				Console.WriteLine ("  " + child.name + ": " + image.sprite.texture.width + "x" + image.sprite.texture.height);
			if (child.GetComponent<InputField> ())
				Console.WriteLine ("  " + child.name + ": [" + child.GetComponent<InputField> ().text + "]");
			PrintTexts (child);
		}
	}
}
