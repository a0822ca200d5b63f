/*
 * Marker Quad subtype with no members; all of its behaviour comes from Quad.
 */
using UnityEngine;

public class ImpassableQuad : Quad
{

}
