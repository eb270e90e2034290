using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game's jobs, played from the start as a person would.
/// </summary>
public class PlayTests
{
	[Fact]
	public void Boot_LoadsTheTreeAndSetsTheSceneUp()
	{
		// With no commands sent, boot alone must create every facade, the avatars and the NPCs,
		// and leave the flow at Intro.
		Play.Boot();
		Assert.NotNull(Facades<TorroNor.TorroNorRoot>.Instance);
		Assert.NotNull(Facades<GUIRenderFacade>.Instance);
		Assert.NotNull(Facades<TrackingFacade>.Instance);
		Assert.NotNull(Facades<SaveDataFacade>.Instance);
		Assert.NotNull(Facades<GameItemFacade>.Instance);
		Assert.NotNull(Facades<UserAccountFacade>.Instance);
		Assert.True(Facades<PlayerDataFacade>.Instance.MusicOn);
		Assert.NotNull(Facades<AvatarFacade>.Instance["Olivia"]);
		Assert.Equal("Intro", Play.Location);
		Assert.Equal("Stephanie", GamesMaker.Instance.GetNpc(5).avatar.getName());
		Assert.Equal("DaySky", RenderSettings.skybox.name);
		Assert.Contains("Page call: SetBuildNumber(1.0.0)", Play.Log.ToString());
		// The start sound must come within 2.1 seconds and the menu music within one more second;
		// the mark keeps boot output out of both checks.
		int mark = Play.Mark;
		Play.Do("wait 2.1");
		Assert.Contains("Sound: game_start", Play.Since(ref mark));
		Play.Do("wait 1");
		Assert.Contains("Music: music_menu", Play.Since(ref mark));
		// Any entry in Engine.exceptions fails the test, even when every earlier check passed.
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void MainMenu_ShowsCashAndPromptsSignIn()
	{
		Play.Boot();
		Play.Do("click Start");
		Assert.Equal("MainMenu", Play.Location);
		// A new player starts with 5 cash, which the main menu shows.
		Assert.Equal("5", Play.Gui("MainMenu/cashTotal").guiText);
		Assert.True(Play.Find<Slider>("MainMenu/Header").IsAnimating());
		Assert.True(GameObject.Find("Main Camera").animation.IsPlaying("CameraPan"));
		// No click is sent here: two seconds on the main menu are enough for the flow to move to
		// SignIn.
		Play.Do("wait 2");
		Assert.Equal("SignIn", Play.Location);
		int mark = Play.Mark;
		Play.Do("click Login");
		string log = Play.Since(ref mark);
		Assert.Contains("Page call: loginPage()", log);
		Assert.Contains("Metric: Login", log);
		// Since moved the mark past the first loginPage call, so the check after Yes needs a
		// second call.
		Play.Do("click Yes");
		Assert.Equal("MainMenu", Play.Location);
		Assert.Contains("Page call: loginPage()", Play.Since(ref mark));
		Assert.True(Play.Gui("MainMenu/playButton").active);
	}

	[Fact]
	public void PartyInvite_WrapsOverTheGuestsAndInvitesOne()
	{
		Play.Boot();
		Play.ToMainMenu();
		// ToMainMenu answers No at sign-in, and that choice is logged as an ExitLogin metric with
		// no fields.
		Assert.Contains("Metric: ExitLogin {}", Play.Log.ToString());
		// One Left from the first guest lands on Stephanie, and two Rights from there land on
		// Andrea.
		Play.Do("click playButton", "click Left");
		Assert.Equal("Stephanie", Play.Gui("PartyInviteScreen/txtName").guiText);
		Play.Do("click Right", "click Right");
		Assert.Equal("Andrea", Play.Gui("PartyInviteScreen/txtName").guiText);
		Assert.False(Play.Find<PartyInviteScreen>("PartyInviteScreen").stars[0].gameObject.activeSelf);
		int mark = Play.Mark;
		// Next logs the invite and swaps NPC 5's avatar from Stephanie, set at boot, to Andrea.
		// NPC 1 stays Olivia.
		Play.Do("click Next");
		Assert.Contains("Metric: Invite {invite=Andrea}", Play.Since(ref mark));
		Assert.Equal("Andrea", GamesMaker.Instance.GetNpc(5).avatar.getName());
		Assert.Equal("Olivia", GamesMaker.Instance.GetNpc(1).avatar.getName());
		Assert.Equal(1, Facades<GameDataFacade>.Instance.selectedGirl);
		Assert.Equal("BuildIntroScreen", Play.Location);
	}

	[Fact]
	public void MainCarousel_LocksTypesWithoutAreaAndOffersTheFreeAreas()
	{
		Play.Boot();
		Play.ToMainCarousel();
		Assert.Equal("CarouselScreen", Play.Location);
		// This flag is set by hand instead of building first. With it set, choosing the type one
		// step right must play the failure sound.
		GamesMaker.Instance.hasPlacedDiving = true;
		int mark = Play.Mark;
		Play.Do("click rightCarousel", "click selectButton");
		Assert.Contains("Sound: failure", Play.Since(ref mark));
		// After going back left to the first type, selecting it and waiting two seconds gives the
		// area choice: Bar Area 2's hotspot is live and Jacuzzi Area 4's is not.
		Play.Do("click leftCarousel", "click selectButton", "wait 2");
		Assert.Equal("BuildAreaScreen", Play.Location);
		Assert.True(GameObject.Find("Bar Area 2").transform.Find("Hotspot/Hotspot").gameObject.activeSelf);
		Assert.False(GameObject.Find("Jacuzzi Area 4").transform.Find("Hotspot/Hotspot").gameObject.activeSelf);
		// Clicking an area's inner hotspot selects that area, enters Stage1 and brings back the
		// carousel that the bar's stage-1 parameters name.
		Play.Do("click Bar Area 2/Hotspot/Hotspot");
		Assert.Equal("Bar Area 2", GamesMaker.Instance.selectedBuildArea.name);
		Assert.Equal(GameState.Mode.Stage1, GameState.Instance.mode);
		Assert.Equal("CarouselScreen", Play.Location);
		Assert.Same(GameObject.Find("CarouselBarStage1").GetComponent<CarouselScreenParameters>().carousel, CarouselScreen.Instance.carousel);
	}

	[Fact]
	public void DesignCarousel_BuysWhatTheCashAllowsAndRefusesTheRest()
	{
		Play.Boot("ann", lufdata => { Directory.CreateDirectory(Path.Combine(lufdata, "ann")); File.WriteAllText(Path.Combine(lufdata, "ann", "balance.txt"), "5"); });
		Play.ToStage1();
		Play.Do("click leftCarousel");
		Assert.Equal(2, CarouselScreen.Instance.carousel.selectedIndex);
		int mark = Play.Mark;
		// The design at index 2 costs more than 5, so it is refused with the failure sound and the
		// paw flash.
		Play.Do("click selectButton");
		string log = Play.Since(ref mark);
		Assert.Contains("Sound: failure", log);
		Assert.True(Play.Gui("CarouselScreen/pawFlash").alpha > 0);
		// The design two steps right costs 3: cash falls from 5 to 2, the padlock hides, and both
		// the balance file and the state pool record the purchase.
		Play.Do("click rightCarousel", "click rightCarousel", "click selectButton");
		Assert.Equal(2, Facades<GameDataFacade>.Instance.cash);
		Assert.False(Play.Gui("CarouselScreen/padlock").visible);
		Assert.Contains("Sound: cash", Play.Since(ref mark));
		Assert.Equal("2", File.ReadAllText("lufdata/ann/balance.txt"));
		Assert.Contains("Bar_Stage1_B", File.ReadAllText("lufdata/ann/state_pool.xml"));
		Assert.False(GameState.Instance.hasBuiltSpecialItem);
	}

	[Fact]
	public void DesignCarousel_TheGuestsSpecialItemCounts()
	{
		Play.Boot();
		Play.ToStage1();
		// With 20 cash, the index-2 design refused in the test above now sells for 8 (20 to 12)
		// and counts as the guest's special item.
		Facades<GameDataFacade>.Instance.cash = 20;
		Play.Do("click leftCarousel", "click selectButton");
		Assert.Equal(12, Facades<GameDataFacade>.Instance.cash);
		Assert.True(GameState.Instance.hasBuiltSpecialItem);
	}

	[Fact]
	public void Placement_LowersTheDesignUntilItLands()
	{
		Play.Boot();
		Play.ToStage1();
		// The default design is A. Three seconds after selecting it, the placement screen holds a
		// clone of it.
		Play.Do("click selectButton", "wait 3");
		Assert.Equal("PlacementScreen", Play.Location);
		Transform clone = PlacementScreen.Instance.itemClone;
		Assert.Equal("Bar_Stage1_A(Clone)", clone.name);
		// Before any input, the clone rests between 4.5 and 5 units above its target.
		float resting = clone.position.y - GameState.Instance.itemPosition.y;
		Assert.InRange(resting, 4.5f, 5f);
		int mark = Play.Mark;
		// Holding the vertical axis at -1 lowers the clone by more than one unit in 0.2 seconds.
		Play.Do("axis Vertical -1", "press", "wait 0.2");
		Assert.True(clone.position.y - GameState.Instance.itemPosition.y < resting - 1);
		// After one second in all, the clone sits exactly on itemPosition, over Bar Area 1's x and
		// z. Landing plays the click sound, starts the particles and opens the colour picker.
		Play.Do("wait 0.8", "release");
		Assert.Equal(GameState.Instance.itemPosition, clone.position);
		Vector3 area = GameObject.Find("Bar Area 1").transform.position;
		Assert.Equal(new Vector2(area.x, area.z), new Vector2(clone.position.x, clone.position.z));
		Assert.Contains("Sound: LEGO_Clicks", Play.Since(ref mark));
		Assert.True(GameObject.Find("GamesMaker/Particles/Piece_Together_Particles").particleSystem.isPlaying);
		Assert.Equal("ColourPickerScreen", Play.Location);
	}

	[Fact]
	public void BonusBuild_DropsADesignOnItsAreaWithoutTheBars()
	{
		Play.Boot();
		Play.ToMainCarousel();
		// Bonus areas are reached from the first type on the main carousel. Clicking one enters
		// Bonus mode and hides the task bar.
		Play.Do("click leftCarousel", "click selectButton", "wait 2", "click Bonus Area 6/Hotspot/Hotspot");
		Assert.Equal(GameState.Mode.Bonus, GameState.Instance.mode);
		Assert.Equal("CarouselScreen", Play.Location);
		Assert.False(CarouselScreen.Instance.transform.Find("iconTaskBar").gameObject.activeSelf);
		GameObject hotspotContainer = GameState.Instance.container;
		Play.PlaceSelected();
		Transform clone = PlacementScreen.Instance.itemClone;
		Assert.Equal("Bonus_A(Clone)", clone.name);
		Vector3 area = GameObject.Find("Bonus Area 6").transform.position;
		Assert.Equal(new Vector2(area.x, area.z), new Vector2(clone.position.x, clone.position.z));
		// The placed clone is not parented to the container captured before placement. It is
		// stored in the FreePlay slot of builtItems, not the Bonus slot.
		Assert.NotSame(hotspotContainer, clone.parent.gameObject);
		Assert.Same(GameState.Instance.builtItems[(int)GameState.Mode.FreePlay], clone.gameObject);
		Assert.False(PlacementScreen.Instance.tickBar.gameObject.activeSelf);
		Assert.Equal("ColourPickerScreen", Play.Location);
		Assert.False(ColourPickerScreen.Instance.transform.Find("iconTaskBar").gameObject.activeSelf);
		// A bonus build has a single stage, so Next goes straight to the party question.
		Play.Do("click Next");
		Assert.Equal("HostPartyQuestionScreen", Play.Location);
	}

	[Fact]
	public void ColourPicker_ColoursTheDesignAndMovesOn()
	{
		Play.Boot();
		Play.ToStage1();
		Play.PlaceSelected();
		// Col_2 writes its colour into the _SkinColor of the clone's first material.
		Play.Do("click Col_2");
		Material material = PlacementScreen.Instance.itemClone.GetComponentInChildren<MeshRenderer>().materials[0];
		Assert.Equal(ColorNeuron.HashToColor("AC0712"), material.GetColor("_SkinColor"));
		// Back clears the stored end poses and returns to the carousel without advancing the mode.
		Play.Do("click Back");
		Assert.Null(PlacementScreen.Instance.itemEndPoses);
		Assert.Equal("CarouselScreen", Play.Location);
		Play.PlaceSelected();
		Play.Do("click Next", "wait 2");
		Assert.Equal(GameState.Mode.Stage2, GameState.Instance.mode);
		Assert.Equal("CarouselScreen", Play.Location);
		// After going back and placing again, itemEndPoses holds exactly the one ItemEndPose found
		// in the new clone.
		Play.Do("click backButton", "wait 3");
		Play.PlaceSelected();
		Assert.Equal(new[] { PlacementScreen.Instance.itemClone.GetComponentInChildren<ItemEndPose>() }, PlacementScreen.Instance.itemEndPoses);
	}

	[Fact]
	public void BuildCompletion_CountsTheBuildAndAsksAboutTheParty()
	{
		Play.Boot();
		// BuildAt runs all three stages at the named area, ending on the party question.
		Play.BuildAt("Diving Area 3");
		Assert.Equal("HostPartyQuestionScreen", Play.Location);
		// One finished build counts once, uses up its area, sets the diving flag and activates the
		// stage-1 item's end pose.
		Assert.Equal(1, GameState.Instance.buildCount);
		Assert.False(GamesMaker.Instance.GetBuildArea("Diving Area 3").available);
		Assert.True(GamesMaker.Instance.hasPlacedDiving);
		Assert.True(GameState.Instance.builtItems[(int)GameState.Mode.Stage1].GetComponentInChildren<ItemEndPose>().activated);
		Assert.Equal("Olivia", Play.Gui("HostPartyQuestionScreen/txtName").guiText);
		Assert.Equal("5", Play.Gui("HostPartyQuestionScreen/cashTotal").guiText);
		Assert.True(Play.Gui("HostPartyQuestionScreen/back").active);
		int mark = Play.Mark;
		// Half a second after Next, the music volume is partway through a fade (between 0.3 and
		// 0.7), and the party music has started two seconds later.
		Play.Do("click Next", "wait 0.5");
		Assert.Contains("Metric: Party {buildCount=1}", Play.Since(ref mark));
		Assert.InRange(Facades<AudioFacade>.Instance.musicVol, 0.3f, 0.7f);
		Play.Do("wait 2");
		Assert.Contains("Music: music_party", Play.Since(ref mark));
		Assert.Equal("SceneCompleteScreen", Play.Location);
	}

	[Fact]
	public void SceneComplete_ShowsThePartyThenTheRewards()
	{
		Play.Boot("bea", lufdata => { Directory.CreateDirectory(Path.Combine(lufdata, "bea")); File.WriteAllText(Path.Combine(lufdata, "bea", "balance.txt"), "5"); });
		Play.BuildAt("Bar Area 1");
		// buildCount is forced to 6 before the party, and the rewards follow from it: rating 3 and
		// 3 cash added, so 5 becomes 8, in memory and on disk.
		GameState.Instance.buildCount = 6;
		Play.Do("click Next", "wait 2.1");
		Assert.Equal("SceneCompleteScreen", Play.Location);
		Assert.True(GameObject.Find("GamesMaker/GameGirls/Girl_Npc1").activeSelf);
		Assert.Equal(GameObject.Find("GamesMaker/Locators/SceneComplete/Girl_Npc1").transform.position, GameObject.Find("GamesMaker/GameGirls/Girl_Npc1").transform.position);
		// The party scene switches the sky to night and fades in a black overlay over the first
		// 2.1 seconds.
		Assert.Equal("NightSky", RenderSettings.skybox.name);
		Assert.True(Play.Gui("SceneCompleteScreen/black").alpha > 0.5f);
		Play.Do("wait 4");
		Assert.Equal("RewardsScreen", Play.Location);
		Assert.Equal(3, Facades<GameDataFacade>.Instance.GetRating());
		Assert.Equal(8, Facades<GameDataFacade>.Instance.cash);
		Assert.Equal("8", File.ReadAllText("lufdata/bea/balance.txt"));
		// The cash counter climbs over time: it shows 6 at 1.3 seconds and reaches 8 by 2.8
		// seconds.
		Play.Do("wait 1.3");
		Assert.Equal("6", Play.Gui("RewardsScreen/cashTotal").guiText);
		Play.Do("wait 1.5");
		Assert.Equal("8", Play.Gui("RewardsScreen/cashTotal").guiText);
		GUIEd_Object[] stars = Play.Find<RewardsScreen>("RewardsScreen").stars;
		// The third star is lit and the fourth is not, matching the rating of 3.
		Assert.True(stars[2].gameObject.activeSelf);
		Assert.False(stars[3].gameObject.activeSelf);
		Play.Do("click Next", "wait 2.1");
		Assert.Equal("MainMenu", Play.Location);
	}
}
