/*
 * Runs the step where a newly built item is lowered onto its build area. Entering the location
 * clones the reference prefab, turns and parents it, works out where it lands, and sets state to
 * Waiting. In Waiting, each Update lowers the item through DropSelectedItem until it lands, which
 * plays particles and a click and sets Finished. The next Update then enables the item's animation
 * trigger, follows the link to the colour picker and goes Idle. Meanwhile a help hint bobs once
 * per second, fades in, and fades out once the item is close.
 */
using UnityEngine;

public class PlacementScreen : MonoBehaviour
{	
	private const float INIT_OFFSET_Y = 5.0f;
	private const float INIT_HIDDEN_OFFSET_Y = 30.0f;
	private const float SNAP_TIME_FROM_HIDDEN = 0.2f;
	private const float SNAP_TIME_TO_ZERO = 0.1f;
	private const float HELP_BOBS_PER_SECOND = 1.0f;
	
	public static PlacementScreen Instance;
	
	public GUIEd_Object tickBar;
	public GUIEd_Object[] tick;
	public GUIEd_Object help;
	public GUIEd_Object help_mouseUp;
	public GUIEd_Object help_mouseDown;
	
	[HideInInspector]
	public ItemEndPose[] itemEndPoses;
	[HideInInspector]
	public Transform itemClone;

	protected State state;
	
	private Bounds itemBounds;
	private Bounds areaBounds;
	
	/// <summary>
	/// Height of the item above GameState.itemPosition; it starts at INIT_HIDDEN_OFFSET_Y and
	/// placement ends at 0.
	/// </summary>
	private float offsetY;
	/// <summary>
	/// The easing from hidden and the final snap keep separate SmoothDamp velocities, so neither
	/// easing inherits the other's speed.
	/// </summary>
	private float offsetHiddenY_vel;
	private float offsetY_vel;
	
	/// <summary>
	/// Fade target for the help images: 1 on entry, and 0 once the item drops below one unit.
	/// </summary>
	private float targetHelpAlpha;
	private Transform helpTransform;
	private Vector3 initHelpPos;
	private bool showHelp = true;
	
	
	protected enum State {
		Idle,
		Waiting,
		Finished
	}

	/// <summary>
	/// Caches the help object's starting local position, so the bob in Update offsets from it.
	/// Without help, helpTransform stays null and the hint code is skipped.
	/// </summary>
	private void Start()
	{
		Instance = this;
		if(help)
		{
			helpTransform = help._object.gameObject.transform;
			initHelpPos = helpTransform.localPosition;	
		}
	}
	
	/// <summary>
	/// Needs args with at least two entries. In modes other than FreePlay and Bonus, GameState's
	/// container must already be set, because the clone is parented to it below.
	/// </summary>
	public void OnLocationChange( string[] args )
	{
		// For debug
		Debug.Log( "Link followed from " + args[0] + " to " + args[1] );
		GameState.Instance.UpdateBreadcrumbs( tick );
		
		// Starting 30 units up hides the item, and DropSelectedItem then eases it down into the 5
		// unit zone.
		offsetY = INIT_HIDDEN_OFFSET_Y;
						
		// If in Free Play mode, create the container for the item to go into.
		if (GameState.Instance.mode == GameState.Mode.FreePlay || 
			GameState.Instance.mode == GameState.Mode.Bonus)
		{
			GameState.Instance.container = new GameObject("Container");
			GameState.Instance.container.transform.parent = GamesMaker.Instance.userCreatedContent.transform;
			GameState.Instance.container.tag = GameState.Instance.refPrefab.name.StartsWith("Diving") ? "DivingContainer" : null;
		}

		// Turn tick bar on/off accordingly.
		tickBar.gameObject.SetActive(!(GameState.Instance.mode == GameState.Mode.Bonus));

		GameObject prefab = GameState.Instance.refPrefab;
		GameObject clone = (GameObject) UnityEngine.Object.Instantiate(prefab, prefab.transform.position, prefab.transform.rotation);
		
		// In Bonus mode, store the clone in the Free Play slot.
		int value = ((int) GameState.Instance.mode);
		if (GameState.Instance.mode == GameState.Mode.Bonus) value = (int) GameState.Mode.FreePlay;
		GameState.Instance.builtItems[value] = clone;
		
		itemClone = clone.transform;
		float orientation = GamesMaker.Instance.selectedBuildArea.hotspotParameters.objectOrientation;
		// Rotates the clone about world up by the build area's orientation in degrees, which
		// replaces the prefab's own rotation.
		itemClone.transform.rotation = Quaternion.AngleAxis(orientation,Vector3.up);
		itemClone.parent = GameState.Instance.container.transform;
		
		// The item's bounds are recentred to zero so only their size counts. When a BaseBounds
		// child exists, its box collider bounds are used instead, with their own world centre.
		areaBounds = GetRenderBounds(GamesMaker.Instance.selectedBuildArea.hotspot);
		itemBounds = GetRenderBounds(clone);
		itemBounds.center = Vector3.zero;
		if(clone.transform.Find( "BaseBounds" ))
		{
			itemBounds = clone.transform.Find( "BaseBounds" ).GetComponent<BoxCollider>().bounds;	
		}

		// For example, an area centred at (2, 1, 3) and an item centre of zero give a landing spot
		// of (2, 0.6, 3).
		if (GameState.Instance.mode == GameState.Mode.FreePlay ||
			GameState.Instance.mode == GameState.Mode.Bonus)
		{
			// Note that we also drop the item right down to the build area.
			GameState.Instance.itemPosition = areaBounds.center - itemBounds.center + Vector3.down * 0.4f; 
		}
		
		// Called once here so the clone moves from the prefab's position to its drop height on
		// this same frame.
		DropSelectedItem();

		// End poses are collected from the first stage of each build and kept through its later
		// stages, until ActivateItemEndPoses has emptied the array.
		if (itemEndPoses == null || itemEndPoses.Length == 0 || GameState.Instance.mode == GameState.Mode.Stage1)
			itemEndPoses = itemClone.GetComponentsInChildren<ItemEndPose>();

		if (help)
		{
			// The hint fades in from zero at one unit of alpha per second.
			targetHelpAlpha = 1;
			actualHelpAlpha = 0;
			help._object.active = showHelp;
		}
		
		state = State.Waiting;
	}

