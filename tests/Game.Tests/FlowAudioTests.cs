/*
 * Drives screen links, location changes, music and sound, metrics and scene sound components
 * through a booted game, checking each result in the game's text log. Play.Mark and Play.Since(ref
 * mark) read only the log lines written after a mark and move the mark forward, so each assertion
 * sees just what its own step wrote. Listener is a detached Neuron that logs each location change
 * it is told about. This lets the order of notification be read from the log.
 */
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// The screen flow, the sound and the metrics.
/// </summary>
public class FlowAudioTests
{
	/// <summary>
	/// Built with no parent and a fresh "listener" element. Each message it gets is logged as its
	/// "from" and "to" texts.
	/// </summary>
	private class Listener : Neuron
	{
		public Listener() : base(null, new CreationParameters(new System.Xml.XmlDocument().CreateElement("listener"))) { }

		public override void onMessage(Neuron messageItem, Neuron resultItem)
		{
			Debug.Log("Told: " + messageItem.getText("from") + " to " + messageItem.getText("to"));
		}
	}

	[Fact]
	public void Screens_FollowLinksThroughTheScreensLocationAndGoBack()
	{
		Play.Boot();
		Play.ToMainMenu();
		int mark = Play.Mark;
		Screens.Instance.FollowLink("Party Invite Screen");
		// Carriage returns are stripped so the expected newlines match on any platform. Following
		// a screen link first moves the flow from MainMenu to the Screens location and only then
		// to PartyInviteScreen.
		Assert.Contains("Flow: MainMenu -> Screens by 'Screens'\nLink followed to Screens from MainMenu\nFlow: Screens -> PartyInviteScreen", Play.Since(ref mark).Replace("\r", ""));
		Screens.Instance.AddLinkToVisitStack("Party Invite Screen");
		Screens.Instance.FollowLink("Build Intro Screen");
		// Going back returns to the location the visit stack recorded before the Build Intro link.
		// A second GoBack reaches MainMenu.
		Screens.Instance.GoBack();
		Assert.Equal("PartyInviteScreen", Play.Location);
		Screens.Instance.GoBack();
		Assert.Equal("MainMenu", Play.Location);
	}

	[Fact]
	public void Flow_TellsTheTargetsFirstAndRefusesUnknownLinks()
	{
		Play.Boot();
		Facades<FlowFacade>.Instance.AddLocationChangeTarget(new Listener());
		int mark = Play.Mark;
		Facades<FlowFacade>.Instance.FollowLink("Nowhere");
		// An unknown link leaves the location unchanged and logs why.
		Assert.Equal("Intro", Play.Location);
		Assert.Contains("no link 'Nowhere' from Intro", Play.Since(ref mark));
		Facades<FlowFacade>.Instance.FollowLink("Main Menu");
		string log = Play.Since(ref mark);
		// The listener's line must appear before "Link followed", so location-change targets are
		// told before the link is logged as followed.
		Assert.True(log.IndexOf("Told: Intro to MainMenu") >= 0 && log.IndexOf("Told: Intro to MainMenu") < log.IndexOf("Link followed from Intro to Main Menu"));
		Assert.True(Play.Find<GUIEd_Screen>("MainMenu").isActive);
		Assert.False(Play.Find<GUIEd_Screen>("Intro").isActive);
	}

	[Fact]
	public void Audio_IsSilentWhileOffAndFadesMusicIn()
	{
		Play.Boot();
		AudioFacade audio = Facades<AudioFacade>.Instance;
		audio.StartMusic("music_test", 1, 0.5f);
		// Music started with a fade begins silent.
		Assert.Equal(0, audio.musicVolume);
		Play.Do("wait 0.5");
		Assert.InRange(audio.musicVolume, 0.2f, 0.3f);
		audio.musicVol = 0.5f;
		Play.Do("wait 1");
		// After musicVol is set to 0.5 and a further second passes, the music volume settles at
		// 0.25 to 3 decimals.
		Assert.Equal(0.25f, audio.musicVolume, 3);
		audio.ToggleAllSound();
		int mark = Play.Mark;
		audio.PlaySound("splash");
		// With all sound off, music is silenced and PlaySound writes nothing to the log.
		Assert.Equal(0, audio.musicVolume);
		Assert.DoesNotContain("splash", Play.Since(ref mark));
		audio.ToggleAllSound();
		audio.PlaySound("splash", 0.5f);
		// Once sound is back on, a sound played with a volume logs that volume.
		Assert.Contains("Sound: splash at volume 0.5", Play.Since(ref mark));
	}

	[Fact]
	public void Tracking_LogsEachMetricWithItsData()
	{
		Play.Boot();
		Facades<TrackingFacade>.Instance.setMetricData("item", "Bar");
		Facades<TrackingFacade>.Instance.LogCustomMetric("UnlockedItem");
		Facades<TrackingFacade>.Instance.LogCustomMetric("Party");
		Assert.Contains("Metric: UnlockedItem {item=Bar}", Play.Log.ToString());
		// Party logs with empty data, so the item value set before UnlockedItem is not carried
		// into the next metric.
		Assert.Contains("Metric: Party {}", Play.Log.ToString());
	}

	[Fact]
	public void SceneSounds_PlayOnClickAndOnSpawn()
	{
		Play.Boot();
		GameObject pool = new GameObject("Pool");
		// The collider is what lets the click hit the pool.
		pool.AddComponent<BoxCollider>();
		pool.AddComponent<ClickPlaySound>().sound = "splash";
		int mark = Play.Mark;
		Play.Do("click Pool");
		Assert.Contains("Sound: splash", Play.Since(ref mark));

		GameObject duck = new GameObject("Duck");
		Engine.MakePrefab(duck);
		GameObject area = new GameObject("Spawner");
		// The spawner stays inactive while its prefab, timing and sounds are set, then is turned
		// on once they are all in place.
		area.SetActive(false);
		area.transform.position = new Vector3(10, 0, 0);
		// A box collider scaled by 4 at x 10 spans 8 to 12 on x, and by 2 at y 0 spans -1 to 1 on
		// y. These are the ranges checked below.
		area.transform.localScale = new Vector3(4, 2, 4);
		area.AddComponent<BoxCollider>();
		RandomSpawner spawner = area.AddComponent<RandomSpawner>();
		spawner.obj = duck;
		spawner.minTime = spawner.maxTime = 1;
		spawner.sounds = new[] { "quack" };
		area.SetActive(true);
		Play.Do("wait 1.5");
		GameObject[] ducks = Engine.Named("Duck(Clone)");
		// With both times at 1 second, two clones exist after 1.5 seconds.
		Assert.Equal(2, ducks.Length);
		Assert.InRange(ducks[0].transform.position.x, 8, 12);
		Assert.InRange(ducks[0].transform.position.y, -1, 1);
		Assert.Contains("Sound: quack", Play.Since(ref mark));
		area.SetActive(false);
		Play.Do("wait 1");
		// Deactivating the spawner stops it: a further second adds no clones.
		Assert.Equal(2, Engine.Named("Duck(Clone)").Length);
	}
}
