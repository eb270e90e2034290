/*
 * Slides the sign-in popup in on entry. Login asks the web page to run loginPage, and both choices
 * log a tracking metric.
 */
using UnityEngine;

public class SignInScreen : MonoBehaviour
{
	public GUIEd_Object popup;
	
	private void OnLocationChange()
	{
		popup.ResetPos();
		popup.Slide(Slider.SlideMode.From, -1, 500, 0.1f);
	}
	
	private void ExitLogin()
	{
		Facades<TrackingFacade>.Instance.LogCustomMetric( "ExitLogin" );
	}
	
	private void Login()
	{
		Debug.Log("------logging in...");
		Application.ExternalCall("loginPage");
		Facades<TrackingFacade>.Instance.LogCustomMetric( "Login" );
	}
}