	#region Update
	public void Update()
	{
		// Does nothing unless the flow is at this screen.
		if (Facades<FlowFacade>.Instance == null || Facades<FlowFacade>.Instance.CurrentLocation != "PlacementScreen") return;
		
		switch (state)
		{
			case State.Idle:
				{
					break;
				}
			case State.Waiting:
				{
					// drop the selected item
					DropSelectedItem();
					break;
				}
			// Switching to Idle here means the link is followed only once.
			case State.Finished:
				EnableAnimationTrigger();
				Screens.Instance.FollowLink("Colour Picker Screen");
				state = State.Idle;
				break;
		}
		
		if (helpTransform && showHelp) 
		{
			// t is the phase of a one-second cycle. The mouse-down image sits at local z -1 while
			// t is between 0.05 and 0.5, and at +1 otherwise. The hint moves up and down by a
			// cosine of 20 units, so t = 0 gives +20 and t = 0.5 gives -20.
			float t = (Time.time * HELP_BOBS_PER_SECOND) % 1;
			bool showMouseDown = (t > 0.05f && t < 0.5f);
			help_mouseDown._object.gameObject.transform.localPosition = showMouseDown ? Vector3.back : Vector3.forward;
			helpTransform.localPosition = initHelpPos + Vector3.up * (Mathf.Cos(t * Mathf.PI * 2) * 20);
			// Fading in gains 1 per second and fading out 10 per second, so a full fade takes
			// about 1 s in and 0.1 s out. Within 0.01 of the target, the alpha snaps to it.
			if(Mathf.Abs(targetHelpAlpha - actualHelpAlpha) > 0.01f) 
			{
				float direction =Mathf.Sign(targetHelpAlpha - actualHelpAlpha);
				actualHelpAlpha +=  direction * Time.deltaTime / (direction > 0.0f ? 1.0f : SNAP_TIME_TO_ZERO);
			}
			else if(targetHelpAlpha != actualHelpAlpha)
			{
				actualHelpAlpha = targetHelpAlpha;
			}
		}
	}

	/// <summary>
	/// Writes go to both help images and reads come from the mouse-down image, so both must be
	/// assigned.
	/// </summary>
	float actualHelpAlpha
	{
		set
		{
			help_mouseDown._object.alpha = value;
			help_mouseUp._object.alpha = value;	
		}
		get
		{
			return help_mouseDown._object.alpha;	
		}
	}
	#endregion

