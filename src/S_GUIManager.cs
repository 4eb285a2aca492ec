/*
 * Runs the game's whole interface from one scene object. It shows and hides canvases through their
 * S_GUIFadeInOut components and plays the startup sequence of welcome screen, sound choice and
 * sign-in prompt. It also lets the player read and post comments on fields of a 1024 by 1024
 * wrapping grid. Comment requests go out through S_NetworkManager and come back to ParseComments,
 * which fills either the browse panel or the post-mortem panel depending on targetField. Update
 * lays out both comment lists every frame, fades music in and tints the vignette, while sound
 * choices live in DataManager.player and are saved on each change.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class S_GUIManager : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake; other scripts reach the interface through it.
    /// </summary>
    public static S_GUIManager instance;

    /// <summary>
    /// Grid index (x + y * 1024) of the last comment request, -1 until one is made. ParseComments
    /// compares it with the player's current field to decide which panel the reply fills.
    /// </summary>
    private int targetField = -1;
    /// <summary>
    /// Grid coordinates of the field picked in ReadCommentsRelative; MoveToField passes them on to
    /// the player.
    /// </summary>
    private int targetX = -1;
    private int targetY = -1;
    /// <summary>
    /// Step direction toward the picked field, each -1, 0 or 1. ShowFields also writes these while
    /// it loops, leaving them at (1, -1) when it finishes.
    /// </summary>
    private int tx;
    private int ty;

    public GameObject mainMenuCanvas;
    public GameObject ingameCanvas;
    public GameObject fadeCanvas;
    public GameObject endScreenCanvas;
    public GameObject settingsCanvas;
    public GameObject pauseCanvas;
    public GameObject welcomeCanvas;
    public GameObject crossPromoCanvas;
    public GameObject rateCanvas;
    public GameObject silentStartCanvas;
    public GameObject gpgPromptCanvas;
    public GameObject gpgAlertCanvas;
    public GameObject shopCanvas;
    public GameObject shopBg;
    public GameObject notificationCanvas;
    public GameObject audioEffects;
    public GameObject previousCommentsCanvas;
    public GameObject postMortemCanvas;
    public GameObject fields;
    public S_GUIFadeInOut tapText;
    public S_GUIFadeInOut secretDescription;
    public Image vigneteImage;
    public S_GUIFadeInOut retry;
    public S_GUIFadeInOut loadingAnim;
    public S_GUIFadeInOut[] tutorials;

    public Camera screenShotCamera;
    public Text screenShotDistance;

    public GameObject commentPrefab;

    // Audio
    public UnityEngine.Audio.AudioMixer mixer;

    private GameObject leftSteer;
    /// <summary>
    /// Taken from the first child of the in-game canvas in Start; ShowRightSteer and HideRightSteer
    /// fade it.
    /// </summary>
    private GameObject rightSteer;
    private GameObject driveText;
    private GameObject carousel;
    private GameObject[] garageCars;


    /// <summary>
    /// False means the browse list was just refilled, so the next Update sizes and scrolls its
    /// content once and then sets this back to true.
    /// </summary>
    private bool scrollViewSetup = true;
    /// <summary>
    /// Same one-shot flag as scrollViewSetup, but for the post-mortem list.
    /// </summary>
    private bool scrollViewPMSetup = true;
    /// <summary>
    /// Progress of the music fade-in from 0 to 1, advanced by frame time in Update while
    /// fadeInSound is true.
    /// </summary>
    private float fadeInSoundt;
    private bool fadeInSound;

    /// <summary>
    /// Content transforms of the two comment scroll views, found by fixed child paths in Start.
    /// </summary>
    private Transform scrollView;
    private Transform scrollViewPostMortem;

    /// <summary>
    /// Index of the tutorial panel now shown. A value of 4 or more unlocks ReadCommentsRelative.
    /// </summary>
    private int tutorialIndex;

    private void Awake()
    {
        // Keeps the first instance and destroys the whole game object of any later copy.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }


    // Use this for initialization
    void Start()
    {
        notificationCanvas.SetActive(true);
        // These child paths depend on the exact canvas hierarchy; reordering children in the scene
        // breaks them.
        scrollView = previousCommentsCanvas.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0);
        scrollViewPostMortem = postMortemCanvas.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0);
        welcomeCanvas.SetActive(true);


        rightSteer = ingameCanvas.transform.GetChild(0).gameObject;

        UpdateSettingsCanvas();
        
        // Setup sound
        UnityEngine.Object[] things = Resources.FindObjectsOfTypeAll(typeof(GameObject));
        System.Collections.Generic.List<GameObject> targetObjs = new System.Collections.Generic.List<GameObject>();
        foreach (UnityEngine.Object thing in things)
        {
            if (thing is GameObject)
            {
                GameObject gameO = (GameObject) thing;
                if (gameO.hideFlags == HideFlags.None)
                {
                    targetObjs.Add(gameO);
                }
            }
        }
        foreach (GameObject g in targetObjs)
        {
            if (g.GetComponent<Button>())
            {
                // Every button found plays the first child of audioEffects as its click sound, on
                // top of its own handlers.
                g.GetComponent<Button>().onClick.AddListener(() =>
                {
                    Transform bsound = audioEffects.transform.GetChild(0);
                    bsound.GetComponent<AudioSource>().Play();
                });
            }
        }
        // Applies the saved mute choices to the mixer before anything plays.
        if (!DataManager.player.Sound)
        {
            MuteSound();
        }
        if (!DataManager.player.Music)
        {
            MuteMusic();
        }

        // Music always starts at -80 dB, whatever the saved choice. It stays silent until the fade
        // in Update or an unmute raises it.
        mixer.SetFloat("Music", -80);
        StartCoroutine("StartIE");

        // Every comment reply from the network manager arrives in ParseComments from here on.
        S_NetworkManager.instance.GetFieldCommentsResponse += ParseComments;
    }

    /// <summary>
    /// Waits 0.1 s, fades in the welcome text, and waits one second. It then goes straight to
    /// StartIE2 when FirstLogIn is set. Otherwise it goes to the silent-start menu, whose buttons
    /// lead through the sign-in prompt, whose success or alert path reaches StartIE2 later.
    /// </summary>
    private IEnumerator StartIE()
    {
        yield return new WaitForSeconds(0.1f);
        welcomeCanvas.transform.GetChild(1).GetComponent<S_GUIFadeInOut>().FadeIn();
        yield return new WaitForSeconds(1f);
        if (DataManager.player.FirstLogIn)
        {
            StartCoroutine("StartIE2");
        }
        else
        {
            StartCoroutine("StartIE3");
        }
    }

    private IEnumerator StartIE2()
    {
        // Starts the one-second music fade handled in Update, but only if music is enabled.
        if (DataManager.player.Music)
        {
            fadeInSound = true;
        }
        welcomeCanvas.transform.GetChild(1).GetComponent<S_GUIFadeInOut>().FadeOut();
        yield return new WaitForSeconds(0.4f);

        // Stored so the next launch takes the direct path in StartIE.
        DataManager.player.FirstLogIn = true;

        // Flips on every run of this coroutine, so the cross-promo can only come up on alternate
        // runs. Even then it needs a first crash and more than three deaths.
        DataManager.player.ShowCps = !DataManager.player.ShowCps;

        if (DataManager.player.CrashedForFirstTime == true && DataManager.player.NumberOfDeaths > 3 && DataManager.player.ShowCps)
        {
            DataManager.instance.GetAppCps();
            // ShowCPS runs when DataManager raises CpsLoaded after the fetch.
            DataManager.instance.CpsLoaded += ShowCPS;
        }

        DataManager.Save();
        yield return new WaitForSeconds(1f);
        ShowIngameCanvas();
        S_GameHandler.instance.Ingame = true;

        // Alive players get the field grid. Dead players who have died before get the retry panel.
        // A dead player with no deaths requests a hundred valid fields and sees the loading
        // animation, and the welcome canvas stays up.
        if (DataManager.player.Alive)
        {
            welcomeCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
            ShowFields();
        }
        else
        {
            if (DataManager.player.NumberOfDeaths > 0)
            {
                ShowRetry();
                welcomeCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
            }
            else
            {
                S_NetworkManager.instance.GetHundredValidFields();
                instance.ShowLoading();
            }
        }
        yield return new WaitForSeconds(2);
        // The tutorial shows only for a new player with no deaths and a score of at most 1. Anyone
        // else jumps to index 4, which counts the tutorial as done.
        if (DataManager.player.NumberOfDeaths == 0 && DataManager.player.Score() <= 1)
        {
            tutorials[tutorialIndex].FadeIn();
        }
        else
        {
            tutorialIndex = 4; // fake tutorial
        }
    }

    /// <summary>
    /// Fades out the current panel and advances the index. It fades in the next panel only if one
    /// exists, so after the last one the index equals tutorials.Length.
    /// </summary>
    public void NextTutorial()
    {
        
        tutorials[tutorialIndex++].FadeOut();
        if (tutorials.Length > tutorialIndex)
        {
            tutorials[tutorialIndex].FadeIn();
        } 
    }

    private IEnumerator StartIE3()
    {
        welcomeCanvas.transform.GetChild(1).GetComponent<S_GUIFadeInOut>().FadeOut();
        yield return new WaitForSeconds(0.4f);
        ShowSilentMenu();
    }

    private IEnumerator StartIE4()
    {
        yield return new WaitForSeconds(0.4f);
        ShowGPGMenu();
    }

    /// <summary>
    /// Sends a comment typed on the in-game canvas for the player's current field. It checks in
    /// order: the message is not empty, the name is not the reserved one, and the name matches the
    /// pattern.
    /// </summary>
    public void PostComment()
    {
        string textParam = ingameCanvas.transform.GetChild(4).GetChild(2).GetComponent<InputField>().text;
        string userParam = ingameCanvas.transform.GetChild(4).GetChild(3).GetComponent<InputField>().text;
        // The name is trimmed before checking, so "  bob " is accepted and sent as "bob".
        userParam = userParam.Trim();

        // One to 32 characters, each a letter, digit, dot or underscore. An empty name therefore
        // fails and gets the naming notice.
        bool matches = Regex.IsMatch(userParam, @"^(?=.{1,32}$)[a-zA-Z0-9._]+$");

        if (textParam != string.Empty)
        {
            // The reserved name contains a space and would fail the pattern anyway; checking it
            // first gives it its own message.
            if (userParam != "Dust God")
            {
                if (matches)
                {
                    S_NetworkManager.instance.SendComment(S_Player.instance.CurrentField, userParam, textParam);
                    ShowLoading();
                }
                else
                {
                    Notify(
                        "You can name yourself using only numbers, lower and uppercase letters, dots and underscores.");
                }
            }
            else
            {
                Notify("How dare you name yourself after him?!");
            }
        }
        else
        {
            Notify("You must enter text of the message.");
        }
    }

    /// <summary>
    /// Same checks and request as PostComment, but reads the message and name from the post-mortem
    /// panel.
    /// </summary>
    public void PostComment2()
    {
        string textParam = postMortemCanvas.transform.GetChild(0).GetChild(3).GetComponent<InputField>().text;
        string userParam = postMortemCanvas.transform.GetChild(0).GetChild(4).GetComponent<InputField>().text;
        userParam = userParam.Trim();

        bool matches = Regex.IsMatch(userParam, @"^(?=.{1,32}$)[a-zA-Z0-9._]+$");

        if (textParam != string.Empty)
        {
            if (userParam != "Dust God")
            {
                if (matches)
                {
                    S_NetworkManager.instance.SendComment(S_Player.instance.CurrentField, userParam, textParam);
                    ShowLoading();
                }
                else
                {
                    Notify(
                        "You can name yourself using only numbers, lower and uppercase letters, dots and underscores.");
                }
            }
            else
            {
                Notify("How dare you name yourself after him?!");
            }
        }
        else
        {
            Notify("You must enter text of the message.");
        }
    }

    public void ReadCommentsAtYourField()
    {
        // Setting targetField to the current field makes ParseComments send the reply to the
        // post-mortem panel, not the browse list.
        targetField = S_Player.instance.CurrentField;
        ReadComments(S_Player.instance.CurrentField);
    }

    public void ReadComments(int field)
    {
        S_NetworkManager.instance.GetFieldComments(field);
        ShowLoading();
    }

    public void ReadSecretDescription(int field)
    {
        PlaySoundBonus();
        secretDescription.FadeIn();
        secretDescription.transform.GetChild(0).GetChild(1).GetComponent<Text>().text =
            S_GameHandler.instance.GetSecretName(field);
        secretDescription.transform.GetChild(0).GetChild(2).GetChild(0).GetChild(0).GetChild(0)
            .GetComponent<Text>().text = S_GameHandler.instance.GetSecretDescription(field);
        HideFields();
    }

    /// <summary>
    /// Does nothing until the tutorial is over (tutorialIndex at least 4). Offsets 0 to 8 cover the
    /// 3 by 3 block around the player, read row by row from the top. So 0 is (X-1, Y+1), 4 is the
    /// player's own field and 8 is (X+1, Y-1).
    /// </summary>
    public void ReadCommentsRelative(int offset)
    {
        if (tutorialIndex >= 4)
        {


            switch (offset)
            {
                case 0:
                    targetX = DataManager.player.X - 1;
                    targetY = DataManager.player.Y + 1;
                    tx = -1;
                    ty = 1;
                    break;
                case 1:
                    targetX = DataManager.player.X;
                    targetY = DataManager.player.Y + 1;
                    tx = 0;
                    ty = 1;
                    break;
                case 2:
                    targetX = DataManager.player.X + 1;
                    targetY = DataManager.player.Y + 1;
                    tx = 1;
                    ty = 1;
                    break;
                case 3:
                    targetX = DataManager.player.X - 1;
                    targetY = DataManager.player.Y;
                    tx = -1;
                    ty = 0;
                    break;
                case 4:
                    targetX = DataManager.player.X;
                    targetY = DataManager.player.Y;
                    tx = 0;
                    ty = 0;
                    break;
                case 5:
                    targetX = DataManager.player.X + 1;
                    targetY = DataManager.player.Y;
                    tx = 1;
                    ty = 0;
                    break;
                case 6:
                    targetX = DataManager.player.X - 1;
                    targetY = DataManager.player.Y - 1;
                    tx = -1;
                    ty = -1;
                    break;
                case 7:
                    targetX = DataManager.player.X;
                    targetY = DataManager.player.Y - 1;
                    tx = 0;
                    ty = -1;
                    break;
                case 8:
                    targetX = DataManager.player.X + 1;
                    targetY = DataManager.player.Y - 1;
                    tx = 1;
                    ty = -1;
                    break;
            }

            // The grid wraps at 1024 in both axes, and one step past an edge lands on the far
            // side. For example, X = 0 with offset 3 gives -1, which becomes 1023.
            if (targetX < 0)
            {
                targetX += 1024;
            }
            else if (targetX >= 1024)
            {
                targetX -= 1024;
            }
            if (targetY < 0)
            {
                targetY += 1024;
            }
            else if (targetY >= 1024)
            {
                targetY -= 1024;
            }

            // Row-major index; for example x = 5, y = 2 gives 5 + 2 * 1024 = 2053.
            targetField = targetX + targetY * 1024;

            // Fields holding a secret show its description instead of requesting comments. Offset
            // 4 targets the player's own field, so its reply opens the post-mortem panel.
            if (S_GameHandler.instance.ContainsSecrets(targetField))
            {
                ReadSecretDescription(targetField);
            }
            else
            {
                ReadComments(targetField);
            }
        }
    }

    /// <summary>
    /// Handler for every comment reply. A reply for any field other than the current one rebuilds
    /// the browse list. A reply for the current field opens the post-mortem panel instead.
    /// </summary>
    public void ParseComments(string rawJson)
    {
        if (targetField != S_Player.instance.CurrentField)
        {
            // Destroy takes effect at the end of the frame, so the old entries are gone by the
            // next Update layout pass.
            for (int i = 0; i < scrollView.childCount; i++)
            {
                Destroy(scrollView.GetChild(i).gameObject);
            }

            // The reply is expected to hold a "rows" array whose items carry value.text and
            // value.username.
            JSONNode data = JSON.Parse(rawJson);
            if (data["rows"].Count > 0)
            {
                // Rows are added from last to first, so the last row in the reply becomes the top
                // entry of the list.
                for (int i = data["rows"].Count - 1; i >= 0; i--)
                {
                    GameObject comment =
                        (GameObject) Instantiate(commentPrefab, scrollView.position, Quaternion.identity);

                    comment.transform.SetParent(scrollView);
                    comment.GetComponent<Text>().text = data["rows"][i]["value"]["text"].Value;
                    string username = data["rows"][i]["value"]["username"].Value;
                    if (username != string.Empty)
                    {
                        comment.transform.GetChild(0).GetComponent<Text>().text = "-" + username;
                    }
                    else
                    {
                        comment.transform.GetChild(0).GetComponent<Text>().text = "-Anon";
                    }

                    // SetParent keeps the world scale, so the local scale is reset to 1 to undo
                    // any canvas scaling.
                    comment.transform.localScale = Vector3.one;
                }
            }
            else
            {
                // With no rows, a single placeholder entry fills the list.
                GameObject comment = (GameObject) Instantiate(commentPrefab, scrollView.position, Quaternion.identity);
                comment.transform.SetParent(scrollView);
                comment.GetComponent<Text>().text = "No souls have gone this far.";
                comment.transform.GetChild(0).GetComponent<Text>().text = "-Dust God";
                comment.transform.localScale = Vector3.one;
            }
            ShowPreviousComments();
            HideFields();
            // Makes the next Update size and scroll the refilled list once.
            scrollViewSetup = false;
        }
        else
        {
            ShowPostMortem(rawJson, "CLOSE", "You hear voices whispering");
            HideFields();
        }
    }

    public void ShowPost()
    {
        // Same routing as ReadCommentsAtYourField: the reply comes back for the current field and
        // opens the post-mortem panel.
        targetField = S_Player.instance.CurrentField;
        S_NetworkManager.instance.GetFieldComments(S_Player.instance.CurrentField);
        ShowLoading();
    }

    /// <summary>
    /// Rebuilds the post-mortem list the same way ParseComments builds the browse list. It
    /// pre-fills the name box with the saved user name and sets the panel's title and close-button
    /// label.
    /// </summary>
    public void ShowPostMortem(string rawJson, string closeButtonText, string title)
    {
        postMortemCanvas.transform.GetChild(0).GetChild(4).GetComponent<InputField>().text = DataManager.player.User;
        for (int i = 0; i < scrollViewPostMortem.childCount; i++)
        {
            Destroy(scrollViewPostMortem.GetChild(i).gameObject);
        }

        JSONNode data = JSON.Parse(rawJson);
        if (data["rows"].Count > 0)
        {
            for (int i = data["rows"].Count - 1; i >= 0; i--)
            {
                GameObject comment = (GameObject) Instantiate(commentPrefab, scrollViewPostMortem.position,
                    Quaternion.identity);

                comment.transform.SetParent(scrollViewPostMortem);
                comment.GetComponent<Text>().text = data["rows"][i]["value"]["text"].Value;
                string username = data["rows"][i]["value"]["username"].Value;
                if (username != string.Empty)
                {
                    comment.transform.GetChild(0).GetComponent<Text>().text = "-" + username;
                }
                else
                {
                    comment.transform.GetChild(0).GetComponent<Text>().text = "-Anon";
                }

                comment.transform.localScale = Vector3.one;
            }
        }
        else
        {
            GameObject comment = (GameObject) Instantiate(commentPrefab, scrollViewPostMortem.position,
                Quaternion.identity);
            comment.transform.SetParent(scrollViewPostMortem);
            comment.GetComponent<Text>().text = "No souls have gone this far.";
            comment.transform.GetChild(0).GetComponent<Text>().text = "-Dust God";
            comment.transform.localScale = Vector3.one;
        }
        postMortemCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = title;
        postMortemCanvas.transform.GetChild(0).GetChild(6).GetChild(0).GetComponent<Text>().text = closeButtonText;

        postMortemCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
        // Makes the next Update size and scroll this list once.
        scrollViewPMSetup = false;
    }

    /// <summary>
    /// Uses targetX, targetY, tx and ty as last set by ReadCommentsRelative.
    /// </summary>
    public void MoveToField()
    {
        HidePreviousComments();
        S_Player.instance.MoveToField(targetX, targetY, tx, ty);
    }

    public void HidePrevious()
    {
        HidePreviousComments();
        ShowFields();
    }

    public void HideSecretDescription()
    {
        secretDescription.FadeOut();
        ShowFields();
    }

    /// <summary>
    /// Closing the post-mortem panel returns to the field grid while alive, or to the retry panel
    /// after death.
    /// </summary>
    public void HidePost()
    {
        if (DataManager.player.Alive)
        {
            ShowFields();
        }
        else
        {
            ShowRetry();
        }
        HidePostMortem();
    }

    public void ReTry()
    {
        HideRetry();
        S_GameHandler.instance.ReTry();
    }

    public void ShowRetry()
    {
        retry.FadeIn();
        retry.transform.GetChild(0).GetComponent<Text>().text =
            "You've traveled " + DataManager.player.Score() + " fields before your soul was consumed. Click below to play again.";
    }

    public void HideRetry()
    {
        retry.FadeOut();
    }

    /// <summary>
    /// Turns off whichever of sound and music is on, so both end up off and saved. Then the sign-in
    /// prompt follows.
    /// </summary>
    public void StartMuted()
    {
        if (DataManager.player.Sound)
        {
            ToggleSound();
        }
        if (DataManager.player.Music)
        {
            ToggleMusic();
        }
        HideSilentMenu();
        StartCoroutine("StartIE4");
    }

    /// <summary>
    /// Turns both on and saves them, then mutes the music mixer again. The music becomes audible
    /// through the fade that StartIE2 starts.
    /// </summary>
    public void StartWithSound()
    {
        if (!DataManager.player.Sound)
        {
            ToggleSound();
        }
        if (!DataManager.player.Music)
        {
            ToggleMusic();
        }
        MuteMusic();
        HideSilentMenu();
        StartCoroutine("StartIE4");
    }

    public void StartWithGPG()
    {
        // The choice to use sign-in is stored before the result is known; only the success path
        // continues to StartIE2.
        DataManager.player.UseGpg = true;
        Social.localUser.Authenticate((bool success) =>
        {
            if (success)
            {
                HideGPGMenu();
                StartCoroutine("StartIE2");
            }
            else
            {
                HideGPGMenu();
                ShowGPGAlert();
                gpgAlertCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.";
            }
        });
    }

    /// <summary>
    /// Shows the alert with whatever text it already holds. GPGAlertOk continues from there.
    /// </summary>
    public void SkipGPG()
    {
        HideGPGMenu();
        DataManager.player.UseGpg = false;
        ShowGPGAlert();
    }

    public void ShowLoading()
    {
        loadingAnim.FadeIn();
    }

    public void HideLoading()
    {
        loadingAnim.FadeOut();
    }

    public void GPGAlertOk()
    {
        HideGPGAlert();
        // Continues the startup only when the player is not alive; otherwise just the alert
        // closes.
        if (!DataManager.player.Alive)
        {
            StartCoroutine("StartIE2");
        }
    }

    public void ShowMainMenu()
    {
        mainMenuCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideMainMenu()
    {
        mainMenuCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowPreviousComments()
    {
        previousCommentsCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HidePreviousComments()
    {
        previousCommentsCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void HidePostMortem()
    {
        postMortemCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Places the grid between the player and the far side: P - (C - P) * 0.25. With the player at
    /// z 0 and the camera at z -10, the grid sits at z 2.5, a quarter of the camera distance behind
    /// the player.
    /// </summary>
    public void ShowFields()
    {
        fields.transform.parent.position = S_Player.instance.transform.position -
                                           (Camera.main.transform.position - S_Player.instance.transform.position) *
                                           0.25f;
        fields.GetComponent<S_GUIFadeInOut>().FadeIn();

        int tx = -1;
        int ty = -1;

        // Walks the same 3 by 3 layout and wrap rule as ReadCommentsRelative. Cell i uses child i
        // + 1 of the grid, so child 0 is not a cell.
        for (int i = 0; i < 9; i++)
        {
            switch (i)
            {
                case 0:
                    tx = DataManager.player.X - 1;
                    ty = DataManager.player.Y + 1;
                    this.tx = -1;
                    this.ty = 1;
                    break;
                case 1:
                    tx = DataManager.player.X;
                    ty = DataManager.player.Y + 1;
                    this.tx = 0;
                    this.ty = 1;
                    break;
                case 2:
                    tx = DataManager.player.X + 1;
                    ty = DataManager.player.Y + 1;
                    this.tx = 1;
                    this.ty = 1;
                    break;
                case 3:
                    tx = DataManager.player.X - 1;
                    ty = DataManager.player.Y;
                    this.tx = -1;
                    this.ty = 0;
                    break;
                case 4:
                    tx = DataManager.player.X;
                    ty = DataManager.player.Y;
                    break;
                case 5:
                    tx = DataManager.player.X + 1;
                    ty = DataManager.player.Y;
                    this.tx = 1;
                    this.ty = 0;
                    break;
                case 6:
                    tx = DataManager.player.X - 1;
                    ty = DataManager.player.Y - 1;
                    this.tx = -1;
                    this.ty = -1;
                    break;
                case 7:
                    tx = DataManager.player.X;
                    ty = DataManager.player.Y - 1;
                    this.tx = 0;
                    this.ty = -1;
                    break;
                case 8:
                    tx = DataManager.player.X + 1;
                    ty = DataManager.player.Y - 1;
                    this.tx = 1;
                    this.ty = -1;
                    break;
            }

            if (tx < 0)
            {
                tx += 1024;
            }
            else if (tx >= 1024)
            {
                tx -= 1024;
            }
            if (ty < 0)
            {
                ty += 1024;
            }
            else if (ty >= 1024)
            {
                ty -= 1024;
            }

            int target = tx + ty * 1024;

            // Visited fields get a translucent blue tint, others a translucent black one.
            if (S_GameHandler.instance.IsFieldAlreadyVisited(target))
            {
                fields.transform.GetChild(i + 1).GetComponent<Image>().color = new Color(0, 0.5f, 1f, 0.25f);
            }
            else
            {
                fields.transform.GetChild(i + 1).GetComponent<Image>().color = new Color(0, 0f, 0f, 0.25f);
            }
        }
        tapText.FadeIn();
    }

    public void HideFields()
    {
        fields.GetComponent<S_GUIFadeInOut>().FadeOut();
        tapText.FadeOut();
    }

    public void ShowSilentMenu()
    {
        silentStartCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideSilentMenu()
    {
        silentStartCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowShop()
    {
        shopCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
        shopBg.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideShop()
    {
        shopCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
        shopBg.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowGPGMenu()
    {
        gpgPromptCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideGPGMenu()
    {
        gpgPromptCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowGPGAlert()
    {
        gpgAlertCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideGPGAlert()
    {
        gpgAlertCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowIngameCanvas()
    {
        ingameCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideIngameCanvas()
    {
        ingameCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Works as a toggle: a second call while the canvas is active fades it out.
    /// </summary>
    public void ShowSettingsCanvas()
    {
        if (!settingsCanvas.activeSelf)
        {
            settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
        }
        else
        {
            HideSettingsCanvas();
        }
    }

    public void HideSettingsCanvas()
    {
        settingsCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowNotificationCanvas()
    {
        notificationCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideNotificationCanvas()
    {
        notificationCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowRightSteer()
    {
        rightSteer.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideRightSteer()
    {
        rightSteer.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowFadeCanvas()
    {
        fadeCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideFadeCanvas()
    {
        fadeCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void ShowPauseCanvas()
    {
        pauseCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HidePauseCanvas()
    {
        pauseCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Builds a sprite from the whole downloaded texture with a centred pivot. The frame is fixed
    /// at 528 by 528 whatever the texture's size.
    /// </summary>
    public void ShowCPS()
    {
        float cpsImageW = DataManager.instance.CpsImage.width;
        float cpsImageH = DataManager.instance.CpsImage.height;
        crossPromoCanvas.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite =
            Sprite.Create(DataManager.instance.CpsImage, new Rect(0, 0, cpsImageW, cpsImageH), new Vector2(0.5f, 0.5f));
        crossPromoCanvas.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta =
            new Vector2(528, 528);
        crossPromoCanvas.transform.GetChild(0).GetComponent<S_GUIFadeInOut>().FadeIn();
        crossPromoCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void GoToCPS()
    {
        Application.OpenURL(DataManager.instance.CpsLink);
        CloseCPS();
    }

    public void CloseCPS()
    {
        crossPromoCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    public void HideEndScreenCanvas()
    {
        endScreenCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
        endScreenCanvas.transform.GetChild(2).GetComponent<S_GUIFadeInOut>().FadeOut();
        endScreenCanvas.transform.GetChild(3).GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Clears only the post-mortem message box, then closes the panel the same way its close button
    /// does and shows the server's text.
    /// </summary>
    public void SuccessPostComment(string text)
    {
        postMortemCanvas.transform.GetChild(0).GetChild(3).GetComponent<InputField>().text = string.Empty;
        HidePost();
        Notify(text);
    }

    // Update is called once per frame
    void Update()
    {
        // Raises the music volume linearly from -80 dB to 0 dB over one second. Half a second in,
        // it is at -40 dB.
        if (fadeInSound && DataManager.player.Music)
        {
            fadeInSoundt += Time.deltaTime;
            if (fadeInSoundt >= 1)
            {
                fadeInSoundt = 1;
                fadeInSound = false;
            }
            mixer.SetFloat("Music", Mathf.Lerp(-80, 0, fadeInSoundt));
        }

        // Stacks the browse entries downward from 10 units below the top. Each entry is as wide as
        // the content minus 20 and as tall as its text, with a 60-unit gap after every entry
        // except the last. Heights 40, 80 and 50 give positions -10, -110 and -250 and a height of
        // 220.
        float height = 0;
        for (int i = 0; i < scrollView.childCount; i++)
        {
            scrollView.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x - 20, scrollView.GetChild(i).GetComponent<Text>().preferredHeight);
            scrollView.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0 - (10 + height));
            if (i < scrollView.childCount - 1) // not last
            {
                height += scrollView.GetChild(i).GetComponent<Text>().preferredHeight + 60;
            }
        }

        // Once per refill, the content grows to height + 300 and moves up by height - 300.
        if (!scrollViewSetup)
        {
            scrollViewSetup = true;
            scrollView.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height - 300);
            scrollView.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollView.GetComponent<RectTransform>().sizeDelta.x, height + 300);
        }

        // Same layout for the post-mortem list.
        float height2 = 0;
        for (int i = 0; i < scrollViewPostMortem.childCount; i++)
        {
            scrollViewPostMortem.GetChild(i).GetComponent<RectTransform>().sizeDelta = new Vector2(scrollViewPostMortem.GetComponent<RectTransform>().sizeDelta.x - 20, scrollViewPostMortem.GetChild(i).GetComponent<Text>().preferredHeight);
            scrollViewPostMortem.GetChild(i).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0 - (10 + height2));
            if (i < scrollViewPostMortem.childCount - 1) // not last
            {
                height2 += scrollViewPostMortem.GetChild(i).GetComponent<Text>().preferredHeight + 60;
            }
        }

        if (!scrollViewPMSetup)
        {
            scrollViewPMSetup = true;
            scrollViewPostMortem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, height2 - 300);
            scrollViewPostMortem.GetComponent<RectTransform>().sizeDelta = new Vector2(scrollViewPostMortem.GetComponent<RectTransform>().sizeDelta.x, height2 + 300);
        }

        // Eases the vignette each frame toward dark while alive and toward a blue-grey after
        // death.
        if (DataManager.player.Alive)
        {
            vigneteImage.color = Color.Lerp(vigneteImage.color, new Color(0, 0, 0, 0.8f), Time.deltaTime);
        }
        else
        {
            vigneteImage.color = Color.Lerp(vigneteImage.color, new Color(0.2196078f, 0.3137255f, 0.3294118f, 0.8f), Time.deltaTime);
        }
    }

    public void StartGame()
    {
        S_GameHandler.instance.StartGame();
        HideMainMenu();
        ShowIngameCanvas();
    }

    /// <summary>
    /// Deletes the save and covers the screen right away. The 0.4 s wait in DeleteSavedGamesIE lets
    /// the fade finish before the world is rebuilt and the menu returns.
    /// </summary>
    public void DeleteSavedGames()
    {
        DataManager.DeleteSavedGame();
        StartCoroutine("DeleteSavedGamesIE");
        ShowFadeCanvas();
        HideMainMenu();
    }

    private IEnumerator DeleteSavedGamesIE()
    {
        yield return new WaitForSeconds(0.4f);
        HideFadeCanvas();
        S_GameHandler.instance.DestroyObjects();
        S_GameHandler.instance.Respawn();
        ShowMainMenu();
    }

    public void DisplaySettings()
    {
        HideMainMenu();
        HideIngameCanvas();
        HideEndScreenCanvas();
        ShowSettingsCanvas();
    }

    /// <summary>
    /// Rewrites both labels from the saved flags: child 4 of the panel holds the music button and
    /// child 3 the sound button.
    /// </summary>
    public void UpdateSettingsCanvas()
    {
        settingsCanvas.transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = "Music: " + (DataManager.player.Music ? "on" : "off");
        settingsCanvas.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = "Sound: " +(DataManager.player.Sound ? "on" : "off");
    }

    /// <summary>
    /// Flips and saves the music flag, updates its label and sets the mixer to match.
    /// </summary>
    public void ToggleMusic()
    {
        DataManager.player.Music = !DataManager.player.Music;
        settingsCanvas.transform.GetChild(0).GetChild(4).GetChild(0).GetComponent<Text>().text = "Music: " + (DataManager.player.Music ? "on" : "off");
        DataManager.Save();
        if (DataManager.player.Music)
        {
            UnmuteMusic();
        }
        else
        {
            MuteMusic();
        }
    }

    public void ToggleSound()
    {
        DataManager.player.Sound = !DataManager.player.Sound;
        settingsCanvas.transform.GetChild(0).GetChild(3).GetChild(0).GetComponent<Text>().text = "Sound: " + (DataManager.player.Sound ? "on" : "off");
        if(DataManager.player.Sound)
        {
            UnmuteSound();
        }
        else
        {
            MuteSound();
        }
        DataManager.Save();
    }

    /// <summary>
    /// -80 dB leaves the group effectively silent and 0 dB plays it at full level. "Music" and
    /// "Sfx" must be exposed parameters on the mixer.
    /// </summary>
    public void MuteMusic()
    {
        mixer.SetFloat("Music", -80);
    }

    public void UnmuteMusic()
    {
        mixer.SetFloat("Music", 0);
    }

    public void MuteSound()
    {
        mixer.SetFloat("Sfx", -80);
    }
    public void UnmuteSound()
    {
        mixer.SetFloat("Sfx", 0);
    }

    /// <summary>
    /// Restarts the Update fade only when music is enabled. The progress value is not reset here.
    /// </summary>
    public void FadeInSound()
    {
        if (DataManager.player.Music)
        {
            fadeInSound = true;
        }
    }

    /// <summary>
    /// Shows the leaderboard at once if already signed in. Otherwise it signs in first and shows
    /// the alert with a retry hint on failure.
    /// </summary>
    public void ShowLeaderboards()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowLeaderboardUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Social.ShowLeaderboardUI();
                }
                else
                {
                    ShowGPGAlert();
                    gpgAlertCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.";
                }
            });
        }
    }

    /// <summary>
    /// Same sign-in-then-show flow as ShowLeaderboards, for achievements.
    /// </summary>
    public void ShowAchievements()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            Social.localUser.Authenticate((bool success) =>
            {
                if (success)
                {
                    Social.ShowAchievementsUI();
                }
                else
                {
                    ShowGPGAlert();
                    gpgAlertCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = "We couldn't sign you in. You can always try again by tapping Achievements or Leaderboards Buttons.";
                }
            });
        }
    }

    /// <summary>
    /// These methods rely on fixed child indices under audioEffects: 2 walk, 1 and 6 death, 3
    /// bonus, 4 survived, and 0 is used by every button click.
    /// </summary>
    public void PlaySoundWalk()
    {
        Transform sound = audioEffects.transform.GetChild(2);
        sound.GetComponent<AudioSource>().Play();
    }

    public void PlaySoundPlayerDead()
    {
        Transform sound = audioEffects.transform.GetChild(1);
        sound.GetComponent<AudioSource>().Play();
        sound = audioEffects.transform.GetChild(6);
        sound.GetComponent<AudioSource>().Play();
    }

    public void PlaySoundBonus()
    {
        Transform sound = audioEffects.transform.GetChild(3);
        sound.GetComponent<AudioSource>().Play();
    }

    public void PlaySoundSurvived()
    {
        Transform sound = audioEffects.transform.GetChild(4);
        sound.GetComponent<AudioSource>().Play();
    }

    public void ShowRateUs()
    {
        rateCanvas.GetComponent<S_GUIFadeInOut>().FadeIn();
    }

    public void HideRateUs()
    {
        rateCanvas.GetComponent<S_GUIFadeInOut>().FadeOut();
    }

    /// <summary>
    /// Marks the prompt as answered and saves before hiding it.
    /// </summary>
    public void RateGame()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=com.belvonix.documents");
        DataManager.player.Rated = true;
        DataManager.Save();
        HideRateUs();
    }

    public void RateLater()
    {
        // Doubles the stored value each time Later is chosen, for example 5 becomes 10 and then
        // 20.
        DataManager.player.ShowRateTries *= 2;
        DataManager.Save();
        HideRateUs();
    }

    public void RateNever()
    {
        // Sets the same Rated flag as RateGame, without opening the store page.
        DataManager.player.Rated = true;
        DataManager.Save();
        HideRateUs();
    }

    public void ShareOnSocials()
    {
        StartCoroutine(ShareScreenshot());
    }

    /// <summary>
    /// Renders a square shot of the player, saves it as a PNG and, outside the editor, hands it to
    /// the Android share sheet.
    /// </summary>
    public IEnumerator ShareScreenshot()
    {
        screenShotDistance.text = S_GameHandler.instance.Score.ToString("F2") + " seconds";
       
        // The capture camera sits 5 units back along z from the player.
        screenShotCamera.transform.position = S_GameHandler.instance.player.transform.position + new Vector3(0, 0, -5);

        int sqr = 512;

        screenShotCamera.aspect = 1.0f;

        // 512 by 512 colour target with a 24-bit depth buffer. The aspect of 1 keeps the shot from
        // stretching.
        RenderTexture tempRT = new RenderTexture(sqr, sqr, 24);

        screenShotCamera.targetTexture = tempRT;
        screenShotCamera.Render();

        // Waits until the end of the frame before reading the pixels.
        yield return new WaitForEndOfFrame();

        // ReadPixels copies from the active render texture, so it is made active for the copy and
        // cleared right after.
        RenderTexture.active = tempRT;

        Texture2D virtualPhoto = new Texture2D(sqr, sqr, TextureFormat.RGB24, false);
        virtualPhoto.ReadPixels(new Rect(0, 0, sqr, sqr), 0, 0);

        RenderTexture.active = null;

        screenShotCamera.targetTexture = null;

        byte[] dataToSave = virtualPhoto.EncodeToPNG();
        // Both temporary textures are released once the PNG bytes exist.
        Destroy(tempRT);
        Destroy(virtualPhoto);

        // A fixed file name, so each share overwrites the previous picture.
        string destination = System.IO.Path.Combine(Application.persistentDataPath, "shadow_flight.png");
        System.IO.File.WriteAllBytes(destination, dataToSave);

        if (!Application.isEditor)
        {
            // Builds an ACTION_SEND intent through the Java bridge, attaches the saved file and
            // caption extras, and starts it from the current activity.
            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);

            intentObject.Call<AndroidJavaObject>("setType", "text/plain");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "I got a new high score!");
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }

    public void SelectPlayer(int index)
    {
    }

    public void ReturnFromShopToMenu()
    {
        HideShop();
        ShowMainMenu();
    }

    public void OpenShop()
    {
        HideMainMenu();
        ShowShop();
    }

    /// <summary>
    /// Shows the notification panel and puts the message in its text field.
    /// </summary>
    public void Notify(string message)
    {
        ShowNotificationCanvas();
        notificationCanvas.transform.GetChild(0).GetChild(1).GetComponent<Text>().text = message;
    }
}
