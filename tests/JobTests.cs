/*
 * Plays the example scene end to end, one test per feature the game offers. Each test builds a
 * Game, either fresh or already placed through Game.Ready, runs scripted steps such as click,
 * type, wait, focus and screen through Play, and checks the text Play returns along with
 * DataManager.player and the scene singletons. Scene objects are reached through their static
 * instance fields. A destroyed Unity object compares false, and several tests use this to prove
 * destruction. Where a test checks persisted settings it calls DataManager.Load first, so the
 * value is read back from the save file rather than memory.
 */
using System.IO;
using GooglePlayGames;
using UnityEngine;
using Xunit;

// One test for each thing the game offers, played through the example's scene.
public class JobTests {
	/// <summary>
	/// Taps Tile1, the field one row up, and moves onto it without whitening its road-map pixel, so
	/// the death tests can count on that move killing the player.
	/// </summary>
	static readonly string[] Die = { "click Tile1", "wait 0.5", "click MoveToField", "wait 4.5" };

	/// <summary>
	/// A fresh start writes the tiles.gd save at once. The welcome text shows after 0.5 s and the
	/// sound choice menu after 2 s in all, because the waits add up across Play calls.
	/// </summary>
	[Fact]
	public void Launch_WritesDefaultsAndShowsSoundMenu () {
		using var game = new Game ().Start ();
		Assert.True (File.Exists (Path.Combine (game.Data, "tiles.gd")));
		Assert.Contains ("WelcomeText", game.Play ("wait 0.5", "screen"));
		Assert.Contains ("[SilentStart]", game.Play ("wait 1.5", "screen"));
	}

	/// <summary>
	/// A muted start drives both mixer groups to -80 dB, and the reload proves that both Sound and
	/// Music reached the save file as false.
	/// </summary>
	[Fact]
	public void ChooseSound_MutedSavesBothOffAndAsksSignIn () {
		using var game = new Game ().Start ();
		string screen = game.Play ("wait 2", "click StartMuted", "wait 1", "screen");
		Assert.Contains ("Music -80 dB, Sfx -80 dB", screen);
		Assert.Contains ("[GpgPrompt]", screen);
		DataManager.Load ();
		Assert.False (DataManager.player.Sound || DataManager.player.Music);
	}

	/// <summary>
	/// Signing in leaves Social.localUser authenticated and UseGpg set. The 4 s wait lets placement
	/// finish, so the player is alive.
	/// </summary>
	[Fact]
	public void SignIn_GoesOnToPlacement () {
		using var game = new Game ().Start ();
		game.Play ("wait 2", "click StartWithSound", "wait 1", "click StartWithGPG", "wait 4");
		Assert.True (Social.localUser.authenticated && DataManager.player.UseGpg && DataManager.player.Alive);
	}

	/// <summary>
	/// Skipping sign-in shows the alert first, and its OK button then continues to placement.
	/// </summary>
	[Fact]
	public void SkipSignIn_AlertOkGoesOnToPlacement () {
		using var game = new Game ().Start ();
		Assert.Contains ("[GpgAlert]", game.Play ("wait 2", "click StartWithSound", "wait 1", "click SkipGPG", "wait 0.5", "screen"));
		game.Play ("click GPGAlertOk", "wait 4");
		Assert.True (DataManager.player.Alive);
	}

	/// <summary>
	/// The Home post is made before Start, so the first run already has a comment on the starting
	/// field. The player lands at (100, 100), and Tile4 gets a different 0.25-alpha tint from
	/// Tile1.
	/// </summary>
	[Fact]
	public void FirstPlacement_PutsPlayerOnValidFieldWithTilesAndTutorial () {
		using var game = new Game ();
		game.Post (Game.Home, "sam", "safe here");
		string screen = game.Start ().Play (Game.FirstRun) + game.Screen ();
		Assert.Equal ((100, 100), (DataManager.player.X, DataManager.player.Y));
		Assert.Contains ("<Tile1> RGBA(0.000, 0.000, 0.000, 0.250)", screen);
		Assert.Contains ("<Tile4> RGBA(0.000, 0.500, 1.000, 0.250)", screen);
		Assert.Contains ("[Tutorial1]", screen);
	}

