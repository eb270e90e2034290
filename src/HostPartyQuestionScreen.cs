/*
 * Asks whether to host the party for the selected girl. Back returns to the main carousel. Next
 * records the rating, sends tracking metrics, fades to black over one second while lowering the
 * music, waits another second and opens the scene-complete screen. exiting blocks both buttons
 * once Next is pressed.
 */
using UnityEngine;

public class HostPartyQuestionScreen : MonoBehaviour 
{
	public GUIEd_Object txtName;
	public GUIEd_Object cashTotal;
	public GUIEd_Object back;
    public GUIEd_Object black;
	
	
	float fadeTime = 0;
	bool exiting = false;
	
	const float FADE_TIME = 1.0f;
	const float DELAY_TIME = 1.0f;
	
	#region click delegates
	
    public void BackPressed()
	{
        if (exiting) return;
        Screens.Instance.FollowLink("Carousel Screen Main Menu");
    }
    
    public void NextPressed()
	{
        if (exiting) return;
        Facades<GameDataFacade>.Instance.RecordRating();
        exiting = true;
        Facades<TrackingFacade>.Instance.setMetricData("buildCount", GameState.Instance.buildCount.ToString());
        Facades<TrackingFacade>.Instance.LogCustomMetric("Party");
	    FadeOut();
	}
	
	#endregion
	
    public void OnLocationChange(string[] args)
	{
        Debug.Log("Link followed from " + args[0] + " to " + args[1]);
        exiting = false;
		
		fadeTime = 0;
		black._object.alpha = 0;
		
       	cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();

		txtName._object.guiText = GamesMaker.GIRL_NAMES[Facades<GameDataFacade>.Instance.selectedGirl];
       	// Back is offered only while build areas remain.
       	back._object.active = GamesMaker.Instance.areThereBuildAreasAvailable;
    }
	
	
	void FadeOut()
	{
		fadeTime = FADE_TIME;
	}
	
	void Update()
	{
		if (fadeTime <= 0)
			return;
		
        // Alpha rises from 0 to 1 as fadeTime falls, and music volume follows 1 − alpha; halfway
        // through, fadeTime 0.5 gives alpha 0.5 and volume 0.5.
        black._object.alpha = 1 - fadeTime / FADE_TIME;
		
		fadeTime -= Time.deltaTime;
		
		// musical magic
        Facades<AudioFacade>.Instance.musicVol = 1-black._object.alpha;
		if (fadeTime <= 0)
		{
			fadeTime = 0;
			// The screen change comes DELAY_TIME after the fade, while volume is restored and
			// party music starts right away.
			Invoke("GoToPartyScene", DELAY_TIME);			
            Facades<AudioFacade>.Instance.musicVol = 1.0f;
            Facades<AudioFacade>.Instance.StartMusic("music_party", .1f, 1f, true);
        }
	}
	
	void GoToPartyScene()
	{
        Screens.Instance.FollowLink("Scene Complete Screen");
	}
}
