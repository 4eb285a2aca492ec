/*
 * Runs a walk over a 1024×1024 field map whose safety comes from a road texture. It places the
 * player on a server-chosen safe field, rebuilds a 13×13 grid of scenery tiles around them and
 * judges each step. S_Player calls SteppedOnField when a move ends, and that call records survival
 * or death, rebuilds the grid and saves. ReTry asks S_NetworkManager for fields, and the reply
 * returns through SetUpPlayer. Scenery repeats per field because each field reseeds Unity's shared
 * Random with its own index.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class S_GameHandler : MonoBehaviour {

	public static S_GameHandler instance;

	public S_Player player;
	private float score;
	private bool ingame;
	public Text scoreText;
	public Text goldText;

	public Texture2D roadMap;
	public Texture2D riverMap;

	private bool pause;

	private int tries;

	private float timer;
	[SerializeField] private float timerMax=3;

	private float deltaX;
	private float deltaY;
	private Vector2 prevMousePos;

	private int goldCollected;

	public int terrainSeed;

	/// <summary>
	/// Alternation flag: each ad trigger either requests an interstitial and sets it, or shows the
	/// loaded ad and clears it.
	/// </summary>
	private bool interstitialLoaded;


	private GameObject[] tiles;
	private ForestRect[] forests;

	/// <summary>
	/// Keeps the first handler as the singleton and destroys any later one's GameObject.
	/// </summary>
	void Awake()
	{
		if (!instance)
			instance = this;
		else
			Destroy (gameObject);
	}

	// Use this for initialization
	void Start () {

		DataManager.instance.RequestInterstitial ();
		interstitialLoaded = false;

		// Allocation must come before GenerateTerrainAroundPlayer, which loops over tiles and
		// builds around the saved X/Y.
		GenerateTerrainMatrix ();
		GenerateTerrainAroundPlayer ();
		goldText.text = DataManager.player.Score ().ToString ();

		S_TornadoController.instance.Deactivate ();

	}

	public void ReTry()
	{
		StartCoroutine (ReTryIE ());
	}

	/// <summary>
	/// Fades out, waits a second, takes one step of the ad alternation, then requests up to 100
	/// valid fields; S_NetworkManager hides the loading screen and passes the reply to SetUpPlayer.
	/// </summary>
	IEnumerator ReTryIE ()
	{
		S_GUIManager.instance.ShowFadeCanvas ();
		yield return new WaitForSeconds (1f);

		if (interstitialLoaded) {
			interstitialLoaded = false;	
			DataManager.instance.ShowInterstitial ();
		} else {
			interstitialLoaded = true;
			DataManager.instance.RequestInterstitial ();
		}

		S_NetworkManager.instance.GetHundredValidFields ();
		S_GUIManager.instance.ShowLoading ();
	}

	/// <summary>
	/// Expects JSON whose non-empty "rows" array holds field indices under "value"; one is picked
	/// at random and the saved player is reset onto it. Example: value 5000 gives X = 5000 % 1024 =
	/// 904 and Y = 5000 / 1024 = 4.
	/// </summary>
	public void SetUpPlayer (string rawJSON)
	{
		var N = SimpleJSON.JSON.Parse (rawJSON);
		Random.seed = (int)Time.time;

		// pick randomn safe field
		int randomn = N ["rows"].AsArray [Random.Range (0, N ["rows"].Count)]["value"].AsInt;

		DataManager.player.Restart ();
		DataManager.player.Alive = true;
		DataManager.player.X = randomn % 1024;
		DataManager.player.Y = randomn / 1024;
		DataManager.player.AddField (randomn);
		DataManager.Save ();

		if (S_GUIManager.instance.welcomeCanvas.activeSelf) {
			S_GUIManager.instance.welcomeCanvas.GetComponent<S_GUIFadeInOut> ().FadeOut ();
		}

		GenerateTerrainMatrix ();
		GenerateTerrainAroundPlayer ();
		goldText.text = DataManager.player.Score ().ToString ();

		S_TornadoController.instance.Deactivate ();

		StartCoroutine (SetUpPlayerIE ());
	}

	IEnumerator SetUpPlayerIE ()
	{
		yield return new WaitForSeconds (0.5f);
		S_GUIManager.instance.HideFadeCanvas ();
		yield return new WaitForSeconds (1f);
		S_GUIManager.instance.ShowFields ();
	}

	public bool IsFieldIndexSafe (int index)
	{
		return IsFieldSafe (index % 1024, index / 1024);
	}

	/// <summary>
	/// Safe means the red channel of the road texture at (i, j) exceeds 0.5; GetPixel needs the
	/// texture imported as readable.
	/// </summary>
	public bool IsFieldSafe (int i, int j)
	{
		return roadMap.GetPixel (i, j).r > 0.5f;
	}

	public bool IsFieldAlreadyVisited (int index)
	{
		return DataManager.player.VisitedField (index);
	}

	/// <summary>
	/// Called by S_Player when a move ends. X/Y are written first because
	/// GenerateTerrainAroundPlayer rebuilds the scenery from them.
	/// </summary>
	public void SteppedOnField ()
	{
		DataManager.player.X = S_Player.instance.CurrentField % 1024;
		DataManager.player.Y = S_Player.instance.CurrentField / 1024;

		if (IsFieldIndexSafe (S_Player.instance.CurrentField)) {
			StartCoroutine (SurvivedField ());
			S_GUIManager.instance.PlaySoundSurvived ();

			DataManager.player.AddField (S_Player.instance.CurrentField);

			S_Player.instance.transform.GetChild (2).GetComponent<ParticleSystem> ().Emit (1);

			// Scores ending in 9 (9, 19, 29…) advance the ad alternation, so one such step loads
			// an ad and the next one shows it.
			if (DataManager.player.Score () % 10 > 8) {
				if (!interstitialLoaded) {
					DataManager.instance.RequestInterstitial ();
					interstitialLoaded = true;
				} else {
					DataManager.instance.ShowInterstitial ();
					interstitialLoaded = false;
				}
			}


			Social.ReportScore (DataManager.player.Score (), "LEADERBOARD_ID_PLACEHOLDER", null);
			if (DataManager.player.Score () >= 10) {
				Social.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER_FIELDS", 100.0f, null); 
			}

		} else {
			StartCoroutine (DiedOnField ());
			S_Player.instance.transform.GetChild (3).GetComponent<ParticleSystem> ().Emit (1);
			S_GUIManager.instance.PlaySoundPlayerDead ();
			if (!interstitialLoaded) {
				DataManager.instance.RequestInterstitial ();
				interstitialLoaded = true;
			}
		}

		// Runs in both branches, so after a death too the grid is rebuilt and the player is placed
		// on the field's centre.
		GenerateTerrainAroundPlayer ();

		DataManager.Save ();
	}

	IEnumerator SurvivedField ()
	{
		yield return new WaitForSeconds (1f);

		S_GUIManager.instance.ShowPostMortem(S_NetworkManager.instance.ResponseText, "CLOSE", "You've survived.");
	}

	/// <summary>
	/// Records the death a second after the step, starts the tornado and shows the post-mortem two
	/// seconds later; NumberOfDeaths was just incremented, so the achievement is reported on every
	/// death.
	/// </summary>
	IEnumerator DiedOnField ()
	{
		yield return new WaitForSeconds (1f);

		DataManager.player.NumberOfDeaths++;
		DataManager.player.Alive = false;
		DataManager.player.CrashedForFirstTime = true;
		DataManager.Save ();

		if (DataManager.player.NumberOfDeaths >= 1) {
			Social.ReportProgress ("ACHIEVEMENT_ID_PLACEHOLDER_DEATH", 100.0f, null);
		}

		S_TornadoController.instance.Activate ();

		yield return new WaitForSeconds (2f);

		S_GUIManager.instance.ShowPostMortem(S_NetworkManager.instance.ResponseText, "CLOSE", "Your soul has been consumed by the Dust God");
	}

	public void DestroyObjects ()
	{
		ingame = false;

		GameObject[] effects = GameObject.FindGameObjectsWithTag ("SFX");
		foreach (GameObject go in effects)
		{
			Destroy (go);
		}

		Destroy (player.gameObject);
		System.GC.Collect ();
	}

	/// <summary>
	/// Builds a fresh player from the prefab at the handler's position and retargets the camera; an
	/// interstitial is requested only when tries is exactly 1.
	/// </summary>
	public void Respawn ()
	{
		if (tries == 1) {
			DataManager.instance.RequestInterstitial ();
		}
		player = ((GameObject)Instantiate (S_PrefabManager.instance.player, transform.position, Quaternion.identity)).GetComponent<S_Player> ();
		Camera.main.GetComponent<S_CameraController> ().target = player.transform;
		ingame = false;

		GameObject segment1 = ((GameObject)Instantiate (S_PrefabManager.instance.segment, new Vector3 (-20, 12.5f, 0), Quaternion.identity));
	}

	public void StartGame ()
	{
		ingame = true;
		score = 0;
		scoreText.text = Mathf.FloorToInt (score).ToString ();
		goldText.text = DataManager.player.Score ().ToString ();
		tries++;
		goldCollected = 0;
	}

	IEnumerator DelayedAddShow()
	{
		yield return new WaitForSeconds (1.5f);
		DataManager.instance.ShowInterstitial ();		
	}

	public void EndGameWithoutRestart()
	{
		StartCoroutine ("EndGameWithoutRestartIE");
	}

	IEnumerator EndGameWithoutRestartIE()
	{
		S_GUIManager.instance.ShowFadeCanvas ();
		yield return new WaitForSeconds (0.4f);
		DestroyObjects ();
	}

	// Update is called once per frame
	void Update ()
	{
		// Score accrues frame time only in game and only after the first crash; the gold text
		// refreshes every frame regardless.
		if (ingame) {
			if (DataManager.player.CrashedForFirstTime) {
				score += Time.deltaTime;
			}

			scoreText.text = "Score: " + score.ToString ("F2");
		}
		goldText.text = DataManager.player.Score ().ToString ();
	}

	public void AddCoin ()
	{
		goldCollected++;
	}
		
	public bool Ingame {
		get {
			return ingame;
		}
		set {
			ingame = value;
		}
	}

	public float Score {
		get {
			return score;
		}
		set {
			score = value;
		}
	}

	/// <summary>
	/// A timeScale of 0 freezes deltaTime-driven motion and scaled WaitForSeconds coroutines;
	/// resuming restores the in-game canvas only when a run is active.
	/// </summary>
	public void PauseGame ()
	{
		pause = !pause;
		if (pause) {
			S_GUIManager.instance.ShowPauseCanvas ();
			S_GUIManager.instance.HideIngameCanvas ();
			Time.timeScale = 0;
		} else {
			S_GUIManager.instance.HidePauseCanvas ();
			if (ingame) {
				S_GUIManager.instance.ShowIngameCanvas ();
			}
			Time.timeScale = 1;
		}
	}

	public int GoldCollected {
		get {
			return goldCollected;
		}
	}
		
	public void GenerateTerrainMatrix ()
	{
		forests = new ForestRect[200];

		Random.seed = terrainSeed;

		tiles = new GameObject[13 * 13];
	}

	public void GenerateTerrainAroundPlayer ()
	{
		for (int i = 0; i < tiles.Length; i++) {
			if (tiles [i] != null) {
				Destroy (tiles [i]);
			}
		}

		int px = DataManager.player.X;
		int py = DataManager.player.Y;

		player.gameObject.SetActive (true);
		player.transform.position = new Vector3 (px, 0, py);
		player.CurrentField = player.PreviousField = px + py * 1024;
		Camera.main.GetComponent<S_CameraController> ().PanInstantly ();

		int index = 0;

		// Offsets −6..6 on both axes give 13 × 13 = 169 tiles, filling the array; tile positions
		// are world offsets from the player, while map coordinates wrap.
		for (int i = -6; i < 7; i++) {
			for (int j = -6; j < 7; j++) {
				tiles [index] = new GameObject ();
				tiles [index].transform.position = player.transform.position + new Vector3 (i, 0, j);

				int x = px + i;

				// Wraps the map like a torus: px = 2 with i = −6 gives −4, stored as 1020; one
				// correction suffices because offsets never exceed 6.
				if (x < 0)
					x += 1024;
				else if (x >= 1024)
					x -= 1024;

				int y = py + j;

				if (y < 0)
					y += 1024;
				else if (y >= 1024)
					y -= 1024;
				

				bool secretSpawned = SpawnSecrets (x+y*1024, index);

				if (!secretSpawned) {
					SpawnTreeTypesAt (x+y*1024, index);
					SpawnRocksAt (x+y*1024, index);
				}

				index++;
			}
		}

	}

	public bool RectContains (IntRect rect, int x, int y)
	{
		if (rect.x <= x && rect.x + rect.w >= x && rect.y <= y && rect.y + rect.h >= y)
			return true;

		return false;
	}

	/// <summary>
	/// Returns 1 at the rectangle's centre and 0 at or beyond its edges, as the product of per-axis
	/// 1 − d² falloffs. Example: with x = 0 and w = 10, point 10 gives |5 − 10| / 10 × 2 = 1, so
	/// the result is 0.
	/// </summary>
	public float ScaledDistanceFromCenterOfRect (IntRect rect, int x, int y)
	{
		float scaledX = Mathf.Clamp01 (Mathf.Abs ( (rect.x+rect.w/2f) - x )/rect.w*2f);
		float scaledY = Mathf.Clamp01(Mathf.Abs ( (rect.y+rect.h/2f) - y)/rect.h*2f);

		return (1f-scaledX*scaledX)*(1f-scaledY*scaledY);
	}

	/// <summary>
	/// Indices follow x + y × 1024, matching the coordinates noted below; ContainsSecrets and the
	/// name and description lookups must use the same two values.
	/// </summary>
	public bool SpawnSecrets(int index, int parentIndex)
	{
		//noahs ark 0, 1012
		if (index == 1036288) {
			GameObject ark = (GameObject) Instantiate (S_PrefabManager.instance.ark, tiles [parentIndex].transform.position, Quaternion.identity);
			ark.transform.SetParent (tiles [parentIndex].transform);
			return true;
		}

		//burning bush 426, 964
		if (index == 987562) {
			GameObject bush = (GameObject) Instantiate (S_PrefabManager.instance.burningBush, tiles [parentIndex].transform.position, Quaternion.identity);
			bush.transform.SetParent (tiles [parentIndex].transform);
			return true;
		}

		return false;
	}

	public bool ContainsSecrets(int index)
	{
		return index == 1036288 || index == 987562;
	}

	public string GetSecretName(int index)
	{
		if (index == 1036288)
			return "Noah's Ark";

		if (index == 987562)
			return "Burning Bush";

		return string.Empty;
	}

	public string GetSecretDescription(int index)
	{
		if (index == 1036288)
			return "Once last beacon of hope, this ship now lies ruined and forgotten in the endless desert.";

		if (index == 987562)
			return "Looking at it, you feel your face burn and dust beneath you tremble, but it is only a spark of light in the vast nothingness.";

		return string.Empty;
	}

	/// <summary>
	/// Seeding with the field index makes each field regrow the same trees on every rebuild. Cubing
	/// the roll favours low prefab indices; target is drawn from −10 up to below floor(rnd³ × size
	/// + 0.1), and negative draws are skipped. Example: size 5 and roll 0.9 give 0.729 and a bound
	/// of 3, so 3 of 13 outcomes (0–2) spawn.
	/// </summary>
	public void SpawnTreeTypesAt (int index, int parentIndex)
	{
		int x = index % 1024;
		int y = index / 1024;
		Random.seed = index;
		for (int i = 0; i < 2; i++) {
			float rnd = Random.value;

			// make it more difficult to spawn big trees
			rnd = rnd * rnd*rnd;

			int size = S_PrefabManager.instance.trees.Length;
			int target = Random.Range (-10, Mathf.FloorToInt (rnd * size + 0.1f));
			if (target < 0 || target > size)
				continue;

			// The atan of a value in [−10, 10], scaled by 2/π, yields an offset within about
			// ±0.94, crowded toward the tile edges.
			float posX = Mathf.Atan ((Random.value - 0.5f) * 20) / Mathf.PI * 2;
			float posY = Mathf.Atan ((Random.value - 0.5f) * 20) / Mathf.PI * 2;

			Vector3 rndOffset = new Vector3 (posX, 0, posY);

			GameObject tree = (GameObject)Instantiate (S_PrefabManager.instance.trees [target], tiles[parentIndex].transform.position + rndOffset, Quaternion.Euler (0, Random.Range (0, 360), 0));
			tree.transform.SetParent (tiles [parentIndex].transform);
		}
	}

	/// <summary>
	/// Uses the same per-field seeding with three attempts. The fourth power makes big rocks rarer,
	/// and the −2 floor skips fewer rolls than for trees. Rocks face along the player-to-camera
	/// direction and are scaled 0.15–0.3.
	/// </summary>
	public void SpawnRocksAt (int index, int parentIndex)
	{
		int x = index % 1024;
		int y = index / 1024;
		Quaternion rot = Quaternion.LookRotation (Camera.main.transform.position - S_Player.instance.transform.position);
		Random.seed = index;

		for (int i = 0; i < 3; i++) {
			float rnd = Random.value;

			// make it more difficult to spawn big rocks
			rnd = rnd * rnd*rnd*rnd;

			int size = S_PrefabManager.instance.rocks.Length;
			int target = Random.Range (-2, Mathf.FloorToInt (rnd * size + 0.1f));
			if (target < 0 || target > size)
				continue;

			Vector3 rndOffset = new Vector3 (Random.Range(-0.5f, 0.5f), 0, Random.Range(-0.5f, 0.5f));

			GameObject rock = (GameObject)Instantiate (S_PrefabManager.instance.rocks [target], tiles[parentIndex].transform.position + rndOffset, rot);
			rock.transform.localScale = Vector3.one * Random.Range (0.15f, 0.3f);
			rock.transform.SetParent (tiles [parentIndex].transform);
		}
	}



	/// <summary>
	/// Places a river piece, 10 units along z, where the river texture's red channel exceeds 0.5.
	/// Neighbours fold into hashCode: left sets 1, right subtracts 1, down doubles and up triples,
	/// so left+down is 2, right+down −2, left+up 3 and right+up −3. Straight pairs give 0 and keep
	/// the identity rotation.
	/// </summary>
	public bool SpawnRiverAt (int index, int parentIndex)
	{
		Random.seed = index;
		int x = index % 1024;
		// At the map edge a clamped neighbour is the field itself, which already passed the river
		// test, so it counts as connected.
		int left = Mathf.Clamp(x-1, 0, 1023);
		int right = Mathf.Clamp(x+1, 0, 1023);

		int y = index / 1024;
		int down = Mathf.Clamp(y-1, 0, 1023);
		int up = Mathf.Clamp(y+1, 0, 1023);

		if (riverMap.GetPixel(x, y).r <= 0.5f)
			return false;

		int index2 = 0;
		int count = 0;
		int hashCode = 0;
		if (riverMap.GetPixel(left, y).r > 0.5f) {
			count++;
			hashCode = 1;
		}
		if (riverMap.GetPixel(right, y).r > 0.5f) {
			count++;
			hashCode -= 1;
		}
		if (riverMap.GetPixel(x, down).r > 0.5f) {
			count++;
			hashCode *= 2;
		}
		if (riverMap.GetPixel(x, up).r > 0.5f) {
			count++;
			hashCode *= 3;
		}

		// Exactly two neighbours choose part 1–4 (upper bound excluded), repeatably because Random
		// was seeded with the index; any other count uses part 0.
		if (count == 2)
			index2 = Random.Range (1, 5);

		Quaternion rot = Quaternion.identity;
		switch (hashCode)
		{
		case 2:	// left && down
			rot = Quaternion.Euler (0, 0, 0);
			break;
		case -2: // right && down
			rot = Quaternion.Euler (0, 0, 90);
			break;
		case 3: // left && up
			rot = Quaternion.Euler (0, 0, 270);
			break;
		case -3: // right && up
			rot = Quaternion.Euler (0, 0, 180);
			break;
		}
			
		GameObject river = (GameObject)Instantiate (S_PrefabManager.instance.riverParts[index2], tiles[parentIndex].transform.position + new Vector3 (0, 0, 10), rot);
		river.transform.SetParent (tiles [parentIndex].transform);
		return true;
	}

	public struct ForestRect
	{
		public IntRect rect;
		public int type;
	}

	public struct IntRect
	{
		public int x;
		public int y;
		public int w;
		public int h;
	}
}