	/// <summary>
	/// During the first tutorial panel a tap on Tile1 opens nothing. After NextTutorial1 through
	/// NextTutorial4, the same tap shows the neighbour's comments.
	/// </summary>
	[Fact]
	public void Tutorial_FieldTapsReadOnlyAfterFourthPanel () {
		using var game = new Game ();
		game.Post (Game.Home, "sam", "safe here");
		game.Start ().Play (Game.FirstRun);
		Assert.DoesNotContain ("[PreviousComments]", game.Play ("click Tile1", "wait 0.5", "screen"));
		Assert.Contains ("[Tutorial2]", game.Play ("click NextTutorial1", "wait 0.5", "screen"));
		game.Play ("click NextTutorial2", "wait 0.5", "click NextTutorial3", "wait 0.5", "click NextTutorial4", "wait 0.5");
		Assert.Contains ("[PreviousComments]", game.Play ("click Tile1", "wait 0.5", "screen"));
	}

	/// <summary>
	/// The same Game is started twice. The first time an alive returning player sees the fields.
	/// The second time the save holds Alive false and one death, and the retry text reports that
	/// count.
	/// </summary>
	[Fact]
	public void ReturningPlayer_AliveSeesFieldsDeadSeesRetry () {
		using var game = Game.Ready ();
		Assert.Contains ("[Fields]", game.Start ().Play ("wait 3", "screen"));
		DataManager.player.Alive = false;
		DataManager.player.NumberOfDeaths = 1;
		DataManager.Save ();
		Assert.Contains ("RetryText: You've traveled 1 fields", game.Start ().Play ("wait 3", "screen"));
	}

	/// <summary>
	/// Two posts on North are listed oldest first, and the one with an empty username is credited
	/// to Anon.
	/// </summary>
	[Fact]
	public void ReadNeighbour_OldestAtTopWithAuthors () {
		using var game = new Game ();
		game.Post (Game.Home, "sam", "safe here");
		game.Post (Game.North, "ann", "first", "0");
		game.Post (Game.North, "", "second", "0");
		game.Start ().Play (Game.FirstRun);
		game.Play (Game.Tutorial);
		Assert.Matches ("Comment: first\\s+Author: -ann\\s+Comment: second\\s+Author: -Anon", game.Play ("click Tile1", "wait 0.5", "screen"));
	}

	/// <summary>
	/// With the player at (0, 1011), Tile1 points at field 0 + 1012 × 1024 = 1036288, a secret
	/// field, so the secret's name and text replace the whispers. Hiding the description returns to
	/// the field view.
	/// </summary>
	[Fact]
	public void Secret_ShowsNameAndDescriptionInsteadOfWhispers () {
		using var game = Game.Ready ();
		DataManager.player.X = 0;
		DataManager.player.Y = 1011;
		string screen = game.Play ("click Tile1", "wait 0.5", "screen");
		Assert.Contains ("SecretName: Noah's Ark", screen);
		Assert.Contains ("SecretText: Once last beacon of hope", screen);
		Assert.Contains ("[Fields]", game.Play ("click HideSecretDescription", "wait 0.5", "screen"));
	}

	/// <summary>
	/// Whitening pixel (100, 101) makes Tile1's field safe. Score counts distinct visited fields:
	/// the eight added here, the starting field and the field moved onto give 10, and the
	/// leaderboard receives that 10.
	/// </summary>
	[Fact]
	public void Move_OntoSafeFieldScoresAndReports () {
		using var game = Game.Ready ();
		S_GameHandler.instance.roadMap.SetPixel (100, 101, Color.white);
		for (int field = 1; field <= 8; field++)
			DataManager.player.AddField (field);
		string screen = game.Play ("click Tile1", "wait 0.5", "click MoveToField", "wait 2.5", "screen");
		Assert.Equal (10, DataManager.player.Score ());
		Assert.Contains ("PostMortemTitle: You've survived.", screen);
		string boards = game.Play ("click ShowSettingsCanvas", "wait 0.5", "click ShowLeaderboards", "click ShowAchievements");
		Assert.Contains ("[LEADERBOARD_ID_PLACEHOLDER, 10]", boards);
		Assert.Contains ("[ACHIEVEMENT_ID_PLACEHOLDER_FIELDS, 100]", boards);
	}

