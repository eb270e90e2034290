/*
 * Steering helpers for moving from a position and heading toward a point. They find the circle
 * that leaves along the heading and passes through the point, along with its center and arc
 * length. They also give the friction-limited speed for a turn from v² = r·grip·gravity. The
 * seven-argument GetMaxSpeed chains the radius, the arc length and the cornering speed into one
 * speed limit.
 */
using UnityEngine;

public class MathHelper
{
    /// <summary>
    /// Signed angle in degrees from v1 to v2, in the range -180 to 180, positive when their cross
    /// product points along normal.
    /// </summary>
    public static float GetAngle(Vector3 v1, Vector3 v2, Vector3 normal)
    {
        return Mathf.Atan2(Vector3.Dot(normal, Vector3.Cross(v1, v2)), Vector3.Dot(v1, v2))*Mathf.Rad2Deg;
    }

    public static float GetArcDistance(Vector3 originPosition, Quaternion originRotation, Vector3 destinationPosition)
    {
        var radius = GetCircleRadius(originPosition, originRotation, destinationPosition);

        // A destination straight ahead gives an infinite or NaN radius, so there is no arc and the
        // distance is reported as infinite.
        if (float.IsInfinity(radius) || float.IsNaN(radius))
        {
            return float.PositiveInfinity;
        }

        var center = GetCircleCenter(originPosition, originRotation, destinationPosition);

        var angle = Vector3.Angle(originPosition - center, destinationPosition - center);

        // Arc length from the central angle in degrees: radius 5 and 180 degrees give 5π, about
        // 15.7.
        return 2*Mathf.PI*radius*angle/360;
    }

    public static Vector3 GetCircleCenter(Vector3 originPosition, Quaternion originRotation, Vector3 destinationPosition)
    {
        var radius = GetCircleRadius(originPosition, originRotation, destinationPosition);

        // Sign is +1 when the destination lies to the right of the heading about its local up,
        // putting the center on the right; Mathf.Sign also returns +1 for 0.
        var sign = Mathf.Sign(GetAngle(originRotation*Vector3.forward, destinationPosition - originPosition, originRotation*Vector3.up));

        return originPosition + originRotation*Vector3.right*sign*radius;
    }

    public static float GetCircleRadius(Vector3 originPosition, Quaternion originRotation, Vector3 destinationPosition)
    {
        var angle = Mathf.Deg2Rad*(Vector3.Angle(originRotation*Vector3.forward, destinationPosition - originPosition));

        // Computes d / (2 sin θ), with θ the angle between the heading and the destination: the
        // circle that leaves along the heading and passes through the destination. d = 10 at 90°
        // gives 5, and 0° divides by zero.
        return Mathf.Abs(Vector3.Distance(originPosition, destinationPosition) / (2 * Mathf.Sin(angle)));
    }

    public static float GetCircleRadius(float maxSpeed, float grip, float gravity)
    {
        // Inverse of GetMaxSpeed: speed 20, grip 1 and gravity 10 give a radius of 40.
        return Mathf.Abs(maxSpeed*maxSpeed/(grip*gravity));
    }

    public static float GetMaxSpeed(float radius, float grip, float gravity)
    {
        if (float.IsInfinity(radius) || float.IsNaN(radius))
        {
            // Caps a straight path at radius 10000 so the speed stays finite.
            radius = 10000f;
        }

        return Mathf.Sqrt(Mathf.Abs(radius*grip*gravity));
    }
 
    public static float GetMaxSpeed(Vector3 originPosition, Quaternion originRotation, Vector3 destinationPosition, float destinationSpeed, float grip, float deceleration, float gravity)
    {
        var radius = GetCircleRadius(originPosition, originRotation, destinationPosition);
        var arcDistance = GetArcDistance(originPosition, originRotation, destinationPosition);
        var maxSpeed = GetMaxSpeed(radius, grip, gravity);       

        // Takes the lower of the cornering limit and destinationSpeed plus arcDistance times
        // deceleration, never below 1. A cornering limit of 20, destination speed 5, arc 10 and
        // deceleration 1 give 15. An infinite arc leaves the cornering limit for radius 10000.
        return Mathf.Max(1, Mathf.Min(maxSpeed, destinationSpeed + arcDistance * deceleration));
    }
}
