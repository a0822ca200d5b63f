/*
 * Marker Quad with no members; MainController ends the level as won when the player reaches its
 * Index.
 */
using UnityEngine;

public class ExitQuad : Quad
{

}
