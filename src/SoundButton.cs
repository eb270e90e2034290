/*
 * A button that toggles all sound on release and shows its Cross child while sound is off.
 */
using UnityEngine;

public class SoundButton : Button
{
	[HideInInspector]
	public bool doUpdateCross = false;
	
	private GUIEd_Object cross;
	
	protected override void Init()
	{
		cross = transform.Find("Cross").GetComponent<GUIEd_Object>();
		cross._object.visible = false;
		gameObject.transform.position += Vector3.back;
		base.Init();
	}
	
	protected override void OnRelease()
	{
		Facades<AudioFacade>.Instance.ToggleAllSound();
		UpdateCross();
		base.OnRelease();
	}
	
	public void UpdateCross()
	{
		if (!cross) return;
		
		cross._object.visible = !Facades<AudioFacade>.Instance.areAllSoundsEnabled;
	}
	
	protected override void Update ()
	{
		base.Update ();
		// A pending refresh runs on a frame picked with a 5% chance each frame, so about twenty
		// frames later on average, and then clears.
		if (doUpdateCross && Random.value < 0.05f) 
		{
			UpdateCross();
			doUpdateCross = false;
		}
	}
}
