/*
 * Moves the player figure one field at a time, where field index x + y × 1024 maps to world
 * position (x, height, y). MoveToField starts a one-second eased walk. When t reaches 0, Update
 * makes the new field the previous one and calls S_GameHandler.SteppedOnField. Every frame it also
 * drives the dying or living look from DataManager.player.Alive.
 */
using UnityEngine;

public class S_Player : MonoBehaviour {

	public static S_Player instance;

	private int currentField;
	/// <summary>
	/// −1 marks unset; the first MoveToField or CurrentField assignment copies currentField into
	/// it.
	/// </summary>
	private int previousField = -1;

	private float t;

	/// <summary>
	/// Offset walked from previousField in world units, set by the four-argument MoveToField and
	/// cleared when the step ends.
	/// </summary>
	private float targetX;
	private float targetY;

	private Animator anim;

	private Material blackLeather;
	private Color blackLeatherColor;
	private Color blackLeatherColorStart;
	private int blackLeatherColorID;

	public ParticleSystem[] eyesEmitters;

	void Awake ()
	{
		instance = this;	
	}

	// Use this for initialization
	void Start () {
		currentField = DataManager.player.X + DataManager.player.Y * 1024;
		targetX = 0;
		targetY = 0;
		anim = transform.GetChild (0).GetComponent<Animator> ();

		// A shared material, so the colour changes below recolour every renderer using it.
		blackLeather = transform.GetChild (0).GetChild (0).GetComponent<SkinnedMeshRenderer> ().sharedMaterials [0];
		blackLeatherColorID = Shader.PropertyToID("_Color");
		blackLeatherColorStart = new Color(0.2f, 0.1f, 0f);
		blackLeatherColor = blackLeather.GetColor (blackLeatherColorID);
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (t > 0) {
			t -= Time.deltaTime;
			// On the finishing frame previousField already equals the new field and the targets
			// are zero, so the lerp below lands exactly on the new field.
			if (t <= 0) {
				t = 0;
				previousField = currentField;
				targetX = targetY = 0;
				S_GameHandler.instance.SteppedOnField ();
				anim.SetBool ("Walking", false);
			}else{
				transform.rotation = Quaternion.Lerp (transform.rotation, Quaternion.LookRotation (new Vector3 (previousField%1024+targetX, transform.position.y, previousField/1024+targetY)-transform.position), Time.deltaTime*5);
			}


			// Eased by SineEaseOut over 1 − t, so progress runs from 0 to 1 as t counts down from
			// 1.
			transform.position = Vector3.Lerp (new Vector3 (previousField%1024, transform.position.y, previousField/1024), new Vector3 (previousField%1024+targetX, transform.position.y, previousField/1024+targetY), MathfHelper.SineEaseOut(1-t));
		}

		if (!DataManager.player.Alive) {
			anim.SetBool ("Agonizing", true);
			// Each frame moves speed and colour 0.1 × deltaTime of the remaining way toward their
			// targets, so the decay slows as it nears them.
			anim.SetFloat ("AgonizingSpeed", Mathf.Lerp(anim.GetFloat ("AgonizingSpeed"), 0, Time.deltaTime*0.1f));
			blackLeatherColor = Color.Lerp (blackLeatherColor, new Color(0.9f, 0.85f, 0.75f), Time.deltaTime * 0.1f);
			blackLeather.SetColor (blackLeatherColorID, blackLeatherColor);
			for (int i = 0; i < eyesEmitters.Length; i++) {
				eyesEmitters [i].gameObject.SetActive (true);
			}
		} else {
			anim.SetBool ("Agonizing", false);
			anim.SetFloat ("AgonizingSpeed", 1);
			blackLeatherColor = blackLeatherColorStart;
			blackLeather.SetColor (blackLeatherColorID, blackLeatherColor);
			for (int i = 0; i < eyesEmitters.Length; i++) {
				eyesEmitters [i].gameObject.SetActive (false);
			}
		}
	}

	public void MoveToField (int field)
	{
		if (previousField == -1)
			previousField = currentField;
		
		currentField = field;
		t = 1;
		anim.SetBool ("Walking", true);
		Invoke ("StopWalking", 0.75f);
		S_GUIManager.instance.PlaySoundWalk ();
	}

	void StopWalking()
	{
		anim.SetBool ("Walking", false);
	}

	public void MoveToField (int x, int y, int tx, int ty)
	{
		// MoveToField resets neither target, so setting them afterwards works; Update reads them
		// from the next frame.
		MoveToField (x + y * 1024);
		targetX = tx;
		targetY = ty;
	}

	public int CurrentField {
		get {
			return currentField;
		}
		set
		{
			currentField = value;
			if (previousField == -1)
				previousField = currentField;
		}
	}

	public int PreviousField {
		get {
			return previousField;
		}
		set {
			previousField = value;
		}
	}
}
