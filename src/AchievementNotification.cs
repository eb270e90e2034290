/*
 * Logs a completed achievement's name, read from the message's achievementName child, to the
 * console.
 */
using UnityEngine;
using TorroNor;

public class AchievementNotification : MonoBehaviour 
{
	void Start () 
	{
	
	}
	
	public void OnAchievementComplete (Neuron achievementMessage)
	{
		Debug.Log("Achievement " + achievementMessage.getChild("achievementName").Text + " Completed");
	}
}
