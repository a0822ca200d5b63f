/*
 * Marks a pagination dot as current or not by tinting its image with one of two serialized colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class Page : MonoBehaviour
{
    [SerializeField]
    private Image image;
    [SerializeField]
    private Color current;
    [SerializeField]
    private Color notCurrent;

    public bool IsCurrent
    {
        set { image.color = value ? current : notCurrent; }
    }

    private void Start()
    {
        
    }
}
