/*
 * Draws every WireObject's segments as GL lines after the attached camera renders. Setup must run
 * first to collect the WireObjects in the scene; until then the list is null and nothing draws,
 * and objects created later are missed until Setup runs again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class WireDrawer : MonoBehaviour
{
    [SerializeField]
    private Camera camera;
    [SerializeField]
    private Material material;

    private List<WireObject> wireObjects;

    private void DrawConnectingLines()
    {
        if (wireObjects == null) return;

        if (wireObjects.Count > 0)
        {
            GL.PushMatrix();
            material.SetPass(0);
            GL.LoadProjectionMatrix(camera.projectionMatrix);

            for (int i = 0; i < wireObjects.Count; i++)
            {
                var wireObject = wireObjects[i];
                // Objects destroyed after Setup compare equal to null under Unity's equality and
                // are skipped.
                if (wireObject == null) continue;

                for (int j = 0; j < wireObject.Points.Length; j++)
                {
                    // Segment ends are offsets from the object's world position only; rotation and
                    // scale are not applied.
                    Vector3 start = wireObject.Points[j].Start + wireObject.transform.position;
                    Vector3 end = wireObject.Points[j].End + wireObject.transform.position;

                    GL.Begin(GL.LINES);
                    GL.Color(material.color);
                    GL.Vertex3(start.x, start.y, start.z);
                    GL.Vertex3(end.x, end.y, end.z);
                    GL.End();
                }
            }

            GL.PopMatrix();
        }
    }

    #region Public Methods

    public void Setup()
    {
        wireObjects = FindObjectsOfType<WireObject>().ToList();
    }

    #endregion

    #region MonoBehaviour Methods

    private void OnPostRender()
    {
        DrawConnectingLines();
    }

    private void Start()
    {

    }

    #endregion
}
