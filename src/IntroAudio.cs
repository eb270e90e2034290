/*
 * On start, schedules the intro sound for two seconds later and the menu music one second after
 * that, and registers an audio tick.
 */
using UnityEngine;

public class IntroAudio : MonoBehaviour 
{

	// Use this for initialization
	private void Start () 
	{
		Invoke("PlayIntroSound", 2);
		Invoke("StartMusic", 3);
		
		Facades<AudioFacade>.Instance.RegisterTick();
	}	
	
	private void PlayIntroSound()
	{
		Facades<AudioFacade>.Instance.PlaySound("game_start", 1);
	}
	
	private void StartMusic()
	{
		Facades<AudioFacade>.Instance.StartMusic("music_menu",0.1f, 1, false);
	}
}
