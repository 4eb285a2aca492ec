/*
 * Checks the rules that scripted play rests on: PlayerData scoring and persistence, map lookups by
 * field index, edge wrapping of neighbour reads, comment validation, secret placement, sign-in
 * failure, panel fades and the music fade-in. Most tests use the Game harness. The save and fade
 * tests instead set up Application.persistentDataPath or the engine themselves.
 */
using System.IO;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, branches and error paths that play rests on.
public class RuleTests {

	/// <summary>
	/// Fields count by distinct index, so adding 3 twice still scores 2. Restart clears fields and
	/// position and revives the player, but keeps HighScore at 2, and a later score of 1 does not
	/// lower it.
	/// </summary>
	[Fact]
	public void PlayerData_AddFieldCountsOnceAndRestartKeepsHighScore () {
		var data = new PlayerData ();
		data.AddField (3);
		data.AddField (5);
		data.AddField (3);
		Assert.Equal (2, data.Score ());
		Assert.True (data.VisitedField (5));
		data.X = 7;
		data.Restart ();
		Assert.Equal ((0, 0, true, 2f), (data.Score (), data.X, data.Alive, data.HighScore));
		data.AddField (9);
		Assert.Equal (2f, data.HighScore);
	}

	[Fact]
	public void Save_RoundTripsThePlayer () {
		// A new temp folder keeps this save apart from other tests. Clearing player before Load
		// proves the values come back from the file.
		Application.persistentDataPath = Directory.CreateTempSubdirectory ().FullName;
		DataManager.player = new PlayerData { User = "bob", X = 12, NumberOfDeaths = 3 };
		DataManager.player.AddField (12);
		DataManager.Save ();
		DataManager.player = null;
		DataManager.Load ();
		Assert.Equal (("bob", 12, 3, 1), (DataManager.player.User, DataManager.player.X, DataManager.player.NumberOfDeaths, DataManager.player.Score ()));
	}

	[Fact]
	public void RoadMap_WhiteFieldsAreSafe () {
		using var game = new Game ().Start ();
		S_GameHandler.instance.roadMap.SetPixel (3, 4, Color.white);
		Assert.True (S_GameHandler.instance.IsFieldSafe (3, 4));
		// Field index is x + y × 1024, so (3, 4) is 4099, while the neighbour 4100 stays unsafe.
		Assert.True (S_GameHandler.instance.IsFieldIndexSafe (3 + 4 * 1024));
		Assert.False (S_GameHandler.instance.IsFieldIndexSafe (4 + 4 * 1024));
	}

	[Fact]
	public void ReadCommentsRelative_WrapsAtTheEdges () {
		using var game = Game.Ready ();
		game.Post (1023 + 1023 * 1024, "ann", "corner", "0");
		game.Post (0, "ann", "origin", "0");
		DataManager.player.X = DataManager.player.Y = 0;
		// Neighbour reads wrap at 1024: from (0, 0) Tile6 reaches (1023, 1023), and from (1023,
		// 1023) Tile2 reaches (0, 0).
		Assert.Contains ("Comment: corner", game.Play ("click Tile6", "wait 0.5", "screen", "click HidePrevious", "wait 0.5"));
		DataManager.player.X = DataManager.player.Y = 1023;
		Assert.Contains ("Comment: origin", game.Play ("click Tile2", "wait 0.5", "screen", "click HidePrevious", "wait 0.5"));
		// A field with no posts shows the Dust God placeholder.
		Assert.Matches ("No souls have gone this far.\\s+Author: -Dust God", game.Play ("click Tile1", "wait 0.5", "screen"));
	}

