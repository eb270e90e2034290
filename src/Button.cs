using TorroNor;

using UnityEngine;
	
/// <summary>
/// Shows the Rollover, Down and Locked child states and plays sounds on GUIEd_Object events.
/// </summary>
public class Button: MonoBehaviour
{
	public string overSound;
	public string downSound;
	public string releaseSound;
	public string outSound;
	
	public static bool showIndicators = true;

	
	private GUIEd_Object overState;
	private GUIEd_Object downState;
	
	private GUIEd_Object lockedState;
	private bool _isLocked;
	
	private Transform indicatorTransform;
	private GUIEd_Object indicatorObj;
	private Vector3 initIndicatorPos;
	
	private bool hasInited;
		
	/// <summary>
	/// Shows this button's indicator even when showIndicators is off globally.
	/// </summary>
	[HideInInspector]
	public bool showIndicatorOverride = false;
	
	protected virtual void Init()
	{
		hasInited = true;
		
		GUIEd_Object guiObj = GetComponent<GUIEd_Object> ();
		guiObj.OnPress = new GUIEd_Object.ButtonEvent(OnPress);
		guiObj.OnRelease = new GUIEd_Object.ButtonEvent(OnRelease);
		guiObj.OnMouseOver = new GUIEd_Object.ButtonEvent(OnMouseOver);
		guiObj.OnMouseOut = new GUIEd_Object.ButtonEvent(OnMouseOut);
		
		// The Rollover and Down children are optional: the handlers and isLocked pass over a missing
		// one.
		Transform overObj = transform.Find ("Rollover");
		if (overObj)
		{
			overState = transform.Find ("Rollover").GetComponent<GUIEd_Object> ();
			overState._object.visible = false;
		}
		
		Transform downObj = transform.Find ("Down");
		if (downObj)
		{
			downState = transform.Find ("Down").GetComponent<GUIEd_Object> ();
			downState._object.visible = false;
		}
		
		Transform lockObj = transform.Find ("Locked");
		if (lockObj)
		{
			lockedState = lockObj.GetComponent<GUIEd_Object> ();
			lockedState._object.visible = _isLocked;
		}
		
		Transform indObj = transform.Find ("Indicator");
		if (indObj)
		{
			indicatorObj = indObj.GetComponent<GUIEd_Object> ();
			indicatorTransform = indicatorObj._object.gameObject.transform;
			initIndicatorPos = indicatorTransform.localPosition;
		}
	}
	
	
	protected virtual void OnPress()
	{
		// A locked button ignores input and plays no sound.
		if (_isLocked)
			return;
		
		if (overState) overState._object.visible = false;
		if (downState) downState._object.visible = true;
		
		Facades<AudioFacade>.Instance.PlaySound (downSound, 1f);
	}
	
	
	protected virtual void OnRelease()
	{
		if (_isLocked)
			return;
		
		if (downState) downState._object.visible = false;
		
		Facades<AudioFacade>.Instance.PlaySound (releaseSound, 1f);
	}
	
	
	protected virtual void OnMouseOver()
	{
		if (_isLocked)
			return;
		
		if (overState) overState._object.visible = true;
		
		Facades<AudioFacade>.Instance.PlaySound (overSound, 1f);
	}
	
	
	protected virtual void OnMouseOut()
	{
		if (_isLocked)
			return;
		
		if (overState) overState._object.visible = false;
		
		if (downState) downState._object.visible = false;
		
		Facades<AudioFacade>.Instance.PlaySound (outSound, 1f);
	}
	
	
	protected virtual void Update ()
	{
		// create it here and not on start as the init is free to move around parenting and position after Start
		if (!hasInited)
			Init();
		
		if (indicatorTransform)
		{
			// isVisible follows only the global flag, while the drawn visibility also honours the
			// override.
			indicatorObj.isVisible = showIndicators;
			indicatorObj._object.visible = showIndicators || showIndicatorOverride;
			// Bobs 10 units up and down once per second. For example, at 0.25 s the offset is +10.
			indicatorTransform.localPosition = initIndicatorPos + (Vector3.up * Mathf.Sin (Time.time * Mathf.PI * 2) * 10f);
		}
	}
	
	
	/// <summary>
	/// Either value hides the over and down states. Set before Init runs from Update, it is applied
	/// to the Locked state when Init runs.
	/// </summary>
	public bool isLocked
	{
		get { return _isLocked; }
		
		set
		{
			_isLocked = value;
			
			
			if (lockedState)
				lockedState._object.visible = value;

			// force replacement of interaction states as needed
			if (overState) overState._object.visible = false;
			if (downState) downState._object.visible = false;
		}
	}
}
