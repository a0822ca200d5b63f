/*
 * Tolerant comparisons with an absolute 0.01 margin, segment axis detection, time formatting, and
 * score and rating calculation for finished levels.
 */
using System;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// Inclusive absolute tolerance, so 1.00 and 1.01 count as equal. It is also usable as a float
    /// extension.
    /// </summary>
    public static bool Approximately(this float a, float b, float e = 0.01f)
    {
        return Mathf.Abs(a - b) <= e;
    }

    public static bool IsZero(float value)
    {
        return Utils.Approximately(value, 0f);
    }

    public static bool VectorsEqual(Vector3 v1, Vector3 v2)
    {
        return Approximately(v1.x, v2.x) && Approximately(v1.y, v2.y) && Approximately(v1.z, v2.z);
    }

    /// <summary>
    /// Two points on a line parallel to an axis share the other two coordinates. Identical points
    /// give Z.
    /// </summary>
    public static Axis3D GetAxis(Vector3 v1, Vector3 v2)
    {
        if (Approximately(v1.x, v2.x) == true && Approximately(v1.y, v2.y) == true)
            return Axis3D.Z;

        if (Approximately(v1.x, v2.x) == true && Approximately(v1.z, v2.z) == true)
            return Axis3D.Y;

        if (Approximately(v1.y, v2.y) == true && Approximately(v1.z, v2.z) == true)
            return Axis3D.X;

        throw new ArgumentException(string.Format("Не совпадают какие-либо из двух координат векторов {0} и {1}.", v1, v2));
    }

    public static string SecondsToFormat(double seconds)
    {
        // Rounds up to whole seconds and shows only minutes and seconds; e.g. 61.2 gives "01:02",
        // and any hours are not shown.
        return TimeSpan.FromSeconds(Mathf.CeilToInt((float)seconds)).ToString(@"mm\:ss");
    }

    public static int SecondsBetween(float startTime, float endTime)
    {
        // Ceiling of startTime minus endTime, in that order.
        return Mathf.CeilToInt(startTime - endTime);
    }

    public static string SecondsBetweenToFormat(float startTime, float endTime)
    {
        int seconds = SecondsBetween(startTime, endTime);

        return SecondsToFormat(seconds);
    }

    /// <summary>
    /// E.g. MinSteps 5, MaxSteps 9, MinTime 20: scoreBound = 4 * 20 * 10 + 20 = 820. Then 7 steps
    /// in 30 s gives 820 - 3 * 30 + 20 = 750, which scales to about 91.5. A best run with 5 steps
    /// in 20 s gives 820, which is 100.
    /// </summary>
    public static float GetScore(UserData userData, LevelData levelData, int level)
    {
        int delta = levelData.MaxSteps - levelData.MinSteps;
        int scoreBound = ((delta == 0 ? 1 : delta) * levelData.MinTime * 10) + levelData.MinTime;
        float score = scoreBound - ((userData.Steps - levelData.MinSteps + 1) * (float)userData.Duration) + levelData.MinTime;

        // Scales to the 0..100 range and clamps, so slow runs bottom out at 0 rather than going
        // negative.
        score = Mathf.Clamp(Constants.MAX_SCORE * score / scoreBound, 0f, Constants.MAX_SCORE);

        return score;
    }

    /// <summary>
    /// Scores of 75 or more give 3, scores of 50 or more give 2, and anything lower gives 1.
    /// </summary>
    public static int GetRating(float score)
    {
        if (score >= 75)
            return 3;
        else if (score >= 50)
            return 2;

        return 1;
    }
}
