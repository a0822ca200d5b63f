/*
 * Pairs one Rotation with the list of quads it moves; the list is kept by reference.
 */
using System.Collections.Generic;

public class Move
{
    public Rotation Rotation { get; private set; }
    public List<Quad> Quads { get; private set; }

    public Move(Rotation rotation, List<Quad> quads)
    {
        Rotation = rotation;
        Quads = quads;
    }
}
