/*
 * Shows a rating by tinting a serialized list of star images with either a filled or an empty
 * colour.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Stars : CanvasGroupBased
{
    #region Fields

    [SerializeField]
    private Color empty;
    [SerializeField]
    private Color star;
    [SerializeField]
    private List<Image> stars;

    #endregion

    #region Properties

    public int Count
    {
        set
        {
            // Out-of-range values clamp: 5 with three images fills all three, and -1 fills none.
            int count = Mathf.Clamp(value, 0, stars.Count);

            for (int i = 0; i < stars.Count; i++)
            {
                stars[i].color = i < count ? star : empty;
            }
        }
    }

    #endregion
}
