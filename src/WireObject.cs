/*
 * Holds serialized line segments, each given as start and end offsets from the object's position,
 * which WireDrawer draws and OnDrawGizmos previews in the editor.
 */
using UnityEngine;

[System.Serializable]
public class Point
{
    public Vector3 Start;
    public Vector3 End;
}

public class WireObject : MonoBehaviour
{
    [SerializeField]
    private Point[] points;

    public Point[] Points
    {
        get { return points; }
    }

    #region MonoBehaviour Methods

    private void Start()
    {
        
    }

    private void OnDrawGizmos()
    {
        for (int i = 0; i < points.Length; i++)
        {
            Debug.DrawLine(points[i].Start + transform.position, points[i].End + transform.position);
        }
    }

    #endregion
}
