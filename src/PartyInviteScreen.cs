/*
 * Picks the party guest. Left and right step through the background images with wrap-around, and
 * each index also picks the girl's name from GIRL_NAMES and her star rating. Next applies that
 * girl's avatars, logs tracking, pushes this screen onto the visit stack, moves to the build intro
 * and stores the choice in GameDataFacade. Each visit clears the visit stack and starts again at
 * index 0.
 */
using UnityEngine;

public class PartyInviteScreen : MonoBehaviour
{
    public GUIEd_Object txtName;
    public GUIEd_Object txtBody;
	public GUIEd_Object cashTotal;
	public GUIEd_Object[] stars;
    public GUIEd_Object image;

	public Texture2D[] backgrounds;

	int _selectedIndex = 0;

    //-------------------
    #region input
    
    public void LeftPressed()
    {
	    selectedIndex--;
    }
    
    public void RightPressed()
    {
        selectedIndex++;	
    }
    #endregion
    #region getter/setter helpers
	public int selectedIndex
	{
		get
		{
			return _selectedIndex;
		}
		set
		{
			// C# % keeps the sign, so with four backgrounds -1 % 4 = -1, and adding 4 gives 3; 4 %
			// 4 = 0 wraps the other way.
			_selectedIndex = value % backgrounds.Length;
			
			if (_selectedIndex < 0)
				_selectedIndex += backgrounds.Length;
				
            image.texture = backgrounds[_selectedIndex];
			UpdateStars();
			
			// GIRL_NAMES is indexed by the same value as backgrounds, so it needs at least as many
			// entries.
			txtName._object.guiText = GamesMaker.GIRL_NAMES[_selectedIndex];
		}
	}
    #endregion
    #region click delegates
	
    public void BackPressed()
	{   
        Screens.Instance.GoBack();
    }
    
    public void NextPressed()
	{
		GamesMaker.Instance.SetGirlAvatars(GamesMaker.GIRL_NAMES[_selectedIndex]);
		Facades<TrackingFacade>.Instance.setMetricData("invite", GamesMaker.GIRL_NAMES[_selectedIndex]);
		Facades<TrackingFacade>.Instance.LogCustomMetric("Invite");
        
        // this is utilising the new breadcrumb functionality:
        Screens.Instance.AddLinkToVisitStack("Party Invite Screen");
        Screens.Instance.FollowLink("Build Intro Screen");

        Facades<GameDataFacade>.Instance.selectedGirl = selectedIndex;
        Facades<GameDataFacade>.Instance.partyGirlName = GamesMaker.GIRL_NAMES[_selectedIndex];
    }
	
	#endregion
    #region location callbacks
    public void OnLocationChange(string[] args)
	{
        Debug.Log("Link followed from " + args[0] + " to " + args[1]);
		
       	cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();
		
        // Clearing the stack makes this screen the start of back navigation.
        Screens.Instance.ClearVisitStack();

		selectedIndex = 0;

		GamesMaker.Instance.GirlsVisible(true, false);
    }
	#endregion

	private void UpdateStars()
	{
		// Turns off the first five stars, then lights as many as the rating, counting down; a
		// rating of 3 lights stars 2, 1 and 0. The array needs at least five entries.
		int i = 5;
		while (0 < i--)
		{
			stars[i].gameObject.SetActive(false);
		}
		
		i = Facades<GameDataFacade>.Instance.GetRating(selectedIndex);
		while(0 < i--)
		{
			stars[i].gameObject.SetActive(true);
		}
	}
}
