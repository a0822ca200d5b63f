/*
 * Dissolves a renderer in or out. Start clones the fade material once per original material, Fade
 * swaps those clones in with the originals' colours and starts a timer, and Update drives the
 * shader's Power value over the duration before raising OnComplete. Start must run before Fade,
 * since the clone and original arrays are built there.
 */
using System;
using UnityEngine;

public class Fader : BaseBlockComponent
{
    public enum FadeType
    {
        Out,
        In
    }

    [SerializeField]
    private Material fadeMaterial;

    private Material[] fadeMaterials;
    private Material[] originalMaterials;

    private Renderer _renderer;

    private FadeType type;

    private float startTime;
    private float duration;

    private bool fading;

    public event Action<Fader> OnComplete;

    public Color Color { get; set; }

    /// <summary>
    /// Writes to whatever materials the renderer holds now, so it drives the fade only after Fade
    /// has swapped the clones in.
    /// </summary>
    private void SetPower(float power)
    {
        for (int i = 0; i < _renderer.materials.Length; i++)
        {
            _renderer.materials[i].SetFloat(ShaderIds.Power, power);
        }
    }

    private void CopyMaps(Material source, Material dest)
    {
        dest.SetTexture(ShaderIds.MainTex, source.GetTexture(ShaderIds.MainTex));
    }

    private void SetupMaterials()
    {
        originalMaterials = _renderer.materials;
        fadeMaterials = new Material[originalMaterials.Length];

        for (int i = 0; i < _renderer.materials.Length; i++)
        {
            fadeMaterials[i] = new Material(fadeMaterial);
            CopyMaps(originalMaterials[i], fadeMaterials[i]);
        }
    }

    public void Fade(FadeType type, float duration)
    {
        this.type = type;
        this.duration = duration;

        for (int i = 0; i < _renderer.materials.Length; i++)
        {
            fadeMaterials[i].SetColor(ShaderIds.Color, originalMaterials[i].color);
            fadeMaterials[i].SetColor(ShaderIds.EmissionColor, originalMaterials[i].GetColor(ShaderIds.EmissionColor));
            fadeMaterials[i].SetColor(ShaderIds.DissolveColor, Color);
        }

        _renderer.materials = fadeMaterials;

        // Out starts at Power 0 and rises to 1, while In starts at 1 and falls to 0.
        SetPower(type == FadeType.Out ? 0f : 1f);

        startTime = Time.time;
        fading = true;
    }

    protected override void Start()
    {
        _renderer = GetComponent<Renderer>();
        Color = Color.white;

        SetupMaterials();
    }

    protected override void Update()
    {
        if (fading)
        {
            // Example: a duration of 2 with 0.5 s elapsed gives t = 0.25, so Power is 0.25 for Out
            // and 0.75 for In.
            float t = (Time.time - startTime) / duration;

            SetPower(type == FadeType.Out ? t : 1f - t);

            if (t >= 1f)
            {
                fading = false;

                SetPower(type == FadeType.Out ? 1f : 0f);

                // Only a fade in restores the original materials; a fade out leaves the clones at
                // full Power.
                if (this.type == FadeType.In)
                {
                    _renderer.materials = originalMaterials;
                }

                OnComplete?.Invoke(this);
            }
        }
    }
}
