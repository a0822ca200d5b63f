using UnityEngine;

/// <summary>
/// This type has no members beyond those of Quad.
/// </summary>
public class OrdinaryQuad : Quad
{

}
