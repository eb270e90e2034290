using UnityEngine;

public class SceneCompleteScreen : MonoBehaviour
{
	private const float FADE_TIME = 1f;
	
	public GUIEd_Object cashTotal, black;
	
	private float fadeTime;
	
	public void BackPressed()
	{
		Screens.Instance.GoBack();
	}

	public void NextPressed()
	{
		GoToRewardsScreen();
	}

	/// <summary>
	/// Fades in from black while the camera pans for 2 seconds, then moves on to rewards.
	/// </summary>
	public void OnLocationChange( string[] args )
	{
		// For debug
		Debug.Log( "Link followed from " + args[0] + " to " + args[1] );

		GamesMaker.Instance.GirlsVisible(true,false);
        GamesMaker.Instance.PositionGirls("Locators/SceneComplete");
		
		// Show the girls and pan the camera around the party.
		Facades<GameItemFacade>.Instance.PlayAnimation(
			"Main Camera", // itemUID
			"CameraPartyPan", // action
			GoToRewardsScreen,
			2.0f, // duration
			1.0f); // timescale
		
		// Finally, set the time of day back to night.
		GamesMaker.Instance.timeOfDay = TimeOfDay.NIGHT;
		GamesMaker.Instance.allDivingBoardsVisible = true;
		
		FadeIn();
		
	}
	
	private void FadeIn()
	{
		black._object.alpha = 1;
		fadeTime = FADE_TIME;	
	}
	
	private void Update()
	{
		if (fadeTime <= 0) return;
		
		black._object.alpha = fadeTime/FADE_TIME;
        fadeTime -= Time.deltaTime;
		if (fadeTime <= 0)
		{
			fadeTime = 0;
		}
	}
	
	/// <summary>
	/// Both the animation callback and Next can call this. The check stops navigation once another
	/// location is current.
	/// </summary>
	private void GoToRewardsScreen()
	{
		// Don't proceed to screen unless on this screen.
		if (Facades<FlowFacade>.Instance.CurrentLocation == "SceneCompleteScreen") 
    		Screens.Instance.FollowLink("Rewards Screen");
	}
}
