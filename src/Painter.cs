/*
 * Gathers Palette components from this object and its children at Start and returns them by
 * position.
 */
using UnityEngine;

public class Painter : BaseBlockComponent
{
    private Palette[] palettes;
    
    public Palette this[int index]

    {
        get
        {
            return palettes[index];
        }
    }

    protected override void Start()
    {
        palettes = GetComponentsInChildren<Palette>();
    }
}
