/*
 * Tests the scene helpers one at a time, some on objects the test makes itself after Play.Quiet
 * empties the scene, others on the booted game where GamesMaker is needed. Engine.Run and
 * Engine.Frame move the clock on by set amounts, and Input.SetAxis, Input.SetKey and
 * Engine.PointAt feed input, so every check reads a pose, flag or setting at a known moment.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The scene helpers: camera and object movers, time of day, girls, build areas, carousels.
/// </summary>
public class SceneHelperTests
{
	[Fact]
	public void TransformLerp_EasesFromPoseToPoseThenCallsBack()
	{
		Play.Quiet();
		Transform from = new GameObject("From").transform, to = new GameObject("To").transform, mover = new GameObject("Mover").transform;
		to.position = new Vector3(10, 0, 0);
		to.rotation = Quaternion.Euler(0, 90, 0);
		TransformLerp lerp = new GameObject("Lerp").AddComponent<TransformLerp>();
		int done = 0;
		// The lerp lasts one second. At half time the mover is exactly halfway, at x 5 of 10.
		lerp.Init(mover, from, to, 1, () => done++);
		Engine.Run(0.5f, 0.1f);
		Assert.Equal(5, mover.position.x, 3);
		// At 1.2 seconds in all, past the end, the mover sits on the target pose and the callback
		// has run exactly once.
		Engine.Run(0.7f, 0.1f);
		Assert.Equal(to.position, mover.position);
		Assert.Equal(90, mover.eulerAngles.y, 2);
		Assert.Equal(1, done);
	}

	[Fact]
	public void CamMover_MovesWithKeysAndAxes()
	{
		Play.Quiet();
		CamMover mover = new GameObject("Cam").AddComponent<CamMover>();
		// Each input moves the camera 2 units in a 0.1-second frame. Horizontal adds x and z adds
		// z, so the first frame gives (2,0,2).
		Input.SetAxis("Horizontal", 1);
		Input.SetKey("z", true);
		Engine.Frame(0.1f);
		Assert.Equal(new Vector3(2, 0, 2), mover.transform.position);
		// Horizontal is still held. In the second frame x adds 2, Vertical raises y by 2 and the x
		// key takes 2 off z, giving (4,2,0).
		Input.SetKey("z", false);
		Input.SetKey("x", true);
		Input.SetAxis("Vertical", 1);
		Engine.Frame(0.1f);
		Assert.Equal(new Vector3(4, 2, 0), mover.transform.position);
	}

	[Fact]
	public void AnimationOffsetter_StartsTheClipsTogetherAfterTheDelay()
	{
		Play.Quiet();
		GameObject water = new GameObject("Water");
		Animation animation = water.AddComponent<Animation>();
		animation.AddClip(new AnimationClip { name = "ripple", length = 2 }, "ripple");
		AnimationOffsetter offsetter = water.AddComponent<AnimationOffsetter>();
		offsetter.delay = 0.5f;
		offsetter.offset = 0.25f;
		offsetter.timescale = 2;
		// At 0.3 seconds the 0.5-second delay has not passed. By 0.6 seconds the clip plays at the
		// timescale of 2 and the offsetter has removed itself.
		Engine.Run(0.3f, 0.1f);
		Assert.False(animation.isPlaying);
		Engine.Run(0.3f, 0.1f);
		Assert.True(animation.isPlaying);
		Assert.Equal(2, animation["ripple"].speed);
		Assert.Null(water.GetComponent<AnimationOffsetter>());
	}

	[Fact]
	public void Slider_SlidesFromAnOffsetBackAndToAPoint()
	{
		Play.Quiet();
		Slider slider = new GameObject("Panel").AddComponent<Slider>();
		slider.transform.parent = new GameObject("Screen") { transform = { position = new Vector3(0, 0, 5) } }.transform;
		slider.transform.localPosition = new Vector3(10, 20, 0);
		// An argument of -1 leaves that axis alone. From mode jumps 500 up in y, to (10,520,0),
		// then slides back to the start position within a second.
		slider.Init(Slider.SlideMode.From, -1, 500, 0.1f);
		Assert.Equal(new Vector3(10, 520, 0), slider.transform.localPosition);
		Assert.True(slider.IsAnimating());
		Engine.Run(1);
		Assert.False(slider.IsAnimating());
		Assert.InRange(Vector3.Distance(slider.transform.localPosition, new Vector3(10, 20, 0)), 0, 0.1f);
		// To mode with x 100 and y -1 moves only x, so y stays at 20.
		slider.Init(Slider.SlideMode.To, 100, -1, 0.1f);
		Engine.Run(1);
		Assert.Equal(100, slider.transform.localPosition.x, 0);
		Assert.Equal(20, slider.transform.localPosition.y, 0);
		Assert.Equal(0, slider.transform.localPosition.z, 0);
	}

	[Fact]
	public void TimeOfDay_SwitchesObjectsLightmapFogAndSky()
	{
		Play.Boot();
		GameObject sun = Engine.Named("Sun")[0], moon = Engine.Named("Moon")[0];
		Assert.True(sun.activeSelf);
		Assert.False(moon.activeSelf);
		// Setting the property alone swaps the sun and moon, lightmap, fog, ambient light and
		// skybox, with no frame in between.
		GamesMaker.Instance.timeOfDay = TimeOfDay.NIGHT;
		Assert.False(sun.activeSelf);
		Assert.True(moon.activeSelf);
		Assert.Equal("NightLightmap", LightmapSettings.lightmaps[0].lightmapFar.name);
		Assert.Equal(Color.black, RenderSettings.fogColor);
		Assert.Equal(150, RenderSettings.fogEndDistance);
		Assert.Equal(new Color(0.2f, 0.2f, 0.4f), RenderSettings.ambientLight);
		Assert.Equal("NightSky", RenderSettings.skybox.name);
	}

	[Fact]
	public void Girls_AreShownAndPlacedAtTheLocators()
	{
		Play.Boot();
		GamesMaker.Instance.GirlsVisible(false);
		GamesMaker.Instance.GirlsVisible(true, true);
		// GameObject.Find returns null for inactive objects, so the null result means NPC 5 stayed
		// hidden while NPC 4 is shown.
		Assert.False(GameObject.Find("GamesMaker/GameGirls/Girl_Npc5") != null);
		Assert.True(GameObject.Find("GamesMaker/GameGirls/Girl_Npc4").activeSelf);
		// Each girl's parent moves to the locator of the same name under the given path.
		GamesMaker.Instance.PositionGirls("Locators/SceneComplete");
		Girl girl = GamesMaker.Instance.GetNpc(2);
		Assert.Equal(GameObject.Find("GamesMaker/Locators/SceneComplete/Girl_Npc2").transform.position, girl.transform.parent.position);
		// Array.Find gives null when no idle clip plays, and then Contains fails.
		Assert.Contains(System.Array.Find(Girl.idleAnims, clip => girl.animation.IsPlaying(clip)), Girl.idleAnims);
	}

	[Fact]
	public void BuildAreas_AreEnabledByTypeShownAndLitUnderTheMouse()
	{
		Play.Boot();
		GameObject barPrefab = GamesMaker.Instance.mainMenuCarousel.slotPrefab[0];
		// With Bar Area 2 marked unavailable, enabling by the bar prefab enables only Bar Area 1
		// of the areas checked.
		GamesMaker.Instance.GetBuildArea("Bar Area 2").available = false;
		GamesMaker.Instance.EnableBuildAreasWithItemType(barPrefab);
		Assert.True(GamesMaker.Instance.GetBuildArea("Bar Area 1").enabled);
		Assert.False(GamesMaker.Instance.GetBuildArea("Bar Area 2").enabled);
		Assert.False(GamesMaker.Instance.GetBuildArea("Jacuzzi Area 4").enabled);
		// Only enabled areas show their hotspot.
		GamesMaker.Instance.enabledBuildAreasVisible = true;
		BuildArea area = GamesMaker.Instance.GetBuildArea("Bar Area 1");
		Assert.True(area.hotspot.activeSelf);
		Assert.False(GamesMaker.Instance.GetBuildArea("Jacuzzi Area 4").hotspot.activeSelf);
		ParticleEmitter emitter = area.hotspot.GetComponentInChildren<ParticleEmitter>();
		Assert.False(emitter.emit);
		// Pointing at the hotspot starts its particles and swaps in the hover material. Pointing
		// away stops the particles.
		Engine.PointAt(area.hotspot);
		Assert.True(emitter.emit);
		Assert.Equal("Mat_Hotspot_Over", area.hotspot.renderer.sharedMaterial.name);
		Engine.PointAt(null);
		Assert.False(emitter.emit);
		// With the alpha set to 0.5, turning the animation off restores full alpha and keeps the
		// colour.
		area.hotspot.renderer.material.color = new Color(0.2f, 0.4f, 0.6f, 0.5f);
		area.animEnabled = false;
		Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 1), area.hotspot.renderer.material.color);
		Assert.True(GamesMaker.Instance.IsThereAnAreaAvailableForItemType("ItemBar"));
		// Once both bar areas are unavailable, bar placement is refused, but the other types keep
		// the overall flag true.
		GamesMaker.Instance.GetBuildArea("Bar Area 1").available = false;
		Assert.False(GamesMaker.Instance.IsThereAnAreaAvailableForItemType("ItemBar"));
		Assert.True(GamesMaker.Instance.areThereBuildAreasAvailable);
	}

	[Fact]
	public void DivingBoards_HideAndShowTogether()
	{
		Play.Boot();
		// The board is made after boot and found by its DivingContainer tag, so hiding and showing
		// reach renderers under any object with that tag.
		GameObject board = new GameObject("Container");
		board.tag = "DivingContainer";
		MeshRenderer model = new GameObject("Board").AddComponent<MeshRenderer>();
		model.transform.parent = board.transform;
		GamesMaker.Instance.HideDivingBoards();
		Assert.False(model.enabled);
		GamesMaker.Instance.allDivingBoardsVisible = true;
		Assert.True(model.enabled);
	}

	[Fact]
	public void GameCam_BlursOutsideTheIntro()
	{
		Play.Boot();
		TiltShift tilt = GameObject.Find("Main Camera").GetComponent<TiltShift>();
		// During the intro, Blur leaves the spread at 0. After Start it reaches about 3 within a
		// second, and Unblur brings it below 0.1 in another second.
		GameCam.Instance.Blur();
		Play.Do("wait 0.5");
		Assert.Equal(0, tilt.maxBlurSpread);
		Play.Do("click Start", "wait 1");
		Assert.InRange(tilt.maxBlurSpread, 2.9f, 3f);
		GameCam.Instance.Unblur();
		Play.Do("wait 1");
		Assert.InRange(tilt.maxBlurSpread, 0, 0.1f);
	}

	[Fact]
	public void Carousel_TurnsToTheSelectionAndSlidesInAndOut()
	{
		Play.Boot();
		Carousel carousel = GamesMaker.Instance.mainMenuCarousel;
		Assert.False(carousel.gameObject.activeSelf);
		carousel.Show();
		Vector3 shown = carousel.transform.position;
		// Show does not activate the carousel at once; it becomes active after the next frame.
		Engine.Frame(0.001f);
		Assert.True(carousel.gameObject.activeSelf);
		Play.Do("wait 2");
		// Over two seconds, the carousel drops about 35 units from where Show left it.
		Assert.InRange(shown.y - carousel.transform.position.y, 34.8f, 35.1f);
		// -1 wraps to 3, the last of four slots. The wheel's turn to 270 degrees fits slots 90
		// degrees apart.
		carousel.selectedIndex = -1;
		Assert.Equal(3, carousel.selectedIndex);
		Play.Do("wait 1");
		Assert.Equal(270, carousel.transform.Find("wheel").localEulerAngles.y, 0);
		Assert.Equal("Bonus", carousel.selectedItem.name);
		Transform clone = carousel.GetCloneOfSelectedItem();
		Assert.Equal("Bonus(Clone)", clone.name);
		carousel.Hide();
		Play.Do("wait 3");
		Assert.False(carousel.gameObject.activeSelf);
	}

	[Fact]
	public void CarouselItems_ShowHideLayerAttachAndDetach()
	{
		Play.Quiet();
		GameObject holder = new GameObject("Items");
		holder.transform.position = new Vector3(5, 0, 0);
		// The items are assigned while the holder is inactive and take effect when it is
		// activated.
		holder.SetActive(false);
		CarouselItems items = holder.AddComponent<CarouselItems>();
		GameObject lamp = new GameObject("Lamp");
		MeshRenderer model = new GameObject("Model").AddComponent<MeshRenderer>();
		model.transform.parent = lamp.transform;
		CarouselItem item = lamp.AddComponent<CarouselItem>();
		item.models = new[] { model };
		items.items = new[] { lamp };
		holder.SetActive(true);
		items.Hide();
		Assert.False(item.visible);
		// Showing the lamp by name places it at the holder's position, (5,0,0).
		items.Show("Lamp");
		Assert.True(item.visible);
		Assert.Equal(new Vector3(5, 0, 0), lamp.transform.position);
		items.Layer(LayerMask.NameToLayer("Carousel"));
		Assert.Equal(9, model.gameObject.layer);
		Transform anchor = new GameObject("Anchor").transform;
		anchor.position = new Vector3(0, 3, 0);
		Assert.False(item.attached);
		// Attaching parents the lamp to Location and moves it there. Detaching unparents it and
		// puts it back at the holder's position.
		item.Location = anchor;
		item.attached = true;
		Assert.Same(anchor, lamp.transform.parent);
		Assert.Equal(anchor.position, lamp.transform.position);
		item.attached = false;
		Assert.Null(lamp.transform.parent);
		Assert.Equal(new Vector3(5, 0, 0), lamp.transform.position);
	}
}
