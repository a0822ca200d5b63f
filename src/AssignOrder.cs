/*
 * Editor helpers for a parent of Quad children, running in edit mode. One renames the children
 * with per-type numbers; the other logs pairs of children at the same position. Every child is
 * expected to carry a Quad component.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class AssignOrder : MonoBehaviour
{
    #region Private Fields

    private Dictionary<Type, int> quadsCount;

    #endregion

    #region Public Methods

    public void Assign()
    {
        List<Quad> quads = new List<Quad>();
        quadsCount = new Dictionary<Type, int>();

        for (int i = 0; i < transform.childCount; i++)
        {
            Quad quad = transform.GetChild(i).GetComponent<Quad>();
            quads.Add(quad);

            // The runtime type is used, so each Quad subclass gets its own counter.
            Type typeOfQuad = quad.GetType();

            if (!quadsCount.ContainsKey(typeOfQuad))
            {
                quadsCount.Add(typeOfQuad, 0);
            }
            // Для того, чтобы первый элемент был в поиске проше.
            quadsCount[typeOfQuad]++;

            // After the increment the count starts at 1, so names are zero-based: children of
            // types A, B, A become "A (0)", "B (0)", "A (1)".
            transform.GetChild(i).name = $"{typeOfQuad.Name} ({quadsCount[typeOfQuad] - 1})";
        }
    }

    public void FindDublicates()
    {
        for (int i = 0; i < transform.childCount - 1; i++)
        {
            Quad a = transform.GetChild(i).GetComponent<Quad>();
            for (int j = i + 1; j < transform.childCount; j++)
            {
                Quad b = transform.GetChild(j).GetComponent<Quad>();
                // Each unordered pair is compared once, and Unity's Vector3 == treats very close
                // positions as equal.
                if (a.transform.position == b.transform.position)
                {
                    Debug.Log(a.name + " = " + b.name);
                }
            }
        }
    }

    #endregion

    #region Unity Methods

    private void Start()
    {

    }


    #endregion
}
