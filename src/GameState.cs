using UnityEngine;

/// <summary>
/// The state of the build in progress: the mode, the links to follow, the chosen prefab, where it
/// goes, what was built per mode and how many builds this party has.
/// </summary>
public class GameState : MonoBehaviour
{
	public enum Mode
	{
		FreePlay,
		Stage1,
		Stage2,
		Stage3,
		Bonus
	}

	public static GameState Instance;

	public Mode mode = Mode.FreePlay;
	public string next = "Null";
	public string buildPhaseCompleteScreen = "Null";
	public GameObject refPrefab;
	public GameObject container;
	public GameObject[] builtItems = new GameObject[5];
	public Vector3 itemPosition;
	public bool hasBuiltSpecialItem;
	public int buildCount;

	private void Awake()
	{
		Instance = this;
	}

	public void ResetBuildCount()
	{
		buildCount = 0;
	}

	/// <summary>Shows one tick per build stage already done.</summary>
	public void UpdateBreadcrumbs(GUIEd_Object[] tick)
	{
		int done = mode >= Mode.Stage1 && mode <= Mode.Stage3 ? (int)mode - (int)Mode.Stage1 : 0;
		for (int i = 0; i < tick.Length; i++)
			tick[i]._object.visible = i < done;
	}
}

/// <summary>
/// A placeable item: its models are shown or hidden together.
/// </summary>
public class PartyItem : MonoBehaviour
{
	public MeshRenderer[] models = new MeshRenderer[0];
	public GameObject particles;

	public bool visible
	{
		get { return models.Length > 0 && models[0].enabled; }
		set
		{
			foreach (MeshRenderer model in models)
				model.enabled = value;
		}
	}
}

public class ItemSpawner : MonoBehaviour
{
	public PartyItem parlourItem;
}

public class ItemList : MonoBehaviour
{
	public System.Collections.Generic.List<string> itemTags = new System.Collections.Generic.List<string>();
}

/// <summary>
/// On a build area's hotspot: how items face there. While the player chooses where to build, the
/// hotspot lights up under the mouse, and a click builds there.
/// </summary>
public class HotspotParameters : MonoBehaviour
{
	public float objectOrientation;

	private BuildArea area { get { return GamesMaker.Instance.GetBuildArea(transform.parent.parent.name); } }

	private void OnMouseEnter()
	{
		area.hoveredOver = true;
	}

	private void OnMouseExit()
	{
		area.hoveredOver = false;
	}

	private void OnMouseDown()
	{
		if (Facades<FlowFacade>.Instance.CurrentLocation != "BuildAreaScreen" || !area.enabled)
			return;
		GamesMaker.Instance.selectedBuildArea = area;
		GameState.Instance.container = new GameObject("Container");
		GameState.Instance.container.transform.parent = GamesMaker.Instance.userCreatedContent.transform;
		GameState.Instance.container.tag = GameState.Instance.refPrefab.tag == "ItemDiving" ? "DivingContainer" : null;
		GameState.Instance.itemPosition = transform.position;
		Facades<FlowFacade>.Instance.FollowLink(GamesMaker.Instance.prefabToScreenName(GameState.Instance.refPrefab));
	}
}

/// <summary>
/// A part of a built item that takes its final pose once the build is done.
/// </summary>
public class ItemEndPose : MonoBehaviour
{
	public bool activated;

	public void Activate()
	{
		activated = true;
		if (animation != null)
			animation.Play();
	}
}

/// <summary>
/// Registers its object with GameItemFacade by name, and plays its animations for it.
/// </summary>
public class RegisterGameItem : MonoBehaviour
{
	private OnAnimationComplete _onComplete;
	private string _clip;

	private void Start()
	{
		Facades<GameItemFacade>.Instance[name] = this;
	}

	/// <summary>Calls onComplete once the clip has ended.</summary>
	public void PlayAnimation(string clip, OnAnimationComplete onComplete, float crossfadeTime, float speed)
	{
		if (!animation.Play(clip))
			return;
		animation[clip].speed = speed;
		_clip = clip;
		_onComplete = onComplete;
	}

	public void SetAnimTime(float time)
	{
		foreach (AnimationState state in animation)
			if (state.enabled)
				state.time = time;
	}

	private void Update()
	{
		if (_onComplete == null || animation.IsPlaying(_clip))
			return;
		OnAnimationComplete onComplete = _onComplete;
		_onComplete = null;
		onComplete();
	}
}

/// <summary>
/// The camera's depth-of-field effect; only its blur is driven from code.
/// </summary>
public class TiltShift : MonoBehaviour
{
	public float maxBlurSpread;
}

/// <summary>
/// Keeps its object when a new scene loads; there is one scene, so it has nothing to do.
/// </summary>
public class DontDestroyOnLoad : MonoBehaviour
{
}
