/*
 * Describes a turn about an axis through a point, splitting the angle into magnitude and sign and
 * deriving the turn's duration.
 */
using UnityEngine;

public struct Angle
{
    public readonly float Value;
    public readonly int Sign;
    public readonly bool Is90;

    public Angle(float value)
    {
        // Mathf.Sign(0) returns 1, so a zero angle counts as positive.
        Sign = Mathf.Sign(value) >= 0 ? 1 : -1;
        Value = Mathf.Abs(value);
        Is90 = Utils.Approximately(Value, 90f);
    }
}

public struct Rotation
{
    public readonly Vector3 Point;
    public readonly Vector3 Axis;

    public readonly Angle Angle;
    public readonly float Duration;

    public Rotation(Vector3 point, Vector3 axis, float angle)
    {
        Point = point;
        Angle = new Angle(angle);
        Axis = axis;
        // A 90° turn (±0.01) takes 0.25 s and any other angle 0.5 s. E.g. -180 gives Sign -1,
        // Value 180 and Duration 0.5.
        Duration = (Angle.Is90 ? 1f : 2f) * Constants.ROTATION_DURATION;
    }
}
