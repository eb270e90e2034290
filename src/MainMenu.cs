/*
 * Sets up the main menu on each location change, choosing behaviour by the link it came from. From
 * Intro the header and footer slide in, and if the player isn't signed in a sign-in popup opens
 * after two seconds. From Screens it fades in from black over two seconds. From SignIn it skips
 * the camera pan and, on Yes, calls the page's login function. Every arrival resets GamesMaker to
 * day and restarts menu music.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
    public GUIEd_Object freestyleButton;
    public GUIEd_Object playButton;
    public GUIEd_Object footer;
    public GUIEd_Object header;
    public GUIEd_Object cashTotal;
    public GUIEd_Object hintIcon;
    public GUIEd_Object black;

    private float fadeTime = 0;

    const float FADE_TIME = 2.0f;
    void OnLocationChange(string[] args)
    {
        Debug.Log("Link followed from " + args[0] + " to " + args[1]);

        #region link names
        string fromLink = args[0];
        string toLink = args[1];
        #endregion

        // update total cash display
        cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();

        // bring the menus in if we're coming form the intro
        if (fromLink == "Intro")
        {
            GUIObject.Find("Header").monoObject.ResetPos();
            GUIObject.Find("Header").monoObject.Slide(Slider.SlideMode.From, 0, 200, .3f);
            GUIObject.Find("Footer").monoObject.ResetPos();
            GUIObject.Find("Footer").monoObject.Slide(Slider.SlideMode.From, 0, -200, .3f);
        }

        // start the camera pan
        if (fromLink != "SignIn")
        {
            Facades<GameItemFacade>.Instance.PlayAnimation("Main Camera", "CameraPan", null, 0f);
        }

        GamesMaker.Instance.Reset();
        GamesMaker.Instance.timeOfDay = TimeOfDay.DAY;

        if (fromLink == "Screens")
        {
            Button.showIndicators = false;
            black._object.alpha = 1;
            // Alpha is set to 1 first so the first frame of the fade is fully black.
            FadeIn();
        }
        else
        {
            black._object.alpha = 0;
        }

        // start the background music

        Facades<AudioFacade>.Instance.musicVol = 1.0f;
        Facades<AudioFacade>.Instance.StartMusic("music_menu", .1f, 1f);

        // display the sign in popup
        if (fromLink == "Intro" && !LegoAPI.Instance.IsSignedIn)
        {
            Debug.LogWarning("Not signed in...");
            Invoke("ShowSignInPopup", 2f);
        }

        //Code to be excecuted for going into mainmenu from Sign in popup
        if (fromLink == "SignIn")
        {
            if (toLink == "Yes")
            {
                // Application.ExternalCall calls a JavaScript function in the page hosting the web
                // player.
                Application.ExternalCall("loginPage");
                Debug.Log("asd");
            }

            return;
        }

    }

    void ShowSignInPopup()
    {
        Facades<FlowFacade>.Instance.FollowLink("Sign In");
    }

    void FadeIn()
    {
        fadeTime = FADE_TIME;
    }

    void Update()
    {
        if (fadeTime <= 0)
            return;

        // Alpha falls from 1 to 0: 0.5 s in, fadeTime 1.5 gives 0.75, and at the end it is snapped
        // to exactly 0.
        black._object.alpha = fadeTime / FADE_TIME;

        fadeTime -= Time.deltaTime;
        if (fadeTime <= 0)
        {
            fadeTime = 0;
            black._object.alpha = 0;
        }
    }
}
