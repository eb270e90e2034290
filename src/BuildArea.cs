using UnityEngine;

/// <summary>
/// Wraps a build area object. The object must contain "Hotspot/Hotspot" and an ItemList.
/// </summary>
public class BuildArea
{
	public GameObject hotspot;							// reference to the hotspot for the build area
	public HotspotParameters hotspotParameters;			// the parameters for this build area
	private ItemList itemList;							// list of items
	
	public Transform buildStage1CamPos;					// camera position for the initial build stage
	public Transform buildStage2CamPos;					// camera position for the second build stage
	public Transform buildStage3CamPos;					// camera position for the third build stage
	public Transform buildCompleteCamPos;				// camera position for when the build is complete
	
	private bool _enabled;								// is the build area active
	public bool available = true;						// is this build area currently available for build
	private bool _hoveredOver = true;					// is the mouse currently over the build area
	
	public AnimLocator[] animLocators;					// local variable to hold the children animation locators for this area (to set character position in area)
	private ParticleEmitter[] particleEmitters;			// particle emitters associated with the build area (an unavailable area doesn't have these)
	
	public string name;						// Name of the build area (i.e. Car To Buggy 1, etc.)
	public bool hasSetStage1CamPos = false;				// An internal field for the game to note if the camera has been set to the starting position
	
	//**************************
	// Constructor
	//**************************
	public BuildArea(GameObject gameObject)
	{
		this.name = gameObject.name;
		
		// find the hotspot object
		hotspot= (gameObject.transform.Find("Hotspot/Hotspot").gameObject);
		
		//create GameObject to hold camera position
		buildStage1CamPos = new GameObject("CamPosBuildStage1").transform;
		// Stage 1 has no child in the prefab. It is created here and positioned later, and
		// hasSetStage1CamPos records whether that has happened.
		buildStage1CamPos.parent = gameObject.transform.Find("Hotspot").transform;
		
		// get the other camera positions from the prefab
		buildStage2CamPos = gameObject.transform.Find("Hotspot/CamPosBuildStage2");
		buildStage3CamPos = gameObject.transform.Find("Hotspot/CamPosBuildStage3");
		buildCompleteCamPos = gameObject.transform.Find("Hotspot/CamPosBuildComplete");
		
		// gets the animation locators and hotspot parameters
		animLocators = gameObject.transform.GetComponentsInChildren<AnimLocator>();
		hotspotParameters = gameObject.GetComponentInChildren<HotspotParameters>();
		
		// get the item list
		itemList = gameObject.GetComponentInChildren<ItemList>();
		
		// create the active emitters for available build areas
		GameObject ae = (GameObject)Object.Instantiate(Resources.Load("Available_Hotspot_Particles"));
		// Puts the particles at the hotspot's origin.
		ae.transform.parent = hotspot.transform;
		ae.transform.localPosition = Vector3.zero;
		particleEmitters = ae.GetComponentsInChildren<ParticleEmitter>();
		
		// _hoveredOver starts true so this assignment passes the no-change check, stopping the
		// emitters and setting the normal material.
		hoveredOver = false;
		visible = false;
		
		// Cameras inside the area object are removed at once, so they never render.
		foreach(Camera c in gameObject.GetComponentsInChildren<Camera>())
			Object.DestroyImmediate(c);
	}
	
	//**************************
	// Getters and Setters
	//**************************
	public bool enabled
	{
		get { return _enabled; }
		
		set
		{
			this._enabled = value;
		}
	}
	
	public bool hasItem(string tag)
	{
		// Throws if the area has no ItemList child.
		return itemList.itemTags.Contains(tag);
	}
	
	public bool hoveredOver 
	{
		set
		{
			if(value == this._hoveredOver) return;					// no change do nothing
			
			this._hoveredOver = value;
			
			foreach(ParticleEmitter emitter in particleEmitters)
				emitter.emit = value;
			
			hotspot.renderer.material = (Material)Resources.Load(value ? "Mat_Hotspot_Over" : "Mat_Hotspot");
			
		}
	}
	
	public bool animEnabled 
	{
		set 
		{
			if(value)
			{
				hotspot.animation.Play();
				hotspot.animation[hotspot.animation.clip.name].normalizedTime = 0;
			}
			else
			{
				hotspot.animation.Stop();
				hotspot.renderer.material.color = new Color(hotspot.renderer.material.color.r, hotspot.renderer.material.color.g, hotspot.renderer.material.color.b, 1);
			}
		}
			
	}
	
	/// <summary>
	/// Hiding the hotspot also clears the hover state and restarts its animation.
	/// </summary>
	public bool visible 
	{
		set
		{
			this.hotspot.SetActive(value);
			
			if(!value)
			{
				this.hoveredOver = false;
				this.animEnabled = true;
			}
		}
		
	}
}