	/// <summary>
	/// Dying sets Alive false, counts one death and raises the tornado. The post-mortem typed
	/// afterwards is stored against North, the field the player died on, with cool 0.
	/// </summary>
	[Fact]
	public void Move_OntoDeadlyFieldKillsAndTakesPostMortem () {
		using var game = Game.Ready ();
		string screen = game.Play (Die) + game.Screen ();
		Assert.False (DataManager.player.Alive);
		Assert.Equal (1, DataManager.player.NumberOfDeaths);
		Assert.True (S_TornadoController.instance.tornado.activeSelf);
		Assert.Contains ("PostMortemTitle: Your soul has been consumed by the Dust God", screen);
		screen = game.Play ("type PostMortemText it lied", "type PostMortemName bob", "click PostComment2", "wait 0.5", "screen");
		Assert.Contains ("Post mortem posted successfully.", screen);
		Assert.Contains ("\"username\":\"bob\",\"text\":\"it lied\",\"field\":\"" + Game.North + "\",\"cool\":\"0\"", game.Comments (Game.North));
	}

	/// <summary>
	/// Reading the current field shows the whispers. Hiding and reopening the post panel keeps that
	/// title and fills the name box from the player's User.
	/// </summary>
	[Fact]
	public void OwnField_ShowsWhispersAndSavedName () {
		using var game = Game.Ready ();
		DataManager.player.User = "sam";
		Assert.Contains ("PostMortemTitle: You hear voices whispering", game.Play ("click ReadCommentsAtYourField", "wait 0.5", "screen"));
		string screen = game.Play ("click HidePost", "wait 0.5", "click ShowPost", "wait 0.5", "screen");
		Assert.Contains ("PostMortemTitle: You hear voices whispering", screen);
		Assert.Contains ("Comment: safe here", screen);
		Assert.Contains ("PostMortemName: [sam]", screen);
	}

	/// <summary>
	/// Whitening pixel (100, 100) makes the starting field safe, so the whisper is stored with cool
	/// 1. The accented text checks that non-ASCII characters survive storage, and the reload shows
	/// the typed name was saved as User.
	/// </summary>
	[Fact]
	public void PostWhisper_StoredWithCoolOnSafeField () {
		using var game = Game.Ready ();
		S_GameHandler.instance.roadMap.SetPixel (100, 100, Color.white);
		string screen = game.Play ("type WhisperText héllo ünïcode", "type WhisperName bob", "click PostComment", "wait 0.5", "screen");
		Assert.Contains ("Whisper posted successfully.", screen);
		Assert.Contains ("\"username\":\"bob\",\"text\":\"héllo ünïcode\",\"field\":\"" + Game.Home + "\",\"cool\":\"1\"", game.Comments (Game.Home));
		DataManager.Load ();
		Assert.Equal ("bob", DataManager.player.User);
	}

	// Also the interstitial ads: a death asks for one, the retry shows it.
	[Fact]
	public void Retry_AfterDeathShowsAdAndPlacesAnew () {
		using var game = Game.Ready ();
		// The two Play outputs are joined, so the ad request may be logged by either the death or
		// closing the post panel. After ReTry the new placement is the only visited field, so
		// Score is 1.
		Assert.Contains ("Interstitial ad requested", game.Play (Die) + game.Play ("click HidePost", "wait 0.5"));
		Assert.Contains ("Interstitial ad shown", game.Play ("click ReTry", "wait 4"));
		Assert.True (DataManager.player.Alive);
		Assert.Equal (1, DataManager.player.Score ());
	}

	/// <summary>
	/// Each toggle writes off to its label, the mixer and the save. Turning music back on restores
	/// 0 dB, and hiding settings removes its panel.
	/// </summary>
	[Fact]
	public void Settings_TogglesFollowMixerAndSave () {
		using var game = Game.Ready ();
		string screen = game.Play ("click ShowSettingsCanvas", "wait 0.5", "click ToggleMusic", "click ToggleSound", "screen");
		Assert.Contains ("MusicText: Music: off", screen);
		Assert.Contains ("SoundText: Sound: off", screen);
		Assert.Contains ("Music -80 dB, Sfx -80 dB", screen);
		DataManager.Load ();
		Assert.False (DataManager.player.Music || DataManager.player.Sound);
		screen = game.Play ("click ToggleMusic", "click HideSettingsCanvas", "wait 0.5", "screen");
		Assert.Contains ("Music 0 dB", screen);
		Assert.DoesNotContain ("[Settings]", screen);
	}

