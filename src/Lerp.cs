/*
 * Moves a point from start to end over a fixed time measured from construction; the caller polls
 * Update each frame.
 */
using UnityEngine;

public class Lerp
{
    private Vector3 start, end;

    private float duration, startTime;

    public Vector3 Update(out bool complete)
    {
        // r isn't clamped, but Vector3.Lerp clamps it, so after completion the result stays at
        // end. complete becomes true once the duration has elapsed.
        float r = (Time.time - startTime) / duration;
        Vector3 result = Vector3.Lerp(start, end, r);

        complete = r >= 1f;

        return result;
    }

    public Lerp(Vector3 start, Vector3 end, float duration)
    {
        this.start = start;
        this.end = end;
        this.duration = duration;

        startTime = Time.time;
    }
}