	#region DropSelectedItem
	/// <summary>
	/// Below 1 unit the item snaps down on its own. Above INIT_OFFSET_Y it eases in from hidden.
	/// Between these, a held mouse button and the vertical axis move it, capped at INIT_OFFSET_Y.
	/// </summary>
	public void DropSelectedItem()
	{
		// Aiming at -0.1 rather than 0 lets SmoothDamp cross zero in finite time instead of only
		// nearing it; the clamp below then holds the height at 0.
		if(offsetY < 1.0f)
		{
			targetHelpAlpha = 0;
			offsetY = Mathf.SmoothDamp(offsetY, -0.1f,ref offsetY_vel, SNAP_TIME_TO_ZERO, 999, Time.deltaTime);
		}
		else
		{
			if(offsetY > INIT_OFFSET_Y)
			{
				// Aims just under the cap, at 4.9, with a top speed of 50, so the item settles in
				// the zone where input takes over.
				offsetY = Mathf.SmoothDamp(offsetY, INIT_OFFSET_Y-0.1f,ref offsetHiddenY_vel, SNAP_TIME_FROM_HIDDEN, 50, Time.deltaTime);
			}
		    if (Input.GetMouseButton(0))
		    {
				// The vertical axis moves the item 10 units per second, so holding it at -1 for
				// 0.4 s lowers the item 4 units. Between 1 and 5 units with no input, the item
				// stays where it is.
				offsetY += Input.GetAxisRaw("Vertical")*Time.deltaTime*10;
				offsetY = Mathf.Min(offsetY, INIT_OFFSET_Y);
			}
		}
		
		offsetY = Mathf.Max(offsetY, 0);
		
	    itemClone.transform.position = GameState.Instance.itemPosition + Vector3.up * offsetY; // base on offset from default position between pieces
		// Reaching 0 finishes placement. One of eight numbered click sounds plays, because the
		// integer Random.Range excludes its upper bound.
		if (offsetY <= 0)
	    {
			playPieceTogetherAnim();
			state = State.Finished;
			Facades<AudioFacade>.Instance.PlaySound("LEGO_Clicks" + Random.Range(1,9),1.0f);
		}
	}
	#endregion
	
	#region Get Render Bounds

	/// <summary>
	/// Unions the world bounds of each child mesh renderer that is not tagged NotRenderBound. If
	/// none counts, min and max keep their start values.
	/// </summary>
	private Bounds GetRenderBounds(GameObject item)
	{
		Bounds renderBound = new Bounds();
		Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		MeshRenderer[] renderers = item.transform.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer m in renderers)
		{
			// Don't include the non render bounds box in dimensions.
			if (m.gameObject.tag == "NotRenderBound")
				continue;
			
		    if (m.bounds.min.x < min.x) 
		        min.x = m.bounds.min.x;
		    if (m.bounds.min.y < min.y) 
		        min.y = m.bounds.min.y;
		    if (m.bounds.min.z < min.z) 
		        min.z = m.bounds.min.z;
		    if (m.bounds.max.x > max.x) 
		        max.x = m.bounds.max.x;
		    if (m.bounds.max.y > max.y) 
		        max.y = m.bounds.max.y;
		    if (m.bounds.max.z > max.z) 
		        max.z = m.bounds.max.z;
		}
		
		renderBound.SetMinMax(min, max);
		return renderBound;
	}
	#endregion
	
	#region Stud
	private void playStudParticleAnim()
	{
		Transform studParticle = GamesMaker.Instance.gameObject.transform.Find("Particles").gameObject.transform.Find("StudParticle");
		studParticle.position = GameState.Instance.itemPosition;
		studParticle.particleSystem.Play();
	}
	#endregion
	
	#region Piece Otgether Anim
	private void playPieceTogetherAnim()
	{
		Transform pieceTogether = GamesMaker.Instance.gameObject.transform.Find("Particles").gameObject.transform.Find("Piece_Together_Particles");
		pieceTogether.position = GameState.Instance.itemPosition;
		pieceTogether.particleSystem.Play();
	}
	#endregion
	
	#region Build Area Complete
	private void playBuildAreaCompleteAnim()
	{
		Transform areaComplete = GamesMaker.Instance.gameObject.transform.Find("Particles").gameObject.transform.Find("Piece_Together_Particles");
		areaComplete.position = GameState.Instance.itemPosition;
		areaComplete.particleSystem.Play();
	}
	#endregion

	#region Animation Trigger
	/// <summary>
	/// Looks the trigger up among the clone's children; only the first one found is enabled.
	/// </summary>
	private void EnableAnimationTrigger()
	{
		if (itemClone.GetComponentInChildren<AnimationTrigger>() != null)
		{
			itemClone.GetComponentInChildren<AnimationTrigger>().boxCollider.enabled = true;
			itemClone.GetComponentInChildren<AnimationTrigger>().bActive = true;
			itemClone.GetComponentInChildren<AnimationTrigger>().bParticlesActive = true;
		}
	}
	#endregion
	
	public void ActivateItemEndPoses()
	{
		foreach (ItemEndPose item in itemEndPoses)
			item.Activate();
		
		// Once done, clear out all the end poses.
		itemEndPoses = new ItemEndPose[0];
	}
}
