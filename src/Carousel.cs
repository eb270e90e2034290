/*
 * Shows a set of prefabs as a ring of instances on a turning wheel in front of the camera named
 * "CarouselCamera". The wheel turns so the selected index comes round, and the whole ring slides
 * in from above or out to above. Start places the parent, builds a "wheel" child and calls
 * InitItemsList, which puts each instance under its own anchor on that wheel. Update then eases
 * the wheel angle, each anchor's tilt, sway and zoom, and the carousel position toward targetPos.
 * Show and Hide only set the start and the target of that slide.
 */
using System.Collections.Generic;
using UnityEngine;

public class Carousel : MonoBehaviour
{
	public bool isMainMenu;
	
	public enum EItemMovement
	{
		NONE,
		SWAY,
		ROTATE
	}
	/// <summary>
	/// Also reused as the SmoothDamp time for the wheel and the zoom, and as the 0.1 distance at
	/// which the slide stops.
	/// </summary>
	private const float MOVEMENT_CYCLES_PER_SECOND = 0.1f;
	/// <summary>
	/// Also reused as the upward offset of the carousel from the camera, and as the size in units
	/// that each item's largest bound is scaled to.
	/// </summary>
	private const float MOVEMENT_RANGE = 10f;
	private const float HIDDEN_POS = 35f;
	private const float SLIDE_TIME = 0.4f;
	private const float ZOOMED_SCALE = 1.2f;
	
	#region Public Variables
	public GameObject[] slotPrefab;
	public Vector3 itemsRotation;
	public float radius = 1f;
	public EItemMovement itemMovement = EItemMovement.SWAY;
	public bool selectedItemRolledOver;
	public bool startHidden;
	#endregion
	
	#region Private Variables
	List<GameObject> itemAnchors = new List<GameObject>();
	List<GameObject> currentItems;
	/// <summary>
	/// One velocity per item, kept across frames because SmoothDamp updates it by ref and Vector3
	/// is a value type.
	/// </summary>
	List<Vector3> expandVels = new List<Vector3>();
	int _selectedIndex;
	float rotVel;
	bool _visible = true;
	GameObject wheel;
	Vector3 initPos;
	Vector3 hiddenPos;
	Vector3 targetPos;
	Vector3 moveVel;
	bool doSnapRotation;
	/// <summary>
	/// Static, so one camera lookup is shared by every carousel.
	/// </summary>
	static Transform carouselCam;
	#endregion
	void Start()
	{
		// Overrides the inspector values, so every carousel begins hidden on a 30-unit ring tilted
		// 20 degrees.
		startHidden = true;
		radius = 30;
		itemsRotation = Vector3.right * 20f;
		if ( !carouselCam ) {
			carouselCam = GameObject.Find("CarouselCamera").transform;
		}
		// Places the parent 50 units ahead of the camera and 10 above it, facing the same way.
		transform.parent.position = carouselCam.position + carouselCam.forward * 50f + carouselCam.up * Carousel.MOVEMENT_RANGE;
		transform.parent.rotation = carouselCam.rotation;
		transform.eulerAngles = Vector3.right * -20;
		
		initPos = transform.position;
		hiddenPos = initPos + Vector3.up * HIDDEN_POS;
		wheel = new GameObject("wheel");
		wheel.transform.parent = transform;
		wheel.transform.localPosition = Vector3.zero;
		wheel.transform.localEulerAngles = Vector3.zero;
		InitItemsList(slotPrefab);
		if ( startHidden ) {
			// Setting visible to false deactivates the GameObject, so Update does not run until
			// Show.
			transform.position = targetPos = hiddenPos;
			visible = false;
		} else {
			transform.position = targetPos = initPos;
		}
	}
	