	/// <summary>
	/// Pausing swaps the in-game panel for the pause panel and sets time scale 0. Resuming reverses
	/// both.
	/// </summary>
	[Fact]
	public void Pause_StopsTimeWhilePanelsFade () {
		using var game = Game.Ready ();
		string screen = game.Play ("click PauseGame", "wait 0.5", "screen");
		Assert.Contains ("[Pause]", screen);
		Assert.DoesNotContain ("[Ingame]", screen);
		Assert.Contains ("time scale 0", screen);
		screen = game.Play ("click ResumeGame", "wait 0.5", "screen");
		Assert.DoesNotContain ("[Pause]", screen);
		Assert.Contains ("[Ingame]", screen);
		Assert.Contains ("time scale 1", screen);
	}

	/// <summary>
	/// Losing focus sets time scale 0, and regaining focus sets it back to 1.
	/// </summary>
	[Fact]
	public void FocusLost_StopsTimeUntilBack () {
		using var game = new Game ().Start ();
		Assert.Contains ("time scale 0", game.Play ("focus off", "screen"));
		Assert.Contains ("time scale 1", game.Play ("focus on", "screen"));
	}

	/// <summary>
	/// Deleting saves destroys the old player object and spawns a new one. It then shows the main
	/// menu and leaves a save with FirstLogIn and Alive both false.
	/// </summary>
	[Fact]
	public void DeleteSavedGame_ResetsSaveAndRespawnsPlayer () {
		using var game = Game.Ready ();
		S_Player old = S_Player.instance;
		string screen = game.Play ("click ShowSettingsCanvas", "wait 0.5", "click DeleteSavedGames", "wait 1", "screen");
		Assert.False (old);
		Assert.True (S_Player.instance);
		Assert.Contains ("[MainMenu]", screen);
		DataManager.Load ();
		Assert.False (DataManager.player.FirstLogIn || DataManager.player.Alive);
	}

	/// <summary>
	/// After a death, starting from the main menu brings back the in-game panel. The handler's
	/// float Score is checked within a range around 1 to allow for rounding.
	/// </summary>
	[Fact]
	public void MainMenuPlay_ScoreCountsOnceThePlayerHasDied () {
		using var game = Game.Ready ();
		game.Play (Die);
		S_GUIManager.instance.ShowMainMenu ();
		Assert.Contains ("[Ingame]", game.Play ("wait 0.5", "click StartGame", "wait 1", "screen"));
		Assert.InRange (S_GameHandler.instance.Score, 0.9f, 1.1f);
	}

	/// <summary>
	/// Ending without restart destroys the player and also the explosion effect spawned here by the
	/// test.
	/// </summary>
	[Fact]
	public void EndGame_DestroysPlayerAndEffects () {
		using var game = Game.Ready ();
		S_Player player = S_Player.instance;
		var effect = Object.Instantiate (S_PrefabManager.instance.explosionEffect, Vector3.zero, Quaternion.identity);
		game.Play ("click EndGameWithoutRestart", "wait 0.5");
		Assert.False (player);
		Assert.False (effect);
	}

	/// <summary>
	/// A ready game is not signed in, and opening leaderboards signs the player in before listing
	/// them.
	/// </summary>
	[Fact]
	public void Leaderboards_SignInFirst () {
		using var game = Game.Ready ();
		Assert.False (Social.localUser.authenticated);
		Assert.Contains ("Leaderboards:", game.Play ("click ShowSettingsCanvas", "wait 0.5", "click ShowLeaderboards"));
		Assert.True (Social.localUser.authenticated);
		Assert.Contains ("Achievements:", game.Play ("click ShowAchievements"));
	}

	/// <summary>
	/// Choosing later sets ShowRateTries to 20. Rating opens the store page and records Rated.
	/// </summary>
	[Fact]
	public void Rate_OpensStoreOrAsksLater () {
		using var game = Game.Ready ();
		game.Play ("click ShowSettingsCanvas", "wait 0.5", "click ShowRateUs", "wait 0.5", "click RateLater", "wait 0.5");
		Assert.Equal (20, DataManager.player.ShowRateTries);
		Assert.Contains ("OpenURL: https://play.google.com/store/apps/details?id=", game.Play ("click ShowRateUs", "wait 0.5", "click RateGame"));
		Assert.True (DataManager.player.Rated);
	}

