/*
 * Empty Block subclasses that exist as distinct runtime types; ConnectionVisualizer matches their
 * class name against each VisualizationConfig.BlockType.
 */
using UnityEngine;

public class Player : Block
{
    protected override void Start()
    {
        base.Start();
    }
}

public class GreenPowered : Block
{

}

public class Powered : Block
{

}

public class RedPowered : Block
{

}

public class VioletPowered : Block
{

}

public class YellowPowered : Block
{

}
