/*
 * Sets up the scene on Start: records itself as the static Instance, collects the Girl components
 * under "GameGirls", initialises each time of day, wraps every object tagged "BuildArea" in a
 * BuildArea, clears user content, shows the intro scene and switches to day. Delayed Invoke calls
 * then run Reset, play the intro sound, start the music and load the player avatar. Other members
 * enable or show build areas by item tag, place girls at animation locators, give the NPC girls
 * avatars and swap lighting, fog and skybox per time of day.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GamesMaker : MonoBehaviour
{
	public const string PLAYER_TAG = "PlayerGirl";
	public static GamesMaker Instance;
	/// <summary>
	/// Order matters: positions in this array serve as girl numbers for GameDataFacade.SpecialGirl
	/// and its star ratings.
	/// </summary>
	public static string[] GIRL_NAMES = new string[] { "Olivia", "Andrea", "Emma", "Mia", "Stephanie" };
	/// <summary>
	/// Read by the rating formula in GameDataFacade; 1 in the editor, 5 otherwise.
	/// </summary>
	public static int MIN_NUMBER_OF_BUILDS = Application.isEditor ? 1 : 5;
	
	public GameObject introScene;
	public BuildArea[] buildAreas;
	public BuildArea selectedBuildArea;
	[HideInInspector]
	public GameObject userCreatedContent;
	
	private Girl[] girls;
	public TimeOfDayData[] timesOfDay;
	private TimeOfDayData currTimeOfDayData;

	[HideInInspector]
	public bool hasPlacedDiving = false;

	static private Transform _currentLookat = null;

	void Start()
	{
		Instance = this;

		// create girls array
		List<Girl> girlList = new List<Girl>();
		Transform girlsParent = this.transform.Find("GameGirls");
		// Takes the first Girl found under each child, so the array follows the child order in the
		// hierarchy.
		for( int i = 0; i < girlsParent.childCount; i++ )
		{
			girlList.Add(girlsParent.GetChild(i).GetComponentInChildren<Girl>());
		}
		girls = girlList.ToArray();

		foreach (var tod in timesOfDay)
		{
			tod.Init();
		}

		// create build area array
		GameObject[] tempBuildAreas = GameObject.FindGameObjectsWithTag("BuildArea");
		buildAreas = new BuildArea[tempBuildAreas.Length];
		for (int i = 0; i < buildAreas.Length; ++i)
		{
			buildAreas[i] = new BuildArea(tempBuildAreas[i]);
		}

		// switch everything off
		Invoke("Reset", 0.0f);

		// Set up world
		ResetContent();

		introScene.SetActive(true);
		timeOfDay = TimeOfDay.DAY;

		Invoke("PlayIntroSound", 2.0f);
		Invoke("StartMusic", 3.0f);

		Facades<AudioFacade>.Instance.RegisterTick();

		// Deferred the same way, so the avatar loads after Start has returned.
		Invoke("LoadAvatar", 0);
	}

	private void LoadAvatar()
	{
		if ( Application.isEditor )
		{
			// In the editor a fixed save-data string is stored and loaded onto the player girl; if
			// also signed in, the avatar is loaded again from the same field.
			LegoAPI.Instance.xmlStringLoaded = "<save><avatar><v>1</v><id>unnamedTreeItem</id><name>Default</name><sc>0.3647059,0.2470588,0.09803922,1</sc><fc0>0.2156863,0.08627451,0.03921569,1</fc0><fc1>0.2352941,0.3568628,0.9843137,1</fc1><fc2>0.9647059,0.09019608,0.1019608,1</fc2><fm0>Face_Eyes1</fm0><fm1>Face_cheek1</fm1><fm2>Face_mouth2</fm2><h><v>1</v><id>hair9</id><MV>3</MV><BP>0</BP><meshID>9</meshID><IsL>False</IsL><IsNIS>False</IsNIS><IsV>True</IsV><IsO>False</IsO><c>1,0.9098039,0.8117647,1</c><l>prototypes.apparelItems.</l><ml>hairs.meshHair9</ml><matl>hairs.matHair9</matl></h><t><v>1</v><id>top</id><MV>0</MV><BP>1</BP><meshID>1</meshID><IsL>False</IsL><IsNIS>False</IsNIS><IsV>True</IsV><IsO>False</IsO><c>0.5372549,0.4196078,0.682353,1</c><l>prototypes.apparelItems.</l><ml>tops.meshTop1</ml><matl>tops.matTop172</matl></t><b><v>1</v><id>bottom22</id><MV>2</MV><BP>2</BP><meshID>7</meshID><IsL>False</IsL><IsNIS>False</IsNIS><IsV>True</IsV><IsO>False</IsO><c>0,0.4862745,0.682353,1</c><l>prototypes.apparelItems.</l><ml>bottoms.meshBottom7</ml><matl>bottoms.matBottom22</matl></b><s><v>1</v><id>shoes2</id><MV>2</MV><BP>3</BP><meshID>2</meshID><IsL>False</IsL><IsNIS>False</IsNIS><IsV>True</IsV><IsO>False</IsO><c>0.5607843,0.3333333,0.04705882,1</c><l>prototypes.apparelItems.</l><ml>shoes.meshShoes2</ml><matl>shoes.matShoes2</matl></s><f><v>1</v><id>face</id><MV>0</MV><BP>4</BP><meshID>1</meshID><IsL>False</IsL><IsNIS>False</IsNIS><IsV>True</IsV><IsO>False</IsO><c>0,0,0,0</c><l>prototypes.apparelItems.</l><ml>faces.meshFace1</ml><matl></matl></f><ha></ha></avatar><currentfriendid>2</currentfriendid><freestylepets>Cat,Poodle</freestylepets></save>";
			Facades<AvatarFacade>.Instance.LoadAvatar(LegoAPI.Instance.xmlStringLoaded, new SetAvatarOnGirl("Custom", PLAYER_TAG));
		}

		if ( LegoAPI.Instance.IsSignedIn )
		{
			Facades<AvatarFacade>.Instance.LoadAvatar(LegoAPI.Instance.xmlStringLoaded, new SetAvatarOnGirl("Custom", PLAYER_TAG));
		}
	}

	public void EnableBuildAreasWithItemType( GameObject refPrefab )
	{
		foreach( BuildArea buildArea in buildAreas )
		{
			// An area is enabled only if it accepts the prefab's tag and is still available; all
			// others are switched off.
			buildArea.enabled = buildArea.hasItem( refPrefab.tag ) && buildArea.available;
		}
	}
	
	public void DisableAllBuildAreas()
	{
		foreach( BuildArea buildArea in buildAreas )
		{
			buildArea.enabled = false;
		}
	}

	public bool enabledBuildAreasVisible
	{
		set
		{
			foreach (BuildArea buildArea in buildAreas)
			{
				// Setting false hides every area; setting true shows only the enabled ones.
				buildArea.visible = value && buildArea.enabled;
			}
		}
	}

	public bool IsThereAnAreaAvailableForItemType( string tag )
	{
		// Once a diving item has been placed, no area counts as available for that tag.
		if (tag == "ItemDiving" && hasPlacedDiving)
			return false;

		foreach( BuildArea buildArea in buildAreas )
		{
			if( buildArea.available && buildArea.hasItem( tag ) )
			{
				return true;
			}
		}
		
		return false;
	}

	public bool areThereBuildAreasAvailable
	{
		get
		{
			bool result = false;
			// The non-short-circuit | checks every slot's tag; the result is true if any slot type
			// still has a free area.
			foreach ( GameObject slotPrefab in this.mainMenuCarousel.slotPrefab )
			{
				result = result | IsThereAnAreaAvailableForItemType(slotPrefab.tag);
			}
			return result;
		}
	}

	public Carousel mainMenuCarousel
	{
		get
		{
			// Found by name on each access, not cached.
			return GameObject.Find("CarouselMainMenu").transform.FindChild("Carousel").GetComponent<Carousel>();
		}
	}

	public string prefabToScreenName( GameObject refPrefab )
	{
		switch( refPrefab.tag )
		{
		case "ItemBar":
			return "Carousel Screen Bar Stage 1";

		case "ItemDiving":
			return "Carousel Screen Diving Stage 1";

		case "ItemJacuzzi":
			return "Carousel Screen Jacuzzi Stage 1";

		case "ItemShower":
			return "Carousel Screen Shower Stage 1";

		case "ItemSunbed":
			return "Carousel Screen Sunbed Stage 1";

		case "ItemTable":
			return "Carousel Screen Table Stage 1";

		case "ItemToilet":
			return "Carousel Screen Toilet Stage 1";

		case "ItemBonus":
			return "Carousel Screen Bonus";
		}

		// Any tag not listed maps to an empty string.
		return string.Empty;
	}

	static public Transform currentLookat
	{
		get
		{
			return _currentLookat;
		}

	}

	public void PositionGirls(AnimLocatorList locatorList)
	{
		PositionGirls(locatorList.animLocators);
	}
	public void PositionGirls(AnimLocator[] locators)
	{
		if (locators == null)
		{
			return;
		}

		foreach (AnimLocator animLocator in locators)
		{
			// Moves the character's parent, not the character itself, onto the locator.
			animLocator.character.transform.parent.position = animLocator.transform.position;
			animLocator.character.transform.parent.rotation = animLocator.transform.rotation;
			string animation = animLocator.animation;
			if( animation == null || animation == "random" )
			{
				// A null or "random" animation picks one of Girl.idleAnims at random; randomTime
				// starts playback at a random value between 0 and 1 instead of 0.
				animation = Girl.idleAnims[ UnityEngine.Random.Range( 0, Girl.idleAnims.Length ) ];
			}
			animLocator.character.playAnimation( animation, animLocator.randomTime ? UnityEngine.Random.value : 0 );
		}
	}

	public void PositionGirls( String szLocator )
	{
		AnimLocatorList locatorList = this.gameObject.transform.Find(szLocator).GetComponent<AnimLocatorList>();
		if (locatorList)
		{
			PositionGirls(locatorList.animLocators);
		}
	}
	
	public void GirlsVisible(System.Boolean visible, bool apartFromLast = false)
	{
		Transform girlsTransform = this.transform.Find("GameGirls");
		foreach (Transform tr in girlsTransform)
		{
			// With apartFromLast set, the child named Girl_Npc5 is left as it is.
			if ( !apartFromLast || tr.name != "Girl_Npc5" )
			{
				tr.transform.gameObject.SetActive(visible);
				
				Transform ninaTransform = tr.transform.Find("nina_prefab");
				if (visible && ninaTransform.animation)
					ninaTransform.animation.Play();
			}
		}
	}
	
	public Girl GetGirl(string name)
	{
		foreach (Girl girl in girls)
		{
			if (girl.transform.parent.name == name)
				return girl;
		}
		return null;
	}
	
	public Girl GetNpc(int num)
	{
		// NPCs are found by parent name, so num 3 looks up "Girl_Npc3"; null if absent.
		return GetGirl("Girl_Npc" + num);
	}

	public Girl player
	{
		get
		{
			return GetGirl("Girl_Player");
		}
	}

	public void SetGirlAvatars( string partyGirl = null )
	{
		int count = 0;
		// Hands GIRL_NAMES out in order to Npc1 to Npc5, skipping the party girl's name. With the
		// party girl at index 1: Npc1 gets 0, the match bumps count to 2 for Npc2, then 3 and 4,
		// and Npc5 gets 5 % 5 = 0.
		for (int i = 0; i < 5; ++i)
		{
			if (GIRL_NAMES[count % GIRL_NAMES.Length] == partyGirl)
				++count;
			GetNpc(i + 1).SetAvatar(GIRL_NAMES[count % GIRL_NAMES.Length]);
			++count;
		}
		if (partyGirl != null)
		{
			// Npc5 is then overwritten, so it always carries the party girl when one is given.
			GetNpc(5).SetAvatar(partyGirl);
		}
	}
	
	private TimeOfDayData GetTimeOfDayData( TimeOfDay timeOfDay )
	{
		foreach( TimeOfDayData tod in timesOfDay )
		{
			if( tod.timeOfDay == timeOfDay ) return tod;
		}
		
		return null;
	}
	
	public TimeOfDay timeOfDay
	{
		set
		{
			if( currTimeOfDayData != null )
			{
				// The previous period's objects are switched off before the new one's are enabled.
				currTimeOfDayData.objectsEnabled = false;
			}
			currTimeOfDayData = GetTimeOfDayData(value);
			currTimeOfDayData.objectsEnabled = true;

			LightmapData[] newlightmaps = LightmapSettings.lightmaps;
			// Only the first lightmap's far texture is swapped, and the edited array is assigned
			// back so the change takes effect.
			newlightmaps[0].lightmapFar = currTimeOfDayData.lightmap;
			LightmapSettings.lightmaps = newlightmaps;
			RenderSettings.fogColor = currTimeOfDayData.fogColor;
			RenderSettings.fogEndDistance = currTimeOfDayData.fogDistance;
			RenderSettings.ambientLight = currTimeOfDayData.ambientLight;
			LightmapSettings.lightProbes = currTimeOfDayData.lightProbes;
			RenderSettings.skybox = currTimeOfDayData.skybox;
		}
	}
	
	public void Reset()
	{
		foreach( BuildArea buildArea in buildAreas )
		{
			// Reset makes every area available and hidden, clears the build count and special-item
			// flag, puts the girls on the main-menu locators with default avatars and allows
			// diving again.
			buildArea.available = true;
		}
		enabledBuildAreasVisible = false;
		GameState.Instance.ResetBuildCount();
		GameState.Instance.hasBuiltSpecialItem = false;
		PositionGirls("Locators/MainMenu");
		SetGirlAvatars( null );
		hasPlacedDiving = false;
	}

	public void ResetContent()
	{
		// Replaces the container with a fresh empty "UserCreatedContent" object to parent newly
		// built content.
		Destroy(userCreatedContent);
		userCreatedContent = new GameObject("UserCreatedContent");
	}
	
	private void PlayIntroSound()
	{
		Facades<AudioFacade>.Instance.PlaySound( "game_start", 1.0f );
	}
	
	private void StartMusic()
	{
		Facades<AudioFacade>.Instance.StartMusic( "music_menu", 0.1f, 1.0f, false );
	}

	public bool allDivingBoardsVisible
	{
		set
		{
			foreach (GameObject divingContainer in GameObject.FindGameObjectsWithTag("DivingContainer"))
			{
				// Only MeshRenderers are toggled, so the diving objects stay active.
				foreach (MeshRenderer mr in divingContainer.GetComponentsInChildren<MeshRenderer>())
				{
					mr.enabled = value;
				}
			}
		}
	}

	public void HideDivingBoards()
	{
			allDivingBoardsVisible = false;
	}

	public BuildArea GetBuildArea(string name)
	{
		foreach (BuildArea buildArea in buildAreas)
		{
			// The first area with a matching name wins; null when none matches.
			if (buildArea.name == name)
			{
				return buildArea;
			}
		}
		return null;
	}
}
