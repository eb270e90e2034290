using LUFAPI;
using UnityEngine;

/// <summary>
/// Catmull-Rom spline over Vector3 points. The formula in Interpolate passes through every path
/// point and uses its neighbours only to shape the tangent.
/// </summary>
public class Vector3Spline : AbstractSpline<Vector3>
{
    private Vector3Spline()
    {
    }

    private static Vector3Spline _instance = null;

    /// <summary>
    /// Pads the path with extra points so every real segment has the four neighbours Interpolate
    /// reads. A two-point open path yields four control points.
    /// </summary>
    public override Vector3[] GenerateControlPoints(Vector3[] path, bool closedPath)
    {
        Vector3[] p; // The target buffer with the control points in it.
        var numOfPoints = path.Length; // How many nodes the path has, used to avoid calculating the same value again.

        // If the path is closed, we're going to help make a loop, otherwise 
        // interpolation will break as we go from the last to first point.
        if (closedPath) // Then we add 3 extra control points around the path, and now the loop is connected smoothly.
        {
            // The wrap copies let the closing segment, from the last point back to the first, be
            // interpolated like any other. So t covers n segments instead of n-1.
            p = new Vector3[numOfPoints + 3];
            for (var i = 0; i < numOfPoints; i++) // Then we copy the entire path over into the buffer, positions [1] till [numOfPoints].
            {
                p[i + 1] = path[i];
            }

            p[0] = p[numOfPoints]; // Create control point just before start of path, this is a copy of the end.
            p[numOfPoints + 1] = p[1]; // Create control point immediately after the path, this is a copy of the first.
            p[numOfPoints + 2] = p[2]; // Create second control point just after path, copy of the second point on the path.
        }
        else // For paths that aren't closed, we add control points at the ends.
        {
            p = new Vector3[numOfPoints + 2];
            for (var i = 0; i < numOfPoints; i++) // We also skip a position in the buffer, this will now be used for the first spare control point.
            {
                p[i + 1] = path[i];
            }

            // Reflects the second point through the first, so the curve leaves the start heading
            // along the first segment. For (0,0,0) and (1,0,0) this gives (-1,0,0).
            p[0] = 2 * p[1] - p[2]; // Tip of spare control point at beginning of path is an offset to the start of the path.
            p[numOfPoints + 1] = 2 * p[numOfPoints] - p[numOfPoints - 1]; // Last control point tip is offset from the end of the path.
        }

        return p; // All done, return the newly created buffer.
    }

    public override float GetDistance(Vector3[] controlPoints, bool closedPath, float t1, float t2, int subdivisions)
    {
        // Zero or negative subdivisions give the straight chord between the two points, not the
        // length along the curve.
        if (subdivisions <= 0)
        {
            return Vector3.Distance(Interpolate(controlPoints, closedPath, t1), Interpolate(controlPoints, closedPath, t2));
        }

        var stepSize = (t2 - t1) / subdivisions; // How far we move during each sample step.

        var distance = 0f; // Start with nothing.
        // When t1 is not below t2 the loop never runs and the result is 0.
        while (t1 < t2)
        {
            distance += Vector3.Distance(Interpolate(controlPoints, closedPath, t1), Interpolate(controlPoints, closedPath, t1 + stepSize)); // Add the distance we moved since the last step.
            t1 += stepSize; // Move to next step in spline.
        }

        return distance;
    }

    public override Vector3 Interpolate(Vector3[] controlPoints, bool closedPath, float t)
    {
        if (closedPath)
        {
            if (t > 1 || t < 0)
            {
                t -= Mathf.Floor(t);
            }
        }

        // There is one segment per control point beyond the three padding slots. 6 control points
        // give 3 segments, so t = 0.5 lands on segment 1 with u = 0.5.
        var maxIndex = controlPoints.Length - 3;
        var currentIndex = Mathf.Min(Mathf.FloorToInt(t * maxIndex), maxIndex - 1);
        // Keeps currentIndex + 3 inside the array. On an open path t outside [0, 1] is not
        // wrapped, so u leaves [0, 1] and the end segment is extrapolated.
        currentIndex = Mathf.Clamp(currentIndex, 0, maxIndex - 1);
        var u = t * maxIndex - currentIndex;

        var a = controlPoints[currentIndex];
        var b = controlPoints[currentIndex + 1];
        var c = controlPoints[currentIndex + 2];
        var d = controlPoints[currentIndex + 3];

        return 0.5f * ((-a + 3f * b - 3f * c + d) * (u * u * u) + (2f * a - 5f * b + 4f * c - d) * (u * u) + (-a + c) * u + 2f * b);
    }

    public virtual Quaternion InterpolateRotation(Vector3[] controlPoints, bool closedPath, float t)
    {
        // The heading is a central difference over a tiny step in t, not in distance.
        var positionT = Interpolate(controlPoints, closedPath, t - 0.00001f);
        var positionTPlusOne = Interpolate(controlPoints, closedPath, t + 0.00001f);
        return Quaternion.LookRotation(positionTPlusOne - positionT);
    }

    public virtual Quaternion InterpolateRotation(Vector3[] positionControlPoints, Vector3[] upVectorControlPoints, bool closedPath, float t)
    {
        var positionT = Interpolate(positionControlPoints, closedPath, t - 0.00001f);
        var positionTPlusOne = Interpolate(positionControlPoints, closedPath, t + 0.00001f);
        // Sampled at the same t, so the up points must come from a path with the same node count
        // and closedPath to line up with the positions.
        var upVector = Interpolate(upVectorControlPoints, closedPath, t);

        return Quaternion.LookRotation(positionTPlusOne - positionT, upVector);
    }

    public virtual Quaternion InterpolateRotation(Vector3[] positionControlPoints, float[] bankingControlPoints, bool closedPath, float t)
    {
        var positionT = Interpolate(positionControlPoints, closedPath, t - 0.00001f);
        var positionTPlusOne = Interpolate(positionControlPoints, closedPath, t + 0.00001f);
        var bankingAngle = AngularInterpolation.instance.Interpolate(bankingControlPoints, closedPath, t);

        // Banking is applied after the heading, rolling about the local forward axis by
        // bankingAngle degrees.
        return Quaternion.LookRotation(positionTPlusOne - positionT) * Quaternion.Euler(0, 0, bankingAngle);
    }

    public static Vector3Spline instance
    {
        get
        {
            // Created on first access and shared afterwards.
            return _instance ?? (_instance = new Vector3Spline());
        }
    }
}
