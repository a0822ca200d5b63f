/*
 * Animates the albedo and emission colors of a set of renderers' materials. It blends from a
 * snapshot of their current colors to target samples, which are either given directly or looked up
 * by block type name in the configs. StartVisualize records the start snapshot, the targets and
 * the start time; Update blends each frame and snaps to the targets when done; StopVisualize or
 * Restore put back earlier colors. Samples are indexed by renderer and then by material, so every
 * sample list must match the renderers list in that layout.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ConnectionVisualizer : BaseBlockComponent
{
    #region Fields

    [SerializeField]
    private List<Renderer> renderers;

    [SerializeField]
    private List<VisualizationConfig> configs;

    #endregion

    #region Private Fields

    private List<Sample> startSamples;
    private List<Sample> endSamples;

    private List<Sample> savedSamples;

    private float duration;

    private float startTime;

    private bool visualizing;

    #endregion

    #region Events

    public event Action<ConnectionVisualizer> OnComplete;

    #endregion

    #region Private Methods

    /// <summary>
    /// Sets every renderer material from the sample at the same renderer and material position. A
    /// null list, which GetEndSamples returns for an unknown block type, fails here.
    /// </summary>
    private void AssignSamples(List<Sample> samples)
    {
        for (int i = 0; i < renderers.Count; i++)
        {
            for (int j = 0; j < renderers[i].materials.Length; j++)
            {
                renderers[i].materials[j].SetColor(ShaderIds.Color, samples[i].Colors[j].Albedo);
                renderers[i].materials[j].SetColor(ShaderIds.EmissionColor, samples[i].Colors[j].Emission);
            }
        }
    }

    private List<Sample> GetStartSamples()
    {
        List<Sample> samples = new List<Sample>();

        for (int i = 0; i < renderers.Count; i++)
        {
            Renderer renderer = renderers[i];
            List<Colors> colors = new List<Colors>();
            for (int j = 0; j < renderer.materials.Length; j++)
            {
                Color albedo = renderer.materials[j].GetColor(ShaderIds.Color);
                Color emission = renderer.materials[j].GetColor(ShaderIds.EmissionColor);
                colors.Add(new Colors(albedo, emission));
            }
            samples.Add(new Sample(renderer, colors));
        }

        return samples;
    }

    private List<Sample> GetEndSamples(Block block, bool connecting)
    {
        // The first config whose BlockType equals the runtime class name wins; the bool then picks
        // its connected or disconnected palette.
        string typeName = block.GetType().Name;

        for (int i = 0; i < configs.Count; i++)
        {
            if (configs[i].BlockType == typeName)
            {
                return configs[i][connecting].Samples;
            }
        }

        return null;
    }

    #endregion

    #region Public Methods

    public virtual void Visualize(Block block, bool connecting)
    {
        AssignSamples(GetEndSamples(block, connecting));
    }

    public virtual void Visualize(List<Sample> endSamples)
    {
        AssignSamples(endSamples);
    }

    public virtual void StartVisualize(List<Sample> endSamples, float duration)
    {
        // The start snapshot is taken from the current material colors, so StopVisualize returns
        // to whatever was showing when this was called.
        this.startSamples = GetStartSamples();

        this.endSamples = endSamples;

        this.duration = duration;

        this.startTime = Time.time;

        this.visualizing = true;
    }

    public virtual void StartVisualize(Block block, bool connecting, float duration)
    {
        startSamples = GetStartSamples();

        endSamples = GetEndSamples(block, connecting);

        this.duration = duration;

        this.startTime = Time.time;

        this.visualizing = true;
    }

    public virtual void StopVisualize()
    {
        // Acts only mid-animation; after completion the end colors stay.
        if (visualizing)
        {
            visualizing = false;

            AssignSamples(startSamples);
        }
    }

    public void Save()
    {
        // Takes the same kind of snapshot as a start sample. Calling Restore before any Save
        // passes null to AssignSamples.
        savedSamples = GetStartSamples();
    }

    public void Restore()
    {
        visualizing = false;

        AssignSamples(savedSamples);
    }

    #endregion

    #region Unity Methods

    protected override void Update()
    {
        if (visualizing)
        {
            // Elapsed time as a share of duration: with duration 2 and 0.5 s passed, factor is
            // 0.25. Color.Lerp clamps it, so late frames give the end color.
            float factor = (Time.time - startTime) / duration;

            for (int i = 0; i < renderers.Count; i++)
            {
                for (int j = 0; j < renderers[i].materials.Length; j++)
                {
                    Colors startColors = startSamples[i].Colors[j];
                    Colors endColors = endSamples[i].Colors[j];

                    // Entries whose end sample has Lerp off keep their start color during the
                    // blend and jump to the end color on completion.
                    if (endColors.Lerp)
                    {
                        renderers[i].materials[j].SetColor(ShaderIds.Color, Color.Lerp(startColors.Albedo, endColors.Albedo, factor));
                        renderers[i].materials[j].SetColor(ShaderIds.EmissionColor, Color.Lerp(startColors.Emission, endColors.Emission, factor));
                    }
                }
            }

            if (factor >= 1)
            {
                visualizing = false;

                // Assigning the end samples once more makes the final colors exact and applies the
                // entries that were not blended.
                AssignSamples(endSamples);

                OnComplete?.Invoke(this);
            }
        }
    }
    #endregion
}

/// <summary>
/// Links a block class name to the palettes used when that block type is connected or disconnected.
/// </summary>
[Serializable]
public class VisualizationConfig
{
    #region Private Fields

    [SerializeField]
    private string blockType;

    [SerializeField]
    private Palette connected;

    [SerializeField]
    private Palette disconnected;

    #endregion

    #region Properties

    public Palette this[bool connecting]
    {
        get
        {
            if (!connecting)
            {
                return disconnected;
            }

            return connected;
        }
    }

    public string BlockType
    {
        get { return blockType; }
    }

    #endregion
}