	public void InitItemsList(GameObject[] items)
	{
		// Destroying each old anchor also removes the item instance parented under it.
		foreach ( var go in itemAnchors ) {
			GameObject.Destroy(go);
		}
		itemAnchors = new List<GameObject>();
		currentItems = new List<GameObject>();
		expandVels = new List<Vector3>();
		var offsetRadians = Mathf.PI*2f/items.Length;
		for ( var i = 0; i < items.Length; i++ ) {
			expandVels.Add(Vector3.one);
			var g = (GameObject)GameObject.Instantiate(items[i]);
			currentItems.Add(g);
			moveToLayer(g.transform, "Carousel");
			var anchor = new GameObject(string.Format("Anchor {0}", i));
			itemAnchors.Add(anchor);
			anchor.transform.parent = wheel.transform;
			// Item i sits at angle i times 360/n on the ring; with 4 items and radius 30, item 0
			// is at (0,0,-30) and item 1 at (30,0,0).
			anchor.transform.localPosition = -Vector3.forward * radius * Mathf.Cos(i*offsetRadians)
				+ Vector3.right * radius * Mathf.Sin(i*offsetRadians);
			g.transform.parent = anchor.transform;
			var b = GetRenderBounds(g);
			// Scales the item so the largest side of its rendered bounds becomes 10 units; an item
			// whose largest side is 2 units gets scale 5.
			g.transform.localScale = Carousel.MOVEMENT_RANGE * Vector3.one / Mathf.Max(new[] { b.size.x, b.size.y, b.size.z });
			g.transform.localPosition = Vector3.zero;
			b = GetRenderBounds(g);
			// Shifts the instance by its bounds-center offset, so the visible mesh, not the pivot,
			// is centered on the anchor.
			g.transform.position -= b.center - g.transform.position;
		}
	}
	
	void Update()
	{
		if ( !visible ) {
			return;
		}
		// With 4 items and index 3 the wheel aims for 270 degrees; SmoothDampAngle takes the
		// shorter way round.
		var targetRotation = selectedIndex * (360f / currentItems.Count);
		var rot = Mathf.SmoothDampAngle(wheel.transform.localEulerAngles.y, targetRotation, ref rotVel, Carousel.MOVEMENT_CYCLES_PER_SECOND, 999f, Time.deltaTime);
		if ( doSnapRotation ) {
			doSnapRotation = false;
			rot = targetRotation;
		}
		wheel.transform.localEulerAngles = Vector3.up * rot;
		
		for ( var i = 0; i < itemAnchors.Count; i++ ) {
			// Sets world angles each frame, cancelling the carousel's yaw so items keep one facing
			// while the wheel turns, then adds the tilt and the sway or spin.
			itemAnchors[i].transform.eulerAngles = Vector3.up * (-transform.eulerAngles.y + 180f) 
				+ itemsRotation + GetMovementRotation((float)i/currentItems.Count);
			
			// Only the selected item grows to 1.2 while selectedItemRolledOver is set; the others
			// ease back to 1.
			var cTargetScale = Vector3.one * (selectedItemRolledOver && i == selectedIndex ? Carousel.ZOOMED_SCALE : 1f);
			var cVel = expandVels[i];
			var cScale = Vector3.SmoothDamp(itemAnchors[i].transform.lossyScale, cTargetScale, 
				ref cVel, Carousel.MOVEMENT_CYCLES_PER_SECOND, 999f, Time.deltaTime);
			expandVels[i] = cVel;
			itemAnchors[i].transform.localScale = cScale;
		}
		
		if ( Vector3.Distance(transform.position, targetPos) > Carousel.MOVEMENT_CYCLES_PER_SECOND ) {
			transform.position = Vector3.SmoothDamp(transform.position, targetPos, ref moveVel, Carousel.SLIDE_TIME, 999f, Time.deltaTime);
		}
		// Hide only starts the slide. The GameObject is deactivated here once the slide to hiddenPos
		// is within 0.1 of it.
		visible = targetPos != hiddenPos || Vector3.Distance(transform.position, hiddenPos) > Carousel.MOVEMENT_CYCLES_PER_SECOND;
	}
	
	public void Show()
	{
		if ( visible ) {
			return;
		}
		transform.position = hiddenPos;
		targetPos = initPos;
		visible = true;
		GameCam.Instance.Blur();
	}
	
	public void Hide()
	{
		if ( !visible ) {
			return;
		}
		// Jumps to initPos and aims at hiddenPos; visible stays true during the slide, so a Show
		// in that time returns early.
		transform.position = initPos;
		targetPos = hiddenPos;
		if ( GameCam.Instance ) {
			GameCam.Instance.Unblur();
		}
	}
	
