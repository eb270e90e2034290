/*
 * Shows the reward for a finished scene. Entering hides the stars, resets the fade and flash, and
 * shows the current cash. It then adds the rating to the stored cash and deposits it online when
 * signed in. A self-rescheduling Invoke chain reveals one star per rating point, and each star
 * adds one to the shown cash with a flash and a sound. After Next, Update fades to black while
 * lowering the music, then goes to the main menu.
 */
using UnityEngine;
using LUFAPI;

public class RewardsScreen : MonoBehaviour
{
	private const float TIME_PER_FLASH = 0.7f;
	private const float FADE_TIME = 1f;
	private const float DELAY_TIME = 1f;
	private const float TIME_BETWEEN_STARS = 0.7f;
	private const float DELAY_BEFORE_START_STARS_UPDATING = 1.2f;
	
	public GUIEd_Object cashTotal;
	public GUIEd_Object black;
	public GUIEd_Object[] stars;
	public GUIEd_Object pawFlash;
	
	private float fadeTime;
	private Vector3[] starScaleVels = new Vector3[5];
	private float flashTimer;
	/// <summary>
	/// Counter for the shown cash. With cash 10 and rating 3, the display starts at 10 and steps to
	/// 11, 12 and 13 as the stars appear.
	/// </summary>
	private int preWinningsCash;
	private bool exiting;
	private int currStarIndex;
	
	public void BackPressed()
	{
		Screens.Instance.GoBack();
	}

	public void NextPressed()
	{
		if (exiting) return;
		exiting = true;
		FadeOut();
	}

	public void OnLocationChange( string[] args )
	{
		// For debug
		Debug.Log( "Link followed from " + args[0] + " to " + args[1] );
		
		exiting = false;
		
		for (int i = 0; i < stars.Length; ++i)
		{
			GUIEd_Object star = stars[i];
			star.gameObject.SetActive(false);
			// Stars sit in a row at y -100 with x = -70 + 35i, giving -70, -35, 0, 35 and 70 for
			// five stars.
			star.gameObject.transform.parent.position = Vector3.up * -100 + Vector3.right * (-70 + 35 * i) + Vector3.forward;
		}
		
		currStarIndex = 0;
		Invoke("UpdateNextStar",DELAY_BEFORE_START_STARS_UPDATING);
			
		GUIObject.Find("wellDoneText_Glow", null).Refresh(true);
		
		black._object.alpha = 0;
		black.gameObject.transform.localScale = Vector3.up + Vector3.right;

		pawFlash._object.alpha = 0;
		
		
		UpdateCash(Facades<GameDataFacade>.Instance.cash);
			
		preWinningsCash = Facades<GameDataFacade>.Instance.cash;
		Facades<GameDataFacade>.Instance.cash += Facades<GameDataFacade>.Instance.GetRating(-1);
		
		if (LegoAPI.Instance.IsSignedIn )
		{
			LegoAPI.Instance.DepositCurrency(
				Facades<GameDataFacade>.Instance.GetRating(-1),
				()=> { Debug.LogWarning("Currency deposit successful"); },
				()=> { Debug.LogError("Currency deposit failed"); });
		}
	}

	private void FadeOut()
	{
		fadeTime = FADE_TIME;
	}
	
	private void Update()
	{
		if (Facades<FlowFacade>.Instance == null || Facades<FlowFacade>.Instance.CurrentLocation != "RewardsScreen") return;
				
		// alpha runs from 0 to 1 over FADE_TIME and the music volume mirrors it, so at fadeTime
		// 0.25 the alpha is 0.75 and the volume 0.25. Clamping to 0 stops this block from running
		// again, so the menu link is scheduled once.
		if (fadeTime > 0)
		{
			black._object.alpha = 1 - fadeTime/FADE_TIME;
        	fadeTime -= Time.deltaTime;
			if (fadeTime <= 0)
			{
				fadeTime = 0;
				Invoke("GoToMainMenu", DELAY_TIME);
			}
			
			Facades<AudioFacade>.Instance.musicVol = 1 - black._object.alpha;
		}
		
		for (int i = 0; i < stars.Length; ++i) 
		{
			Transform trns = stars[i].gameObject.transform;
			trns.localScale = Vector3.SmoothDamp(trns.localScale, Vector3.right + Vector3.up, ref starScaleVels[i], 0.2f, 999, Time.deltaTime);
		}
		
		if (flashTimer > 0)
		{
			flashTimer -= Time.deltaTime;
			flashTimer = Mathf.Max(flashTimer, 0);
			// t rises from 0 to 1 over each 0.7 s flash, which grows the paw from 1 to 1.5 and
			// fades it out.
			float t = 1 - flashTimer%TIME_PER_FLASH / TIME_PER_FLASH;
			pawFlash.imageScale = Mathf.Lerp(1f,1.5f,t);
			pawFlash._object.alpha = Mathf.Lerp(1, 0,t);
			
			pawFlash.PollImageProperties();
		}
	}
	
	private void GoToMainMenu()
	{
		Screens.Instance.FollowLink("Main Menu");
	}

	private void UpdateNextStar()
	{
		// Stops once currStarIndex reaches the rating. With rating 3, stars 0 to 2 show and the
		// fourth call returns; with rating 0, no star shows.
		if (Facades<GameDataFacade>.Instance.GetRating(-1) - 1 < currStarIndex) return;
		
		stars[currStarIndex].gameObject.SetActive(true);
		stars[currStarIndex].gameObject.transform.localScale = (Vector3.right + Vector3.up) * 3;
		starScaleVels[currStarIndex] = Vector3.zero;
		
		FlashCash(1);
		
		UpdateCash(++preWinningsCash);
		Facades<AudioFacade>.Instance.PlaySound("cash",1);
		currStarIndex++;
				
		Invoke("UpdateNextStar", TIME_BETWEEN_STARS);
	}
	
	private void FlashCash(int times)
	{
		flashTimer = times * TIME_PER_FLASH;
	}
	
	private void UpdateCash(int cash)
	{
		cashTotal._object.guiText = cash.ToString();
	}
}
