/*
 * Drives the GUI layer with simulated mouse, touch and frames. Panel boots the game and builds a
 * shown GUIEd_Screen with a Receiver on it. Gui adds child GUI objects with a rect and,
 * optionally, input. The tests then read button states, signals, enabling, fades, sounds, cameras
 * and shared materials. PointAt and Mouse each set input and run one engine frame, so every step
 * is processed before the next assertion. Receiver records the signals and screen messages that
 * reach the panel as one growing string.
 */
using TorroNor;
using UnityEngine;
using Xunit;

/// <summary>
/// The GUI layer: input over GUI objects, screens, buttons, fades and the render setup.
/// </summary>
public class GuiTests
{
	private class Receiver : MonoBehaviour
	{
		public string heard = string.Empty;
		/// <summary>
		/// Signal methods receive either the sending GUI object or the signal's argument string, as
		/// their parameter types show.
		/// </summary>
		private void Pressed(GUIEd_Object sender) { heard += "pressed " + sender.name + ";"; }
		private void Released(string argument) { heard += "released " + argument + ";"; }
		/// <summary>
		/// OnScreenActivated adds "shown;" when the panel is shown. Tests that check exact signal
		/// text strip it.
		/// </summary>
		private void OnScreenActivated() { heard += "shown;"; }
	}

	private GUIEd_Screen _screen;
	private Receiver _receiver;

