/*
 * Caches the integer ids of shader property names. Code can then pass an int to material setters
 * instead of a string that is looked up on each call.
 */
using UnityEngine;

public static class ShaderIds
{
    public static readonly int Color;
    public static readonly int MainTex;
    public static readonly int BumpMap;
    public static readonly int MetallicGlossMap;
    public static readonly int Glossiness;
    public static readonly int Metallic;
    public static readonly int BumpScale;
    public static readonly int EmissionColor;
    public static readonly int Power;
    public static readonly int DissolveColor;

    /// <summary>
    /// Runs once, before the first access to any field, so every id is set by the time it is read.
    /// </summary>
    static ShaderIds()
    {
        Color = Shader.PropertyToID("_Color");
        MainTex = Shader.PropertyToID("_MainTex");
        BumpMap = Shader.PropertyToID("_BumpMap");
        MetallicGlossMap = Shader.PropertyToID("_MetallicGlossMap");
        Glossiness = Shader.PropertyToID("_Glossiness");
        Metallic = Shader.PropertyToID("_Metallic");
        BumpScale = Shader.PropertyToID("_BumpScale");
        EmissionColor = Shader.PropertyToID("_EmissionColor");
        Power = Shader.PropertyToID("_Power");
        DissolveColor = Shader.PropertyToID("_DissolveColor");
    }
}
