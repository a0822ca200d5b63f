/*
 * Serializable colour data for recolouring renderers. Colors holds an albedo and emission pair
 * plus a lerp flag, and Sample ties a Renderer to one Colors entry per material slot.
 * Palette.Apply walks its samples and writes each entry's albedo and emission to the material at
 * the same index. Sample.ReplaceWithOriginalColors writes the same values through the material's
 * color property and the emission property name.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Colors
{
    [SerializeField]
    private bool lerp;
    [SerializeField]
    private Color albedo;
    [SerializeField, ColorUsage(true)]
    private Color emission;

    public bool Lerp => lerp;
    public Color Albedo => albedo;
    public Color Emission => emission;

    public Colors() { }

    public Colors(Color albedo, Color emission)
    {
        this.albedo = albedo;
        this.emission = emission;
    }
}

public class Palette : MonoBehaviour
{
    /// <summary>
    /// The new modifier hides the inherited Object.name, so this serialized string is separate from
    /// the object's own name.
    /// </summary>
    [SerializeField]
    private new string name;
    [SerializeField]
    private List<Sample> samples;

    public List<Sample> Samples => samples;

    public void Apply()
    {
        for (int a = 0; a < samples.Count; a++)
        {
            Renderer renderer = samples[a].Renderer;
            for (int b = 0; b < samples[a].Colors.Count; b++)
            {
                Colors colors = samples[a].Colors[b];
                // Colour entry b goes to material slot b, so a sample needs at least as many
                // materials as colour entries.
                renderer.materials[b].SetColor(ShaderIds.Color, colors.Albedo);
                renderer.materials[b].SetColor(ShaderIds.EmissionColor, colors.Emission);
            }
        }
    }

    private void Start()
    {
       
    }
}

[System.Serializable]
public class Sample
{
    [SerializeField]
    private Renderer renderer;
    [SerializeField]
    private List<Colors> colors;

    public Renderer Renderer => renderer;
    public List<Colors> Colors => colors;

    public void ReplaceWithOriginalColors()
    {
        for (int i = 0; i < colors.Count; i++)
        {
            // Slot i gets colour entry i; albedo goes through Material.color instead of a
            // ShaderIds lookup.
            renderer.materials[i].color = colors[i].Albedo;
            renderer.materials[i].SetColor("_EmissionColor", colors[i].Emission);
        }

        
    }

    public Sample()
    { }

    public Sample(Renderer renderer, List<Colors> colors)
    {
        this.renderer = renderer;
        this.colors = colors;
    }
}