	[Fact]
	public void PostComment_RefusesEmptyTextBadNameAndDustGod () {
		using var game = Game.Ready ();
		game.Play ("click ShowPost", "wait 0.5");
		foreach (string panel in new[] { "Whisper", "PostMortem" }) {
			string post = panel == "Whisper" ? "click PostComment" : "click PostComment2";
			Assert.Contains ("You must enter text of the message.", game.Play ("type " + panel + "Text", "type " + panel + "Name bob", post, "wait 0.5", "screen"));
			Assert.Contains ("You can name yourself using only", game.Play ("type " + panel + "Text hi", "type " + panel + "Name bad name", post, "wait 0.5", "screen"));
			Assert.Contains ("How dare you name yourself after him?!", game.Play ("type " + panel + "Name Dust God", post, "wait 0.5", "screen"));
		}
		game.Play ("wait 1");
		Assert.DoesNotContain ("\"hi\"", game.Comments (Game.Home));
	}

	[Fact]
	public void Secrets_SpawnOnlyOnTheirTwoFields () {
		using var game = Game.Ready ();
		S_GameHandler handler = S_GameHandler.instance;
		// 1036288 is (0, 1012) and 987562 is (426, 964). The neighbour (427, 964) spawns nothing,
		// and the two spawns leave two Ark objects.
		Assert.True (handler.SpawnSecrets (1036288, 0));
		Assert.True (handler.SpawnSecrets (987562, 0));
		Assert.False (handler.SpawnSecrets (987563, 0));
		Assert.Equal ("Burning Bush", handler.GetSecretName (987562));
		Assert.Equal (2, System.Array.FindAll (Resources.FindObjectsOfTypeAll (typeof(GameObject)), o => o.name == "Ark").Length);
	}

	[Fact]
	public void SignInFailure_ShowsTheAlert () {
		using var game = new Game ().Start ();
		// SignInFails makes sign-in fail, so the alert text appears. Later, opening leaderboards
		// shows the alert again instead of the boards.
		PlayGamesPlatform.SignInFails = true;
		Assert.Contains ("GpgAlertText: We couldn't sign you in.", game.Play ("wait 2", "click StartWithSound", "wait 1", "click StartWithGPG", "wait 0.5", "screen"));
		string screen = game.Play ("click GPGAlertOk", "wait 4", "click ShowSettingsCanvas", "wait 0.5", "click ShowLeaderboards", "wait 0.5", "screen");
		Assert.Contains ("[GpgAlert]", screen);
		Assert.DoesNotContain ("Leaderboards:", screen);
	}

	[Fact]
	public void Panel_FadesInAndOutWhileTimeStands () {
		Engine.Reset ();
		new GameObject ("Timekeeper", typeof(S_Timekeeper));
		var panel = new GameObject ("Panel", typeof(CanvasGroup), typeof(S_GUIFadeInOut));
		panel.SetActive (false);
		var fade = panel.GetComponent<S_GUIFadeInOut> ();
		Engine.Play ();
		Scene.Wait (0.1f);
		// Time is stopped before fading, so the alpha checks show that the fade runs while scaled
		// time stands still.
		Time.timeScale = 0;
		fade.FadeOut ();
		Assert.False (panel.activeSelf);
		fade.FadeIn ();
		Scene.Wait (0.1f);
		Assert.InRange (panel.GetComponent<CanvasGroup> ().alpha, 0.1f, 0.9f);
		Scene.Wait (0.3f);
		Assert.Equal (1, panel.GetComponent<CanvasGroup> ().alpha);
		fade.FadeOut ();
		Scene.Wait (0.4f);
		Assert.False (panel.activeSelf);
		// When FadeOut and FadeIn come back to back, the later call wins.
		fade.FadeOut ();
		fade.FadeIn ();
		Scene.Wait (0.4f);
		Assert.True (panel.activeSelf);
	}

	[Fact]
	public void FadeInSound_BringsTheMusicUp () {
		using var game = Game.Ready ();
		// Muting first means the 0 dB a second later can only come from FadeInSound raising the
		// music.
		S_GUIManager.instance.MuteMusic ();
		S_GUIManager.instance.FadeInSound ();
		Assert.Contains ("Music 0 dB", game.Play ("wait 1", "screen"));
	}
}