	/// <summary>
	/// Rects are in screen pixels measured from the top. Only objects with takesInput react to the
	/// pointer by themselves.
	/// </summary>
	private GUIEd_Object Gui(Transform parent, string name, Rect rect, bool takesInput = false)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent;
		GUIEd_Object gui = go.AddComponent<GUIEd_Object>();
		gui.rect = rect;
		gui.takesInput = takesInput;
		return gui;
	}

	/// <summary>A shown screen of GUI objects, added to the started game.</summary>
	private void Panel(System.Action build)
	{
		Play.Boot();
		// The build callback runs while Engine.loading is set. EndLoad clears it, and a 0.1-second
		// wait lets frames pass before any input is simulated.
		Engine.loading = true;
		_screen = new GameObject("Panel").AddComponent<GUIEd_Screen>();
		_screen.isActive = true;
		_receiver = _screen.gameObject.AddComponent<Receiver>();
		build();
		Engine.EndLoad();
		Play.Do("wait 0.1");
	}

	private static void PointAt(float x, float y)
	{
		// Rects count y down from the top, while Input.mousePosition counts it up from the bottom.
		// With a screen 768 high, y 110 becomes 658.
		Input.mousePosition = new Vector3(x, Screen.height - y, 0);
		Engine.Frame();
	}

	private static void Mouse(bool held)
	{
		Input.SetMouseButton(0, held);
		Engine.Frame();
	}

	[Fact]
	public void Pointer_ReachesStatesSignalsAndDelegatesOfOneButtonAtATime()
	{
		GUIEd_Object first = null, second = null;
		string delegates = string.Empty;
		Panel(() =>
		{
			first = Gui(_screen.transform, "First", new Rect(100, 100, 50, 20), true);
			// Both buttons share one rect, so the same point is over both. The asserts show only
			// first takes the press.
			second = Gui(_screen.transform, "Second", new Rect(100, 100, 50, 20), true);
			first.onOverState = Gui(first.transform, "Glow", new Rect(0, 0, 10, 10));
			first.onPressSignals = new GUISignals { signals = new[] { new GUISignal { target = _screen.gameObject, message = "Pressed" } } };
			first.onReleaseSignals = new GUISignals { signals = new[] { new GUISignal { target = _screen.gameObject, message = "Released", argument = "ok" } } };
		});
		first.OnMouseHeld = () => delegates += "held;";
		first.OnMouseOut = () => delegates += "out;";
		PointAt(125, 110);
		Assert.Equal("Over", first.state);
		// Being over shows the onOverState object, and pressing hides it again.
		Assert.True(first.onOverState._object.active);
		PointAt(500, 500);
		Assert.Equal("Leave", first.state);
		PointAt(125, 110);
		Mouse(true);
		Assert.Equal("Press", first.state);
		Assert.NotEqual("Press", second.state);
		Assert.False(first.onOverState._object.active);
		Mouse(true);
		// A second frame with the button still down moves Press on to Held.
		Assert.Equal("Held", first.state);
		Mouse(false);
		Assert.Equal("pressed First;released ok;", _receiver.heard.Replace("shown;", ""));
		// "out;" comes from the move to (500, 500) and "held;" from the second held frame. The
		// release signals come out as pressed then released with the argument.
		Assert.Equal("out;held;", delegates);
		PointAt(125, 110);
		Input.SetMouseButton(1, true);
		// The right mouse button also presses.
		Engine.Frame();
		Assert.Equal("Press", first.state);
		Input.SetMouseButton(1, false);
		// After the release, a few frames of pointing settle back to Over.
		for (int frame = 0; frame < 3; frame++)
			PointAt(125, 110);
		Assert.Equal("Over", first.state);
		// Turning the screen's dock off makes its buttons leave.
		_screen.dock.active = false;
		Assert.Equal("Leave", first.state);
	}

	[Fact]
	public void Drag_StaysInsideTheParentAndRecordsTheOverflow()
	{
		GUIEd_Object knob = null;
		Panel(() =>
		{
			GUIEd_Object track = Gui(_screen.transform, "Track", new Rect(0, 0, 200, 100));
			// The knob starts at x 100 inside a 200-wide track and is 50 wide, so it can move
			// right by at most 50, to 150.
			knob = Gui(track.transform, "Knob", new Rect(100, 0, 50, 20), true);
		});
		knob._object.setValue("dragOnHeld", true);
		PointAt(125, 10);
		Mouse(true);
		// The pointer grabs the knob 25 in and moves from 125 to 185, asking for an offset of 160.
		// The offset stops at 150 and the 10 left over is kept as dragOverflowX.
		for (int x = 145; x <= 185; x += 20)
			PointAt(x, 10);
		Assert.Equal(150, knob._object.bounds.xoffset);
		Assert.Equal(10, knob._object.getNumber("dragOverflowX"), 3);
	}

	[Fact]
	public void Touch_PressesHoldsAndReleases()
	{
		GUIEd_Object button = null;
		Panel(() => button = Gui(_screen.transform, "Button", new Rect(100, 100, 50, 20), true));
		// Touch positions use the same bottom-up y as the mouse.
		Touch touch = new Touch { fingerId = 3, position = new Vector2(120, Screen.height - 110), phase = TouchPhase.Began };
		Input.touches = new[] { touch };
		Engine.Frame();
		Assert.Equal("Press", button.state);
		touch.phase = TouchPhase.Moved;
		Input.touches = new[] { touch };
		Engine.Frame();
		Assert.Equal("Held", button.state);
		touch.phase = TouchPhase.Ended;
		Input.touches = new[] { touch };
		Engine.Frame();
		// The touch phases Began, Moved and Ended map to Press, Held and Release.
		Assert.Equal("Release", button.state);
		// Clears the touch so later frames see no finger.
		Input.touches = new Touch[0];
	}

	[Fact]
	public void InputWithoutEditorObject_SendsItsSynapses()
	{
		GUIEd_Object bare = null;
		Panel(() => bare = Gui(_screen.transform, "Bare", new Rect(100, 100, 50, 20)));
		// The object has no takesInput, but an added GUIInputButton with an onPress synapse makes
		// a press follow the Main Menu link.
		bare._object.add("<GUIInputButton name=\"input\"><synapse name=\"onPress\" ref=\"/FlowFacade\" link=\"Main Menu\">followLink</synapse></GUIInputButton>");
		PointAt(120, 110);
		Mouse(true);
		Assert.Empty(Engine.exceptions);
		Assert.Equal("MainMenu", Play.Location);
	}

	[Fact]
	public void Messages_TurnButtonsOffAndOn()
	{
		GUIEd_Object button = null;
		Panel(() => button = Gui(_screen.transform, "Button", new Rect(100, 100, 50, 20), true));
		// An object built with takesInput has a GUIInputButton child named "input".
		GUIInputButton input = (GUIInputButton)button._object.tryGetChild("input");
		Assert.True(input.Enabled);
		Assert.Contains("shown;", _receiver.heard);
		Facades<GUILayoutFacade>.Instance.SendMessage(button._object, GUILayoutFacade.Message.NonInteractive, null);
		Assert.False(input.Enabled);
		PointAt(120, 110);
		// A non-interactive button ignores the pointer, so its state stays empty.
		Assert.Equal(string.Empty, button.state);
		Facades<GUILayoutFacade>.Instance.SendMessage(button._object, GUILayoutFacade.Message.Interactive, null);
		Assert.True(input.Enabled);
		_screen.dock.active = false;
		// Hiding the dock also disables the input, and showing it again enables it.
		Assert.False(input.Enabled);
		_screen.dock.active = true;
		Assert.True(input.Enabled);
	}

	[Fact]
	public void Fader_FadesTheObjectsAlpha()
	{
		GUIEd_Object black = null;
		Panel(() => black = Gui(_screen.transform, "Black", new Rect(0, 0, 10, 10)));
		Fader fader = black.gameObject.AddComponent<Fader>();
		fader.fadeDuration = 1;
		fader.fadeType = Fader.FadeType.Linear;
		black.gameObject.SendMessage("OnFade");
		Play.Do("wait 0.5");
		// With a linear fade of 1 second, alpha is about half after 0.5 seconds. After 1.1 seconds
		// it is 0, corner colours included.
		Assert.InRange(black._object.alpha, 0.45f, 0.55f);
		Play.Do("wait 0.6");
		Assert.Equal(0, black._object.alpha);
		Assert.Equal(0, black.topRight.a);
	}

	[Fact]
	public void Button_ShowsItsStatesPlaysItsSoundsAndLocks()
	{
		Button button = null, plain = null;
		Panel(() =>
		{
			GUIEd_Object bare = Gui(_screen.transform, "Plain", new Rect(300, 100, 50, 20), true);
			Gui(bare.transform, "Locked", new Rect(0, 0, 5, 5));
			plain = bare.gameObject.AddComponent<Button>();
			plain.downSound = "plain";
			plain.isLocked = true;
			GUIEd_Object gui = Gui(_screen.transform, "Button", new Rect(100, 100, 50, 20), true);
			// The state children Rollover, Down, Locked and Indicator are found by name and shown
			// for the matching state.
			foreach (string state in new[] { "Rollover", "Down", "Locked", "Indicator" })
				Gui(gui.transform, state, new Rect(0, 0, 5, 5));
			button = gui.gameObject.AddComponent<Button>();
			button.overSound = "over";
			button.downSound = "down";
			button.releaseSound = "up";
			button.outSound = "out";
		});
		int mark = Play.Mark;
		PointAt(120, 110);
		Assert.True(Play.Gui("Panel/Button/Rollover").visible);
		PointAt(500, 500);
		Assert.False(Play.Gui("Panel/Button/Rollover").visible);
		PointAt(120, 110);
		Mouse(true);
		Assert.True(Play.Gui("Panel/Button/Down").visible);
		Mouse(false);
		Assert.False(Play.Gui("Panel/Button/Down").visible);
		// Each sound logs once per event: over, out on leaving, over again, down on press and up
		// on release.
		Assert.Equal("Sound: over at volume 1\nSound: out at volume 1\nSound: over at volume 1\nSound: down at volume 1\nSound: up at volume 1\n", Play.Since(ref mark).Replace("\r", ""));
		PointAt(500, 500);
		Play.Do("wait 0.25");
		// When idle, the indicator bobs 10 units on a sine wave with one cycle per second of
		// Time.time.
		Assert.Equal(10 * Mathf.Sin(Time.time * Mathf.PI * 2), GameObject.Find("Panel/Button/Indicator").transform.localPosition.y, 3);
		button.isLocked = true;
		Assert.True(Play.Gui("Panel/Button/Locked").visible);
		PointAt(120, 110);
		Assert.False(Play.Gui("Panel/Button/Rollover").visible);
		// A locked button shows Locked, ignores the pointer and plays no sound.
		Assert.Equal(string.Empty, Play.Since(ref mark));
		Assert.True(Play.Gui("Panel/Plain/Locked").visible);
		plain.isLocked = false;
		PointAt(320, 110);
		Mouse(true);
		Mouse(false);
		// The plain button has only a Locked child, yet once unlocked it still plays its press
		// sound without an engine exception.
		Assert.Contains("Sound: plain", Play.Since(ref mark));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void SoundButton_TurnsAllSoundOffAndShowsTheCross()
	{
		Play.Boot();
		Play.Do("click SoundToggle");
		Assert.False(Facades<AudioFacade>.Instance.areAllSoundsEnabled);
		// Each click flips all sound and shows or hides the cross to match.
		Assert.True(Play.Gui("HUD/SoundToggle/Cross").visible);
		Play.Do("click SoundToggle");
		Assert.True(Facades<AudioFacade>.Instance.areAllSoundsEnabled);
		Assert.False(Play.Gui("HUD/SoundToggle/Cross").visible);
	}

	[Fact]
	public void Render_MakesTheCamerasAndSharesMaterials()
	{
		Play.Boot();
		GUIRenderFacade render = Facades<GUIRenderFacade>.Instance;
		Assert.Equal(10, render.GetCamera("GUICamera").depth);
		Assert.Equal(102, render.GetCamera("GUICamera").farClipPlane);
		Assert.Equal(11, render.GetCamera("GUIOverlayCamera").depth);
		// The overlay camera sits one above the GUI camera and starts disabled.
		Assert.False(render.GetCamera("GUIOverlayCamera").enabled);
		Assert.NotNull(GameObject.Find("GUICamera").GetComponent<DontDestroyOnLoad>());
		render.AddCamera("Extra");
		Assert.Equal(10, render.GetCamera("Extra").depth);
		// Added cameras take the GUI camera's depth and start enabled.
		Assert.True(render.GetCamera("Extra").enabled);
		Screen.height = 600;
		render.Refresh();
		// After Refresh, the orthographic size is half the screen height: 600 gives 300, one unit
		// per pixel.
		Assert.Equal(300, render.GetCamera("Extra").orthographicSize);
		// Restores the height the other tests expect.
		Screen.height = 768;
		Material shared = render.GetSharedGuiMaterial("Font", new Texture2D(8, 8));
		Assert.Same(shared, render.GetSharedGuiMaterial("Font"));
		// Materials are shared by name, so a later call without a texture returns the cached one.
		// A null name gives null.
		Assert.Null(render.GetSharedGuiMaterial(null));
	}

	[Fact]
	public void TextStyle_PutsItsSettingsIntoTheNewestMaterialOfEachName()
	{
		Play.Quiet();
		GUIEd_TextStyle settings = new GameObject("Title").AddComponent<GUIEd_TextStyle>();
		settings.outlinesize = 5;
		settings.glowx = 4;
		GUITextStyle style = new GUITextStyle(settings);
		Material old = new Material(Shader.Find("Text")) { name = "Title" }, newest = new Material(Shader.Find("Text")) { name = "Title" };
		newest.mainTexture = new Texture2D(256, 64);
		Material closed = new Material(Shader.Find("Text")) { name = "Closed" };
		style.AddMaterial(closed);
		// A material destroyed after being added is passed over by ConfigureShaders.
		Object.Destroy(closed);
		style.AddMaterial(old);
		style.AddMaterial(newest);
		style.ConfigureShaders();
		Assert.False(old.HasProperty("_Edge"));
		// Only the newest material named Title gets the settings. The older one gets no _Edge.
		Assert.Equal(new Vector4(0.5f, 0.4f, 0, 0), newest.GetVector("_Edge"));
		Assert.Equal(1.5f, newest.GetVector("_Outline").y, 4);
		// The glow of 4 is divided by the 256-pixel texture width: 4 / 256 = 0.015625.
		Assert.Equal(0.015625f, newest.GetVector("_Glow").x, 6);
		// The style takes its name from the settings object.
		Assert.Equal("Title", style.getName());
	}

	[Fact]
	public void DistanceField_ScalesPixelsAndDrawsTheTestTexture()
	{
		Play.Quiet();
		Material material = new Material(Shader.Find("Distance"));
		material.mainTexture = new Texture2D(256, 128);
		DistanceFieldTextureScaling.Adjust(material);
		// Adjust stores the texture's width and height and their inverses: (256, 128, 1/256,
		// 1/128).
		Assert.Equal(new Vector4(256, 128, 1 / 256f, 1 / 128f), material.GetVector("_TexturePixelScaling"));
		GameObject tester = new GameObject("Tester");
		tester.AddComponent<MeshRenderer>();
		GameObject comparison = new GameObject("Comparison");
		comparison.AddComponent<MeshRenderer>();
		tester.AddComponent<DistanceFieldTester>().comparison = comparison;
		Engine.Frame(0.5f);
		Texture2D field = (Texture2D)tester.renderer.material.mainTexture;
		Assert.Equal(0, field.GetPixel(0, 0).a);
		Assert.Equal(1, field.GetPixel(20, 16).a);
		// After one frame the tester shows a generated field, transparent at the corner and opaque
		// at (20, 16). The comparison is red there.
		Assert.Equal(1, ((Texture2D)comparison.renderer.material.mainTexture).GetPixel(20, 16).r);
		Engine.Frame(0.5f);
		// A later frame keeps the same texture rather than making a new one.
		Assert.Same(field, tester.renderer.material.mainTexture);
	}
}
