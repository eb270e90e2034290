using UnityEngine;

/// <summary>
/// Adjusts the alpha of the GUIEd_Object that it is attached to. Alpha can be adjusted linearly or smoothly.
/// </summary>
public class Fader : MonoBehaviour {
	public enum FadeType
	{
		Linear,
		Smooth
	}
	
	public float alphaStart = 1.0f;
	public float alphaEnd = 0.0f;
	
	public float fadeDuration = 1.0f;

	public FadeType fadeType = FadeType.Smooth;
	
	private bool _fade;
	private float _fadeStart;
	private GUIEd_Object _gui;
	
	
	/// <summary>
	/// Restarts the fade from alphaStart at the current time. Needs a GUIEd_Object on the same
	/// object.
	/// </summary>
	void OnFade()
	{
		_gui = gameObject.GetComponent<GUIEd_Object>();
		if(_gui == null) {
			Debug.LogError("Fader only works on a GUIEd_Object");
			return;
		}
		
		_fadeStart = Time.time;
		
		_fade = true;
	}
	
	
	private void Update()
	{
		if(_fade && _gui != null && _gui._object != null) {
			// Fraction of the fade elapsed. For example, 0.5 s into a 2 s fade gives t = 0.25.
			float t = (Time.time - _fadeStart) / fadeDuration;
			
			if(t > 1.0f) {
				_gui._object.alpha = alphaEnd;
				
				// make sure that we DON'T try to fade in any other way after we have hit the end - this stops some number precision errors from messing up alphaEnd after the fade
				_fade = false;
			} else {
				switch(fadeType) {
					case FadeType.Smooth:
						_gui._object.alpha = Mathf.SmoothStep(alphaStart, alphaEnd, t);
						break;
					// Any other value falls through to the linear fade.
					default:
					case FadeType.Linear:
						_gui._object.alpha = Mathf.Lerp(alphaStart, alphaEnd, t);
						break;
				}
			}
		}
	}
}
