/*
 * Tests the utilities through their public calls, using inputs worked out by hand: texture-pack
 * parsing, steering geometry, a callback state machine, and the spline and angle interpolators.
 * The constructor runs before each test, so each one starts from an empty scene and a fresh log,
 * which the texture-pack test reads for its parse error.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The utilities' public calls.
/// </summary>
public class UtilitiesTests
{
	public UtilitiesTests()
	{
		Play.Quiet();
	}

	[Fact]
	public void TexturePack_ScalesRectsAndSkipsBadLines()
	{
		TexturePack pack = new GameObject("Pack").AddComponent<TexturePack>();
		// Init fails with no texture, and again with a texture and map but no originalSize.
		Assert.False(pack.Init());
		pack.texture = new Texture2D(512, 256);
		pack.map = new TextAsset("star = 100 50 20 10\r\nbroken line\nmoon = 1 x 2 3\n");
		Assert.False(pack.Init());
		pack.originalSize = new Vector2(1024, 512);
		// A 1024×512 original packed into 512×256 halves every rect, so 100 50 20 10 becomes 50 25
		// 10 5. Both line endings parse, and the two bad lines are skipped.
		Assert.True(pack.Init());
		Assert.Equal(new Rect(50, 25, 10, 5), pack.GetRect("star"));
		Assert.Equal(new[] { "star" }, pack.GetNames());
		Assert.False(pack.HasRect("moon"));
		Assert.Contains("Texture Pack Parse Error", Play.Log.ToString());
	}

	[Fact]
	public void MathHelper_AnglesArcsRadiiAndSpeeds()
	{
		// The angle is signed about the up axis: forward to right gives +90, forward to left gives
		// -90.
		Assert.Equal(90, MathHelper.GetAngle(Vector3.forward, Vector3.right, Vector3.up), 3);
		Assert.Equal(-90, MathHelper.GetAngle(Vector3.forward, Vector3.left, Vector3.up), 3);
		Vector3 destination = new Vector3(10, 0, 10);
		// Facing forward from the origin, (10,0,10) lies on a radius-10 circle centred at
		// (10,0,0). A quarter of that circle is 2π·10/4 = 5π. A point straight ahead has no finite
		// arc.
		Assert.Equal(10, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, destination), 3);
		Assert.Equal(5, MathHelper.GetCircleRadius(Vector3.zero, Quaternion.identity, Vector3.right * 10), 3);
		Assert.Equal(new Vector3(10, 0, 0), MathHelper.GetCircleCenter(Vector3.zero, Quaternion.identity, destination));
		Assert.Equal(5 * Mathf.PI, MathHelper.GetArcDistance(Vector3.zero, Quaternion.identity, destination), 3);
		Assert.True(float.IsPositiveInfinity(MathHelper.GetArcDistance(Vector3.zero, Quaternion.identity, Vector3.forward * 5)));
		Assert.Equal(40, MathHelper.GetCircleRadius(20, 1, 10), 3);
		Assert.Equal(10, MathHelper.GetMaxSpeed(10, 1, 10), 3);
		Assert.Equal(Mathf.Sqrt(100000), MathHelper.GetMaxSpeed(float.PositiveInfinity, 1, 10), 1);
		Assert.Equal(1, MathHelper.GetMaxSpeed(Vector3.zero, Quaternion.identity, destination, 0, 1, 0, 0), 3);
	}

	private class Machine : StateMachine
	{
		public string log = string.Empty;
		public enum Id { Walk, Run }

		public Machine()
		{
			addState(Id.Walk, () => log += "w+", () => log += "w", () => log += "w-", "walk anim");
			addState(Id.Run, () => log += "r+", () => log += "r", () => log += "r-", "run anim");
		}
	}

	[Fact]
	public void StateMachine_EndsTheOldStateAndStartsTheNew()
	{
		Machine machine = new Machine();
		// update before any state is set logs nothing. Setting Walk twice runs its enter once, so
		// the log reads w+ w w- r+.
		machine.update();
		machine.setState(Machine.Id.Walk);
		machine.setState(Machine.Id.Walk);
		machine.update();
		machine.setState(Machine.Id.Run);
		Assert.Equal("w+ww-r+", machine.log);
		Assert.Equal("run anim", machine.mainAnim);
		Assert.Equal(Machine.Id.Run, machine.currentStateId);
		// Adding an id twice throws.
		Assert.Throws<System.ArgumentException>(() => machine.addState(Machine.Id.Run, null, null, null, ""));
	}

	[Fact]
	public void Spline_PassesThroughThePathAndMeasuresIt()
	{
		Vector3Spline spline = Vector3Spline.instance;
		// An open path of two points gains a mirrored end point on each side, giving -10 and 20.
		// Halfway along, the curve is at x 5, and its length is 10.
		Vector3[] open = spline.GenerateControlPoints(new[] { Vector3.zero, Vector3.right * 10 }, false);
		Assert.Equal(new[] { Vector3.left * 10, Vector3.zero, Vector3.right * 10, Vector3.right * 20 }, open);
		Assert.Equal(Vector3.right * 5, spline.Interpolate(open, false, 0.5f));
		Assert.Equal(10, spline.GetDistance(open, false, 0, 1, 10), 3);
		Vector3[] square = { Vector3.zero, Vector3.right, new Vector3(1, 0, 1), Vector3.forward };
		Vector3[] closed = spline.GenerateControlPoints(square, true);
		// A closed square of four points gives seven control points, and t 1.25 lands on the
		// second corner.
		Assert.Equal(7, closed.Length);
		Assert.Equal(square[1], spline.Interpolate(closed, true, 1.25f));
		// A path along +x faces yaw 90, and up vectors that all point up keep the roll at 0.
		Assert.Equal(90, spline.InterpolateRotation(open, false, 0.5f).eulerAngles.y, 2);
		Assert.Equal(0, spline.InterpolateRotation(open, new Vector3[] { Vector3.up, Vector3.up, Vector3.up, Vector3.up }, false, 0.5f).eulerAngles.z, 2);
	}

	[Fact]
	public void AngularInterpolation_TurnsTheShortWayRound()
	{
		// From 350 to 10 the curve goes through 0, a 20-degree turn, not the long way through 180.
		float[] banking = LUFAPI.AngularInterpolation.instance.GenerateControlPoints(new float[] { 350, 10 }, false);
		float middle = LUFAPI.AngularInterpolation.instance.Interpolate(banking, false, 0.5f);
		Assert.Equal(0, Mathf.Repeat(middle, 360) > 180 ? Mathf.Repeat(middle, 360) - 360 : Mathf.Repeat(middle, 360), 2);
		Assert.Equal(20, LUFAPI.AngularInterpolation.instance.GetDistance(banking, false, 0, 1, 8), 2);
		Vector3[] open = Vector3Spline.instance.GenerateControlPoints(new[] { Vector3.zero, Vector3.forward * 10 }, false);
		// A constant roll of 30 shows up as a z angle of 30 on the interpolated rotation.
		float[] roll = LUFAPI.AngularInterpolation.instance.GenerateControlPoints(new float[] { 30, 30 }, false);
		Assert.Equal(30, Vector3Spline.instance.InterpolateRotation(open, roll, false, 0.5f).eulerAngles.z, 2);
	}
}
