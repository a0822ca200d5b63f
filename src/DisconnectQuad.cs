/*
 * Quad that gives four points, one unit each way along its local right and forward axes from
 * SpecialPoint.
 */
using UnityEngine;

public class DisconnectQuad : Quad
{
    public Vector3[] GetPoints()
    {
        return new Vector3[] {
            SpecialPoint + transform.right,
            SpecialPoint - transform.right,
            SpecialPoint + transform.forward,
            SpecialPoint - transform.forward};
    }
}