	[Fact]
	public void Share_WritesScreenshotAndStartsIntent () {
		using var game = Game.Ready ();
		string output = game.Play ("click ShareOnSocials", "wait 0.1");
		byte[] png = File.ReadAllBytes (Path.Combine (game.Data, "shadow_flight.png"));
		// In a PNG, bytes 18 and 19 are the low half of the big-endian width in the IHDR chunk. So
		// 0x02 × 256 + 0x00 = 512 means the screenshot is 512 pixels wide.
		Assert.Equal (512, png [18] * 256 + png [19]);
		Assert.Contains ("startActivity: android.content.Intent action=android.content.Intent.ACTION_SEND", output);
		Assert.Contains ("type=image/jpeg", output);
	}

	/// <summary>
	/// Four deaths, with CrashedForFirstTime set and ShowCps false, make the next start show the
	/// cross-promotion fully faded in with its 64 × 64 image. The following start in the same test
	/// no longer shows it.
	/// </summary>
	[Fact]
	public void CrossPromotion_EveryOtherStartAfterDeaths () {
		using var game = Game.Ready ();
		DataManager.player.NumberOfDeaths = 4;
		DataManager.player.CrashedForFirstTime = true;
		DataManager.player.ShowCps = false;
		DataManager.Save ();
		string screen = game.Start ().Play ("wait 3", "screen");
		Assert.Contains ("[CrossPromo]", screen);
		Assert.Contains ("PromoImage: 64x64", screen);
		Assert.Equal (1, S_GUIManager.instance.crossPromoCanvas.transform.GetChild (0).GetComponent<UnityEngine.UI.CanvasGroup> ().alpha);
		Assert.Contains ("OpenURL: https://store.example/promoted-game", game.Play ("click GoToCPS"));
		Assert.DoesNotContain ("[CrossPromo]", game.Start ().Play ("wait 3", "screen"));
	}

	[Fact]
	public void Notice_UnreachableServerShownThenHidden () {
		using var game = new Game ();
		// Nothing answers on the port from FreePort, so the first run's request fails and the
		// connection error notice appears.
		string screen = game.Start ("http://127.0.0.1:" + GameServer.FreePort ()).Play (Game.FirstRun) + game.Screen ();
		Assert.Contains ("NotificationText: There was an error establishing connection to the server.", screen);
		Assert.DoesNotContain ("[Notification]", game.Play ("click HideNotificationCanvas", "wait 0.5", "screen"));
	}

	/// <summary>
	/// The shop replaces the main menu, and its return button reverses that.
	/// </summary>
	[Fact]
	public void Shop_OpensFromMainMenuAndReturns () {
		using var game = new Game ().Start ();
		S_GUIManager.instance.ShowMainMenu ();
		string screen = game.Play ("wait 0.5", "click OpenShop", "wait 0.5", "screen");
		Assert.Contains ("[Shop]", screen);
		Assert.DoesNotContain ("[MainMenu]", screen);
		screen = game.Play ("click ReturnFromShopToMenu", "wait 0.5", "screen");
		Assert.Contains ("[MainMenu]", screen);
		Assert.DoesNotContain ("[Shop]", screen);
	}

	[Fact]
	public void SavedGame_ForeignFileReplacedByDefaults () {
		using var game = new Game ();
		Directory.CreateDirectory (game.Data);
		string save = Path.Combine (game.Data, "tiles.gd");
		// The save is pre-filled with a serialized List<string>, not a PlayerData. Start must
		// overwrite it with a default PlayerData, which is read back with the same formatter.
		using (var file = File.Create (save))
			new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ().Serialize (file, new System.Collections.Generic.List<string> { "x" });
		game.Start ();
		using var stream = File.OpenRead (save);
		Assert.IsType<PlayerData> (new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter ().Deserialize (stream));
	}

