/*
 * Rating display whose Value paints the first Value images with fillColor and the rest with
 * emptyColor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Rating : CanvasGroupBased
{
    #region Components

    [SerializeField]
    private Color emptyColor;
    [SerializeField]
    private Color fillColor;

    [SerializeField]
    private List<Image> images;

    #endregion

    #region Properties

    public int Value
    {
        set
        {
            for (var i = 0; i < images.Count; i++)
            {
                // Value 2 on three images fills indices 0 and 1; zero or less empties all of them.
                images[i].color = i <= value - 1 ? fillColor : emptyColor;
            }
        }
    }

    #endregion
}
