/*
 * Builds in code the objects a loaded scene would hold, then closes the load. Build resets the
 * engine and flags it as loading, adds the resources, boot objects and camera, then fills in the
 * games maker, the build areas and the screens, and ends with Engine.EndLoad. Two static fields,
 * reset by Build, are shared by every GUI element: _cell hands out a distinct 60 by 16 pixel cell
 * on a 16-column grid, and _absolute keeps each element's cell so a child's rect is stored as an
 * offset from its parent. A GUI parent must therefore be made before its children, and screen
 * fields pre-set before Wire are left alone.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using TorroNor;

/// <summary>
/// The host's part: the objects that the game's scene would hold, made in code with blank art.
/// GUI elements get a cell of their own on the screen, so that each can be pointed at.
/// </summary>
public static class Scene
{
	/// <summary>
	/// The three item types; each gets a type prefab and three stage carousels of three designs.
	/// </summary>
	public static readonly string[] Types = { "Bar", "Diving", "Jacuzzi" };
	static readonly string[] Designs = { "A", "B", "C" };

	/// <summary>
	/// Index of the next free GUI cell; it keeps counting across all screens.
	/// </summary>
	static int _cell;
	/// <summary>
	/// Absolute cell of each element made by Gui, looked up when a child of it is made.
	/// </summary>
	static Dictionary<GUIEd_Object, Rect> _absolute = new Dictionary<GUIEd_Object, Rect>();

	/// <summary>Makes the scene and wakes it, as loading the scene would.</summary>
	public static void Build()
	{
		Engine.Reset();
		// Zeroed so that a second Build starts the grid at the top left again with no old
		// elements.
		_cell = 0;
		_absolute.Clear();
		// Set before any object is made, and followed by Engine.EndLoad once the whole scene
		// exists.
		Engine.loading = true;
		LightmapSettings.lightmaps = new LightmapData[] { new LightmapData() };
		Resources.Add("Mat_Hotspot", new Material(Shader.Find("Hotspot")) { name = "Mat_Hotspot" });
		Resources.Add("Mat_Hotspot_Over", new Material(Shader.Find("Hotspot")) { name = "Mat_Hotspot_Over" });
		GameObject particles = new GameObject("Available_Hotspot_Particles");
		Object("Emitter", particles.transform).AddComponent<ParticleEmitter>();
		Resources.Add("Available_Hotspot_Particles", particles);

		GameObject boot = Object("Boot");
		boot.AddComponent<FriendsApplicationBinder>();
		boot.AddComponent<TorroNorBehaviour>();
		boot.AddComponent<FlowLoader>();
		boot.AddComponent<FriendsSceneInitialise>();
		Object("Game Scene Loader").AddComponent<SendSignalsByCode>();
		Object("GameState").AddComponent<GameState>();

		// Tagged MainCamera; the three clips are given lengths of 3, 2 and 4 seconds.
		GameObject cam = Object("Main Camera", null, "MainCamera");
		cam.transform.position = new Vector3(0, 10, -30);
		cam.AddComponent<Camera>();
		Animation camAnimation = cam.AddComponent<Animation>();
		Clip(camAnimation, "CameraPan", 3);
		Clip(camAnimation, "MainCarouselCamera", 2);
		Clip(camAnimation, "CameraPartyPan", 4);
		cam.AddComponent<RegisterGameItem>();
		cam.AddComponent<TiltShift>();
		cam.AddComponent<GameCam>();
		Object("CarouselCamera").transform.position = new Vector3(0, 100, 0);
		// The Day and Night tags match the objectsTag values given to the two times of day.
		Object("Sun", null, "Day");
		Object("Moon", null, "Night");

		BuildGamesMaker();
		BuildAreas();
		BuildScreens();
		Engine.EndLoad();
	}

	#region scene objects

	static void BuildGamesMaker()
	{
		GameObject makerObject = Object("GamesMaker");
		makerObject.AddComponent<TransformLerp>();
		GamesMaker maker = makerObject.AddComponent<GamesMaker>();
		maker.introScene = Object("IntroScene");
		maker.timesOfDay = new TimeOfDayData[] {
			new TimeOfDayData { timeOfDay = TimeOfDay.DAY, objectsTag = "Day", lightmap = new Texture2D(1, 1) { name = "DayLightmap" }, fogColor = Color.white, fogDistance = 300, ambientLight = Color.white, skybox = new Material(Shader.Find("Skybox")) { name = "DaySky" } },
			new TimeOfDayData { timeOfDay = TimeOfDay.NIGHT, objectsTag = "Night", lightmap = new Texture2D(1, 1) { name = "NightLightmap" }, fogColor = Color.black, fogDistance = 150, ambientLight = new Color(0.2f, 0.2f, 0.4f), skybox = new Material(Shader.Find("Skybox")) { name = "NightSky" } } };

		Transform girls = Object("GameGirls", makerObject.transform).transform;
		List<string> girlNames = new List<string> { "Girl_Player" };
		// Six names in all: Girl_Player, then Girl_Npc1 to Girl_Npc5.
		for (int i = 1; i <= 5; i++)
			girlNames.Add("Girl_Npc" + i);
		foreach (string girlName in girlNames)
			BuildGirl(Object(girlName, girls, girlName == "Girl_Player" ? GamesMaker.PLAYER_TAG : null).transform);
		foreach (string list in new[] { "MainMenu", "SceneComplete" })
		{
			// With reuse on, the Locators holder made on the MainMenu pass is found again on the
			// SceneComplete pass, so both lists share one holder.
			GameObject locators = Object(list, Object("Locators", makerObject.transform, null, true).transform);
			locators.AddComponent<AnimLocatorList>();
			for (int i = 0; i < girlNames.Count; i++)
			{
				GameObject locator = Object(girlNames[i], locators.transform);
				// x runs from -7 for the first girl to 8 for the sixth in steps of 3; z is 5 for
				// the main menu and 15 for scene complete.
				locator.transform.position = new Vector3(i * 3 - 7, 0, list == "MainMenu" ? 5 : 15);
				locator.AddComponent<AnimLocator>().animation = "random";
			}
		}
		Transform effects = Object("Particles", makerObject.transform).transform;
		Object("StudParticle", effects).AddComponent<ParticleSystem>();
		Object("Piece_Together_Particles", effects).AddComponent<ParticleSystem>();

		List<GameObject> typePrefabs = new List<GameObject>();
		foreach (string type in Types)
		{
			typePrefabs.Add(Prefab(type, "Item" + type));
			for (int stage = 1; stage <= 3; stage++)
			{
				List<GameObject> designs = new List<GameObject>();
				foreach (string design in Designs)
					designs.Add(Prefab(type + "_Stage" + stage + "_" + design, "Item" + type));
				// Stage 1 of Bar links to "Carousel Screen Bar Stage 2"; stage 3 links to "Host
				// Party Question Screen".
				string next = stage < 3 ? "Carousel Screen " + type + " Stage " + (stage + 1) : "Host Party Question Screen";
				// The carousel type is the enum value stage + 1, so stages 1 to 3 take values 2 to
				// 4.
				Carousel(makerObject.transform, "Carousel" + type + "Stage" + stage, (CarouselScreenParameters.eCarouselType)(stage + 1), designs, next, false);
			}
		}
		// After the loop the list holds the Bar, Diving and Jacuzzi prefabs; Bonus makes four
		// items for the main menu carousel.
		typePrefabs.Add(Prefab("Bonus", "ItemBonus"));
		List<GameObject> bonusDesigns = new List<string>(Designs).ConvertAll(design => Prefab("Bonus_" + design, "ItemBonus"));
		Carousel(makerObject.transform, "CarouselBonus", CarouselScreenParameters.eCarouselType.Bonus, bonusDesigns, "Host Party Question Screen", false);
		Carousel(makerObject.transform, "CarouselMainMenu", CarouselScreenParameters.eCarouselType.Main, typePrefabs, "Build Area Screen", true);
	}

	static void BuildGirl(Transform slot)
	{
		GameObject nina = Object("nina_prefab", slot);
		Animation animation = nina.AddComponent<Animation>();
		foreach (string clip in Girl.idleAnims)
			Clip(animation, clip, 2);
		Girl girl = nina.AddComponent<Girl>();
		// Relies on Girl.idleAnims naming a clip "nina@bored", since the start clip is read from
		// that state.
		girl.startAnim = animation["nina@bored"].clip;
		List<string> meshes = new List<string> { "Head", "T_Body", "T_BodySparkle", "L_Layered_Miniskirt", "L_Pedal_pushers", "L_Pleated_skirt", "S_Boots", "S_Shoes" };
		meshes.AddRange(new[] { "H_Loose_curl", "H_Shoulder_Straight", "H_Tight_Curl", "H_Ponytail", "H_Shoulder_Wave", "H_Moms_Hair", "H_Dad_Hair", "H_Bowl_Cut", "H_Braids" });
		meshes.AddRange(new[] { "A_Bow_1", "A_Bow_2", "A_Starpin_1", "A_Starpin_2" });
		foreach (string mesh in meshes)
			Object(mesh, nina.transform).AddComponent<MeshRenderer>();
	}

	/// <summary>A placeable item, kept out of the scene: a model whose material takes a skin colour.</summary>
	static GameObject Prefab(string name, string tag)
	{
		// Made without a parent; its tag is the one that build areas accept.
		GameObject prefab = new GameObject(name);
		prefab.tag = tag;
		GameObject model = Object("Model", prefab.transform);
		model.transform.localScale = new Vector3(2, 1, 2);
		MeshRenderer renderer = model.AddComponent<MeshRenderer>();
		// The material is named after the prefab, so each prefab has its own.
		renderer.sharedMaterial = new Material(Shader.Find("Custom/FriendsShader")) { name = name };
		renderer.sharedMaterial.SetColor("_SkinColor", Color.white);
		CarouselItem item = prefab.AddComponent<CarouselItem>();
		item.models = new MeshRenderer[] { renderer };
		Object("EndPose", prefab.transform).AddComponent<ItemEndPose>();
		Engine.MakePrefab(prefab);
		return prefab;
	}

	static void Carousel(Transform maker, string name, CarouselScreenParameters.eCarouselType type, List<GameObject> items, string link, bool mainMenu)
	{
		// The holder carries the parameters and takes the name that a launcher's carouselPrefab
		// refers to; the Carousel sits on a child.
		GameObject holder = Object(name, maker);
		Carousel carousel = Object("Carousel", holder.transform).AddComponent<Carousel>();
		carousel.slotPrefab = items.ToArray();
		carousel.isMainMenu = mainMenu;
		CarouselScreenParameters parameters = holder.AddComponent<CarouselScreenParameters>();
		parameters.carousel = carousel;
		parameters.carouselType = type;
		parameters.link = link;
	}

	/// <summary>Two areas for bars and jacuzzis, one for a diving board, one for a bonus item.</summary>
	static void BuildAreas()
	{
		// Six areas placed along x from -40 to 60 in steps of 20.
		string[] areas = { "Bar", "Bar", "Diving", "Jacuzzi", "Jacuzzi", "Bonus" };
		for (int i = 0; i < areas.Length; i++)
		{
			GameObject area = Object(areas[i] + " Area " + (i + 1), null, "BuildArea");
			area.transform.position = new Vector3(i * 20 - 40, 0, 20);
			// An area accepts the tag of its type's prefabs, e.g. "ItemBar", or "ItemBonus" for
			// the last.
			area.AddComponent<ItemList>().itemTags.Add("Item" + areas[i]);
			GameObject hotspotRoot = Object("Hotspot", area.transform);
			GameObject hotspot = Object("Hotspot", hotspotRoot.transform);
			hotspot.transform.localScale = new Vector3(6, 0.2f, 6);
			hotspot.AddComponent<MeshRenderer>();
			hotspot.AddComponent<BoxCollider>();
			Clip(hotspot.AddComponent<Animation>(), "HotspotPulse", 1);
			// Orientations run 0, 45, and so on up to 225 degrees.
			hotspot.AddComponent<HotspotParameters>().objectOrientation = i * 45;
			for (int stage = 2; stage <= 4; stage++)
			{
				// Stages 2 and 3 give CamPosBuildStage2 and 3, stage 4 gives CamPosBuildComplete;
				// stage 2 sits at (0, 12, -17).
				GameObject camPos = Object(stage < 4 ? "CamPosBuildStage" + stage : "CamPosBuildComplete", hotspotRoot.transform);
				camPos.transform.localPosition = new Vector3(0, 10 + stage, -15 - stage);
			}
		}
	}

	#endregion

	#region screens

	static void BuildScreens()
	{
		// The HUD is the only screen made active here; the rest start inactive.
		Transform hud = ScreenObject("HUD", true).transform;
		SoundButton sound = Gui(hud, "SoundToggle", true).gameObject.AddComponent<SoundButton>();
		ButtonStates(sound.transform);
		Gui(sound.transform, "Cross");

		Transform intro = Screen<Intro>("Intro").transform;
		Gui(intro, "Start", true).synapses = Follow("Main Menu");

		MainMenu menu = Screen<MainMenu>("MainMenu");
		menu.header = Gui(menu.transform, "Header");
		menu.footer = Gui(menu.transform, "Footer");
		// Header and footer are set first, so Wire makes no second element for them.
		Wire(menu);
		Transform screens = Object("Screens").transform;
		screens.gameObject.AddComponent<Screens>();
		// playButton only exists after Wire, so this must follow it.
		Button(menu.playButton, screens.gameObject, "FollowLink", "Party Invite Screen");

		// An overlay screen; its popup field is filled by Wire, which the popup buttons below
		// need.
		SignInScreen signIn = Screen<SignInScreen>("SignIn", false, true);
		Wire(signIn);
		Button(Gui(signIn.popup.transform, "Login"), signIn.gameObject, "Login");
		Gui(signIn.popup.transform, "Yes", true).synapses = Follow("Yes");
		// The No button both sends ExitLogin on release and carries a followLink synapse.
		GUIEd_Object no = Button(Gui(signIn.popup.transform, "No"), signIn.gameObject, "ExitLogin");
		no.synapses = Follow("No");

		PartyInviteScreen invite = Screen<PartyInviteScreen>("PartyInviteScreen");
		// Five backgrounds, one per name in GIRL_NAMES[0] to [4].
		invite.backgrounds = new Texture2D[5];
		for (int i = 0; i < 5; i++)
			invite.backgrounds[i] = new Texture2D(4, 4) { name = GamesMaker.GIRL_NAMES[i] + "Background" };
		Wire(invite);
		Arrows(invite, "LeftPressed", "RightPressed", "NextPressed", "BackPressed");

		Transform buildIntro = ScreenObject("BuildIntroScreen").transform;
		Button(Gui(buildIntro, "Next"), screens.gameObject, "FollowLink", "Carousel Screen Main Menu");

		Launcher("CarouselScreenMainMenu", "CarouselMainMenu");
		foreach (string type in Types)
			for (int stage = 1; stage <= 3; stage++)
				Launcher("CarouselScreen" + type + "Stage" + stage, "Carousel" + type + "Stage" + stage);
		Launcher("CarouselScreenBonus", "CarouselBonus");

		CarouselScreen carousel = Screen<CarouselScreen>("CarouselScreen");
		Wire(carousel);
		Object("text", carousel.buyButtonLabel.transform);
		Gui(carousel.transform, "iconTaskBar");
		ButtonStates(carousel.buyButton.gameObject.AddComponent<Button>().transform);
		Button(carousel.selectButton, carousel.gameObject, "ItemSelected");
		Button(carousel.buyButton, carousel.gameObject, "ItemSelected");
		Button(carousel.leftCarousel, carousel.gameObject, "LeftPressed");
		Button(carousel.rightCarousel, carousel.gameObject, "RightPressed");
		Button(carousel.backButton, carousel.gameObject, "OnBack");

		Gui(ScreenObject("BuildAreaScreen").transform, "ChooseAreaHint");

		PlacementScreen placement = Screen<PlacementScreen>("PlacementScreen");
		Wire(placement);

		ColourPickerScreen picker = Screen<ColourPickerScreen>("ColourPickerScreen");
		Wire(picker);
		Gui(picker.transform, "iconTaskBar");
		// Twenty buttons, Col_1 to Col_20, all send ColourSelected; with no argument each sends
		// itself.
		for (int i = 1; i <= 20; i++)
			Button(Gui(picker.transform, "Col_" + i), picker.gameObject, "ColourSelected");
		Arrows(picker, null, null, "NextPressed", "BackPressed");

		HostPartyQuestionScreen question = Screen<HostPartyQuestionScreen>("HostPartyQuestionScreen");
		Wire(question);
		Button(question.back, question.gameObject, "BackPressed");
		Arrows(question, null, null, "NextPressed", null);

		SceneCompleteScreen complete = Screen<SceneCompleteScreen>("SceneCompleteScreen");
		Wire(complete);
		Arrows(complete, null, null, "NextPressed", "BackPressed");

		RewardsScreen rewards = Screen<RewardsScreen>("RewardsScreen");
		Transform starHolder = Gui(rewards.transform, "Stars").transform;
		// Set before Wire, so Wire leaves the stars field as it is.
		rewards.stars = new GUIEd_Object[5];
		for (int i = 0; i < 5; i++)
			rewards.stars[i] = Gui(Gui(starHolder, "StarSlot" + i).transform, "Star");
		Wire(rewards);
		Gui(rewards.transform, "wellDoneText_Glow");
		Arrows(rewards, null, null, "NextPressed", null);

		GameObject game = ScreenObject("Game");
		Transform footer = Gui(game.transform, "Footer").transform;
		Gui(footer, "Left", true);
		Gui(footer, "Right", true);
		Gui(Gui(Gui(game.transform, "Header").transform, "Paw").transform, "Timer");
		game.AddComponent<GameScreen>();

		CallToAction call = Screen<CallToAction>("CallToAction");
		Wire(call);
	}

	static T Screen<T>(string location, bool active = false, bool overlay = false) where T : MonoBehaviour
	{
		return ScreenObject(location, active, overlay).AddComponent<T>();
	}

	/// <summary>
	/// Screens default to inactive and not an overlay.
	/// </summary>
	static GameObject ScreenObject(string location, bool active = false, bool overlay = false)
	{
		GameObject go = Object(location);
		GUIEd_Screen screen = go.AddComponent<GUIEd_Screen>();
		screen.isActive = active;
		screen.overlay = overlay;
		return go;
	}

	static void Launcher(string location, string carouselPrefab)
	{
		// The name must match a carousel holder made in BuildGamesMaker, such as
		// "CarouselBarStage1".
		Object(location).AddComponent<CarouselScreenLauncher>().carouselPrefab = carouselPrefab;
	}

	/// <summary>A GUI element for each GUI field of the screen script that is not set yet.</summary>
	static void Wire(MonoBehaviour script)
	{
		// Only public instance fields are looked at, and only those still null are filled.
		foreach (FieldInfo field in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (field.FieldType == typeof(GUIEd_Object) && field.GetValue(script) == null)
			{
				GUIEd_Object gui = Gui(script.transform, field.Name);
				// Fields named like buttons or carousels, and "back", also get Rollover and Down
				// children.
				if (field.Name.EndsWith("Button") || field.Name.EndsWith("Carousel") || field.Name == "back")
					ButtonStates(gui.transform);
				field.SetValue(script, gui);
			}
			else if (field.FieldType == typeof(GUIEd_Object[]) && field.GetValue(script) == null)
			{
				// Arrays hold five elements for "stars" and three otherwise, named by field and
				// index, e.g. "stars0".
				GUIEd_Object[] items = new GUIEd_Object[field.Name == "stars" ? 5 : 3];
				for (int i = 0; i < items.Length; i++)
					items[i] = Gui(script.transform, field.Name + i);
				field.SetValue(script, items);
			}
		}
	}

	static void Arrows(MonoBehaviour screen, string left, string right, string next, string back)
	{
		string[] messages = { left, right, next, back };
		string[] names = { "Left", "Right", "Next", "Back" };
		// A null message leaves that arrow out.
		for (int i = 0; i < 4; i++)
			if (messages[i] != null)
				Button(Gui(screen.transform, names[i]), screen.gameObject, messages[i]);
	}

	static GUIEd_Object Gui(Transform parent, string name, bool takesInput = false)
	{
		GUIEd_Object gui = Object(name, parent).AddComponent<GUIEd_Object>();
		// Cells are 64 px apart across 16 columns and 20 px down; cell 17 is at (64, 20) with size
		// 60 by 16.
		Rect cell = new Rect((_cell % 16) * 64, (_cell / 16) * 20, 60, 16);
		_cell++;
		GUIEd_Object guiParent = parent.GetComponent<GUIEd_Object>();
		// A GUI parent must have been made by Gui, or the lookup fails; a non-GUI parent counts as
		// offset zero.
		Rect parentRect = guiParent != null ? _absolute[guiParent] : new Rect();
		_absolute[gui] = cell;
		// Stored relative to the parent: cell 17 under a parent at cell 1, (64, 0), gets (0, 20),
		// which screenBounds adds back with the default top-left anchor.
		gui.rect = new Rect(cell.x - parentRect.x, cell.y - parentRect.y, cell.width, cell.height);
		gui.takesInput = takesInput;
		return gui;
	}

	/// <summary>The element takes input and sends the message to the target when released.</summary>
	static GUIEd_Object Button(GUIEd_Object gui, GameObject target, string message, string argument = null)
	{
		// Any earlier release signals are replaced by this one; a null argument makes the element
		// send itself.
		gui.takesInput = true;
		gui.onReleaseSignals = new GUISignals { signals = new[] { new GUISignal { target = target, message = message, argument = argument } } };
		return gui;
	}

	static void ButtonStates(Transform button)
	{
		// Each state child takes its own cell.
		Gui(button, "Rollover");
		Gui(button, "Down");
	}

	static string Follow(string link)
	{
		// The onRelease synapse sends followLink to the FlowFacade node, with the link put into
		// the XML as given.
		return "<synapse name=\"onRelease\" ref=\"/FlowFacade\" link=\"" + link + "\">followLink</synapse>";
	}

	#endregion

	static GameObject Object(string name, Transform parent = null, string tag = null, bool reuse = false)
	{
		// Reuse only looks among the direct children of a given parent.
		Transform existing = reuse && parent != null ? parent.Find(name) : null;
		if (existing != null)
			return existing.gameObject;
		GameObject go = new GameObject(name);
		go.tag = tag;
		if (parent != null)
		{
			go.transform.parent = parent;
			// After parenting, the object sits at its parent's origin until moved.
			go.transform.localPosition = Vector3.zero;
		}
		return go;
	}

	static void Clip(Animation animation, string name, float length)
	{
		// The clip name is also used as its state name, which later lookups by name depend on.
		animation.AddClip(new AnimationClip { name = name, length = length }, name);
	}
}
