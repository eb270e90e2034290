/*
 * Checks game pieces built on a booted game: messages and animations sent to game objects through
 * GameItemFacade, the game screen's footer buttons and timer, the screens that show cash, and the
 * rating kept in GameDataFacade. Play.Find and Play.Gui reach screens and GUI objects by path, and
 * effects are read from their state or from the log.
 */
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// Game items, the game HUD, the small screens and the rating.
/// </summary>
public class GamePieceTests
{
	private class Listener : MonoBehaviour
	{
		public string heard;
		/// <summary>
		/// Unity's SendMessage reaches private methods, so Wave is still called. It joins the
		/// string arguments with commas.
		/// </summary>
		private void Wave(string[] args) { heard = string.Join(",", args); }
	}

	[Fact]
	public void GameItems_TakeAnimationsAndMessagesByName()
	{
		Play.Boot();
		GameItemFacade items = Facades<GameItemFacade>.Instance;
		Listener listener = GameObject.Find("Main Camera").AddComponent<Listener>();
		// A one-string-argument message calls the named method on the named object with arg0 as
		// its argument.
		items.onMessage(Neuron.generate("<SendMessage_1StringArg message=\"Wave\" gameObject=\"Main Camera\" arg0=\"hello\"/>"), null);
		Assert.Equal("hello", listener.heard);
		items.onMessage(Neuron.generate("<PlayAnimation animation=\"CameraPartyPan\" gameObject=\"Main Camera\" speed=\"2\"/>"), null);
		Animation animation = GameObject.Find("Main Camera").animation;
		Assert.True(animation.IsPlaying("CameraPartyPan"));
		// The speed attribute reaches the animation state.
		Assert.Equal(2, animation["CameraPartyPan"].speed);
		items.onMessage(Neuron.generate("<SetAnimTime time=\"1.5\" gameObject=\"Main Camera\"/>"), null);
		Assert.Equal(1.5f, animation["CameraPartyPan"].time);
		int done = 0;
		items.PlayAnimation("Main Camera", "CameraPan", () => done++);
		Play.Do("wait 2.9");
		Assert.Equal(0, done);
		Play.Do("wait 0.2");
		// The completion callback fires exactly once, at a point after 2.9 and before 3.1 seconds.
		Assert.Equal(1, done);
		int mark = Play.Mark;
		items.PlayAnimation("Nobody", "CameraPan");
		items.onMessage(Neuron.generate("<PlayAnimation gameObject=\"Main Camera\"/>"), null);
		string log = Play.Since(ref mark);
		Assert.Contains("no such game object 'Nobody'", log);
		// An unknown object and a PlayAnimation message with no animation both log instead of
		// throwing.
		Assert.Contains("something is missing", log);
		Assert.False(items.DoesContainItem("Nobody"));
	}

	[Fact]
	public void GameScreen_SwapsItsButtonsAndTurnsTheTimer()
	{
		Play.Boot();
		GameScreen game = Play.Find<GameScreen>("Game");
		game.StartIntro();
		// During the intro, the left footer button and the timer are hidden.
		Assert.False(Play.Gui("Game/Footer/Left").active);
		Assert.False(Play.Gui("Game/Header/Paw/Timer").active);
		game.StartGame();
		Assert.True(Play.Gui("Game/Footer/Left").active);
		Assert.False(Play.Gui("Game/Footer/Right").active);
		// Starting the game swaps the footer to its left button and shows the timer.
		Assert.True(Play.Gui("Game/Header/Paw/Timer").active);
		game.SetProgress(0.4f);
		Assert.Equal(0.4f, Play.Gui("Game/Header/Paw/Timer").imageData.material.GetFloat("_Angle"));
		// SetProgress writes the fraction into the timer material's _Angle, and the timer carries
		// this colour.
		Assert.Equal(new Color(1, 0.3f, 0.6f), Play.Gui("Game/Header/Paw/Timer").uniformColor);
		game.EndGame();
		Assert.False(Play.Gui("Game/Footer/Left").active);
		// Ending the game swaps the footer back to the right button.
		Assert.True(Play.Gui("Game/Footer/Right").active);
	}

	[Fact]
	public void SmallScreens_ShowTheCash()
	{
		Play.Boot();
		Facades<GameDataFacade>.Instance.cash = 42;
		// The screen refreshes its cash text when told the location changed, so the text shows the
		// cash that was set.
		GameObject.Find("CallToAction").SendMessage("OnLocationChange");
		Assert.Equal("42", Play.Gui("CallToAction/cashTotal").guiText);
		CashTotal total = GameObject.Find("MainMenu/cashTotal").AddComponent<CashTotal>();
		total.SetText("7");
		Assert.Equal("7", Play.Gui("MainMenu/cashTotal").guiText);
	}

	[Fact]
	public void Rating_GrowsWithBuildsAndTheSpecialItem()
	{
		Play.Boot();
		GameDataFacade data = Facades<GameDataFacade>.Instance;
		GameState.Instance.buildCount = 5;
		// With no special item, 5 builds rate 2 and 9 builds rate 4.
		Assert.Equal(2, data.GetRating());
		GameState.Instance.buildCount = 9;
		Assert.Equal(4, data.GetRating());
		GameState.Instance.hasBuiltSpecialItem = true;
		// Building the special item raises the 9-build rating from 4 to 5.
		Assert.Equal(5, data.GetRating());
		data.selectedGirl = 3;
		data.RecordRating();
		// RecordRating stores the rating under the selected girl. Girls without a record give 0.
		Assert.Equal(5, data.GetRating(3));
		Assert.Equal(0, data.GetRating(2));
		Assert.Equal(0, data.SpecialGirl("Bar_Stage1_C"));
		// SpecialGirl gives the girl index tied to an item, or -1 when none is.
		Assert.Equal(-1, data.SpecialGirl("Bar_Stage1_B"));
		Assert.Equal(3, data.GetItemPrice("Bar_Stage1_B"));
		Assert.True(data.OwnsItem("Bar_Stage1_A"));
	}
}