	[Fact]
	public void SmallBehaviours_RunInTheFrameLoop () {
		using var game = Game.Ready ();
		Assert.Contains ("FpsCounter: FPS: 60", game.Screen ());
		// The camera must sit at an offset of (0, 10, -7) from the player.
		Assert.Equal (S_Player.instance.transform.position + new Vector3 (0, 10, -7), Camera.main.transform.position);

		var coin = (GameObject)Object.Instantiate (S_PrefabManager.instance.coin, Vector3.zero, Quaternion.identity);
		coin.GetComponent<S_Point> ().OnTriggerEnter2D (null);
		// Half a second lets the coin pickup destroy the coin, add one gold and leave an
		// SFX-tagged explosion, whose trail time and child sorting order are then checked.
		game.Play ("wait 0.5");
		Assert.False (coin);
		Assert.Equal (1, S_GameHandler.instance.GoldCollected);
		GameObject explosion = GameObject.FindGameObjectsWithTag ("SFX") [0];
		Assert.InRange (explosion.GetComponent<TrailRenderer> ().time, 1, 4.9f);
		Assert.Equal (5, explosion.transform.GetChild (0).GetComponent<Renderer> ().sortingOrder);

		S_ConstantRotate spinner = S_GUIManager.instance.loadingAnim.GetComponent<S_ConstantRotate> ();
		S_GUIManager.instance.ShowLoading ();
		// Turn measures degrees over one 0.017 s frame: over 20 while loading, and under 1 five
		// seconds after SlowDown.
		Assert.True (Turn (game, spinner.transform) > 20);
		spinner.SlowDown ();
		game.Play ("wait 5");
		Assert.True (Turn (game, spinner.transform) < 1);

		DataManager.player.Alive = false;
		S_TornadoController.instance.Activate ();
		// Both parents are yawed 90°, yet 0.1 s later the player's second child and the tornado
		// must be back at identity rotation, with w of 1.
		S_Player.instance.transform.rotation = S_TornadoController.instance.transform.rotation = Quaternion.Euler (0, 90, 0);
		game.Play ("wait 0.1");
		Assert.Equal (1, S_Player.instance.transform.GetChild (1).rotation.w, 4);
		Assert.Equal (1, S_TornadoController.instance.tornado.transform.rotation.w, 4);

		S_GUIManager.instance.tapText.GetComponent<S_SetActive> ().Deactivate ();
		Assert.False (S_GUIManager.instance.tapText.gameObject.activeSelf);
	}

	// Degrees that one frame turns the transform by.
	static float Turn (Game game, Transform t) {
		Quaternion a = t.rotation;
		game.Play ("wait 0.017");
		Quaternion b = t.rotation;
		// For unit quaternions with dot product d, the angle is 2·acos|d|, written here as
		// 2·atan(sqrt(1/d² − 1)). Clamp01 keeps d² from rounding above 1, which would give a
		// negative root. Example: for a 30° turn, d = cos 15° ≈ 0.966, 1/d² − 1 ≈ 0.072, its root
		// ≈ 0.268 = tan 15°, and the result is 30°.
		return 2 * Mathf.Atan (Mathf.Sqrt (1 / Mathf.Clamp01 ((a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w) * (a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w)) - 1)) / Mathf.Deg2Rad;
	}

	[Fact]
	public void PublicCalls_ResolutionRiverAndEases () {
		using var game = Game.Ready ();
		Screen.width = 1080;
		Screen.height = 2160;
		DataManager.instance.ResolutionFix ();
		// ResolutionFix halves a 1080 × 2160 screen to 540 × 1080.
		Assert.Equal ((540, 1080), (Screen.width, Screen.height));

		S_GameHandler handler = S_GameHandler.instance;
		handler.riverMap.SetPixel (5, 5, Color.white);
		// Field indices are x + y × 1024, so 5125 is the whitened river pixel (5, 5). It spawns a
		// river, and 5126 does not.
		Assert.True (handler.SpawnRiverAt (5 + 5 * 1024, 0));
		Assert.False (handler.SpawnRiverAt (6 + 5 * 1024, 0));

		System.Func<float, float>[] eases = { MathfHelper.SineEaseInOut, MathfHelper.SineEaseOut, MathfHelper.SineEaseIn, MathfHelper.SquareEaseInOut, MathfHelper.SquareEaseIn, MathfHelper.SquareEaseOut, MathfHelper.FourthEaseInOut, MathfHelper.FourthEaseIn, MathfHelper.FourthEaseOut };
		// Every easing function must map 0 to 0 and 1 to 1.
		foreach (var ease in eases) {
			Assert.Equal (0, ease (0), 4);
			Assert.Equal (1, ease (1), 4);
		}
	}
}