	/// <summary>
	/// Calls SetActive only when the value actually changes.
	/// </summary>
	bool visible { get { return _visible; } set { if ( _visible != value ) { 
		_visible = value; gameObject.SetActive(_visible); } } }
	
	/// <summary>
	/// Returns the prefab from slotPrefab, not the instance on the wheel.
	/// </summary>
	public GameObject selectedItem { get { return slotPrefab[selectedIndex]; } }
	
	/// <summary>
	/// Recurses, so every descendant moves to the layer.
	/// </summary>
	void moveToLayer(Transform root, string layer)
	{
		root.gameObject.layer = LayerMask.NameToLayer(layer);
		
		foreach ( Transform child in root ) {
			moveToLayer(child, layer);
		}
	}
	
	public Transform GetCloneOfSelectedItem()
	{
		ResetScale();
		// The clone takes the prefab's own stored position and rotation.
		return ((GameObject)Instantiate(selectedItem, selectedItem.transform.position, 
			selectedItem.transform.rotation)).transform;
	}
	
	public void ResetScale()
	{
		selectedItem.transform.localScale = Vector3.one;
	}
	
	Vector3 GetMovementRotation(float t)
	{
		switch ( itemMovement )
		{
		case EItemMovement.ROTATE:
			// Spins every item in the same phase at 90 degrees per second.
			return Vector3.up * Time.time * 90f;
		case EItemMovement.SWAY:
			// Swings plus or minus 10 degrees with a 10-second period; t = i/n staggers the items,
			// so with 4 items, item 1 runs a quarter cycle ahead.
			return Vector3.up * Mathf.Sin((Time.time * Carousel.MOVEMENT_CYCLES_PER_SECOND + t) * 2f*Mathf.PI) * Carousel.MOVEMENT_RANGE;
		}
		return Vector3.zero;
	}
	
	public int selectedIndex {
		get { return _selectedIndex; }
		set {
			// C# % keeps the sign, so with 5 items -1 gives -1 and is then raised to 4, while 7
			// gives 2.
			_selectedIndex = value % currentItems.Count;
			if ( _selectedIndex < 0 ) {
				_selectedIndex += currentItems.Count;
			}
		}
	}
	
	void SetListVisible(List<GameObject> items, bool isVisible)
	{
		if ( items != null ) {
			foreach ( var g in items ) {
				SetItemVisible(g, isVisible);
			}
		}
	}
	
	void SetItemVisible(GameObject item, bool isVisible)
	{
		foreach ( var renderer in item.transform.GetComponentsInChildren<MeshRenderer>() ) {
			renderer.enabled = isVisible;
		}
	}
	
	/// <summary>
	/// Unions the world-space bounds of the MeshRenderers under item, skipping any tagged
	/// NotRenderBound, by tracking the minimum and maximum on each axis.
	/// </summary>
	Bounds GetRenderBounds(GameObject item)
	{
		Bounds _bounds = new Bounds();
		var _minBounds = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
		var _maxBounds = new Vector3(float.MinValue, float.MinValue, float.MinValue);
		foreach ( var renderer in item.transform.GetComponentsInChildren<MeshRenderer>() ) {
			if(renderer.gameObject.tag == "NotRenderBound"){
				continue;
			}
			if ( renderer.bounds.min.x < _minBounds.x ) {
				_minBounds.x = renderer.bounds.min.x;
			}
			
			if ( renderer.bounds.min.y < _minBounds.y ) {
				_minBounds.y = renderer.bounds.min.y;
			}
			
			if ( renderer.bounds.min.z < _minBounds.z ) {
				_minBounds.z = renderer.bounds.min.z;
			}
			
			if ( renderer.bounds.max.x > _maxBounds.x ) {
				_maxBounds.x = renderer.bounds.max.x;
			}
			
			if ( renderer.bounds.max.y > _maxBounds.y ) {
				_maxBounds.y = renderer.bounds.max.y;
			}
			
			if ( renderer.bounds.max.z > _maxBounds.z ) {
				_maxBounds.z = renderer.bounds.max.z;
			}
			
		}
		_bounds.SetMinMax(_minBounds, _maxBounds);
		return _bounds;
	}
}
