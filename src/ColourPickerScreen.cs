/*
 * Lets the player recolour the item being placed. Each colour button's name is parsed from index 4
 * on as a 1-based slot into twenty preset colours, and the chosen colour is written to every
 * _SkinColor material on PlacementScreen's item clone. Next finishes the build when in stage
 * three, then follows the build-phase-complete link; Back clears PlacementScreen's end poses and
 * goes back.
 */
using UnityEngine;

public class ColourPickerScreen : MonoBehaviour
{
    public GUIEd_Object[] tick;
    
    public static ColourPickerScreen Instance;
    public GUIEd_Object cashTotal;
    
    private State state = State.Idle;
    
    //-----------
    
    Color[] colours = new Color[] {
        ColorNeuron.HashToColor("E42B16"),
        ColorNeuron.HashToColor("AC0712"),
        ColorNeuron.HashToColor("F5AE20"),
        ColorNeuron.HashToColor("F2A146"),
        ColorNeuron.HashToColor("FEE66A"),
        ColorNeuron.HashToColor("FEDC00"),
        ColorNeuron.HashToColor("C2CE00"),
        ColorNeuron.HashToColor("55A93A"),
        
        ColorNeuron.HashToColor("D1EBEB"),
        ColorNeuron.HashToColor("58C4DE"),
        ColorNeuron.HashToColor("61A0D7"),
        ColorNeuron.HashToColor("002954"),
        ColorNeuron.HashToColor("987DBA"),
        ColorNeuron.HashToColor("4C2584"),
        ColorNeuron.HashToColor("F2B8D5"),
        ColorNeuron.HashToColor("E682B4"),
        
        ColorNeuron.HashToColor("BD0A89"),
        ColorNeuron.HashToColor("5E3009"),
        ColorNeuron.HashToColor("F1F1F2"),
        ColorNeuron.HashToColor("404040"),
    };

    void Start()
    {
        Instance = this;
    }
	
	void Update()
	{
        if (Facades<FlowFacade>.Instance == null)
			return;
		
        if (Facades<FlowFacade>.Instance.CurrentLocation != "ColourPickerScreen")
            return;
			
		// Waiting ends on any left click and Finished drops back to Idle; the state drives nothing
		// else here.
		switch(state)
		{
			case State.Idle: break;
			case State.Waiting:
            {
                if(Input.GetMouseButtonDown(0))
                {
                    state = State.Finished;
                }
            }
            break;
			case State.Finished: {
				state = State.Idle;
			} break;
        }	
    }

    #region location callbacks

    public void OnLocationChange(string[] args)
	{
        Debug.Log("Link followed from " + args[0] + " to " + args[1]);
        //hide iconTaskBar in bonus mode
        gameObject.transform.Find("iconTaskBar").gameObject.SetActive(!(GameState.Instance.mode == GameState.Mode.Bonus));
        GameState.Instance.UpdateBreadcrumbs(tick);
        state = State.Waiting;
	}
    #endregion
		
	public void BackPressed()
	{
        PlacementScreen.Instance.itemEndPoses = null;
        Screens.Instance.GoBack();
    }
    
    public void NextPressed()
	{
        // the third stage finishes the build
        if (GameState.Instance.mode == GameState.Mode.Stage3)
        {
            // buildCount is later sent with the Party metric, and the build area is marked
            // unavailable.
            GameState.Instance.buildCount++;
            GamesMaker.Instance.selectedBuildArea.available = false;
            // |= keeps hasPlacedDiving true once any diving item has been built.
            GamesMaker.Instance.hasPlacedDiving |= GameState.Instance.refPrefab.tag == "ItemDiving";
            PlacementScreen.Instance.ActivateItemEndPoses();
        }
        Screens.Instance.FollowLink(GameState.Instance.buildPhaseCompleteScreen);
	}

    private void ColourSelected(GUIEd_Object button)
	{
        // A name like "Col_7" gives "7", and so entry 6; a name without a number from index 4
        // throws.
        int index = int.Parse(button.gameObject.name.Substring(4));
        this.itemColour = colours[index - 1];
        Facades<AudioFacade>.Instance.PlaySound("button_rollover");
	}

    Color itemColour
	{
        get
        {
            // The getter returns the first _SkinColor found, or black when there is none; the
            // setter writes every match. Renderer.materials gives per-renderer instances, so only
            // this clone changes.
            foreach (MeshRenderer renderer in  PlacementScreen.Instance.itemClone.GetComponentsInChildren<MeshRenderer>())
            {
                foreach (Material mtl in renderer.materials)
                {
                    if (mtl.HasProperty("_SkinColor"))
                    {
                        return mtl.GetColor("_SkinColor");
                    }
                }
            }
            return Color.black;
        }

        set
        {
            foreach (MeshRenderer renderer in PlacementScreen.Instance.itemClone.GetComponentsInChildren<MeshRenderer>())
            {
                foreach (Material mtl in renderer.materials)
                {
                    if (mtl.HasProperty("_SkinColor"))
                    {
                        mtl.SetColor("_SkinColor", value);
                    }
                }
            }
        }
        
    }

    enum State
    {
        Idle,
        Waiting,
        Finished
    }

}
