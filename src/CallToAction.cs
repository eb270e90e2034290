/*
 * Shows the game data's cash total in a GUI text when the location changes.
 */
using UnityEngine;

public class CallToAction : MonoBehaviour 
{
	public GUIEd_Object cashTotal;
	
	private void OnLocationChange()
	{
		cashTotal._object.guiText = Facades<GameDataFacade>.Instance.cash.ToString();
	}
}
