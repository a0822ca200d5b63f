/*
 * Keeps serialized references to ten components that make up a block and exposes each through a
 * read-only property, so callers reach a block's parts from one object instead of searching for
 * them. Nothing in the class assigns the fields at runtime, so they hold whatever the inspector or
 * prefab set.
 */
using UnityEngine;

public class BlockComponentsCache : MonoBehaviour
{
    /// <summary>
    /// Every field below is filled only through serialization, so a getter returns null for any
    /// field left unassigned.
    /// </summary>
    [SerializeField]
    private Block block;

    [SerializeField]
    private Blocks blocks;

    [SerializeField]
    private Rotator rotator;

    [SerializeField]
    private Translator translator;

    [SerializeField]
    private Navigator navigator;

    [SerializeField]
    private BlockStateResolver stateResolver;

    [SerializeField]
    private ConnectionVisualizer connectionVisualizer;

    [SerializeField]
    private Connector connector;

    [SerializeField]
    private Fader fader;

    [SerializeField]
    private Painter painter;

    public Block Block
    {
        get
        {
            return this.block;
        }
    }

    public Blocks Blocks
    {
        get
        {
            return this.blocks;
        }
    }

    public Rotator Rotator
    {
        get
        {
            return this.rotator;
        }
    }

    public Translator Translator
    {
        get
        {
            return this.translator;
        }
    }

    public Navigator Navigator
    {
        get
        {
            return this.navigator;
        }
    }

    public BlockStateResolver StateResolver
    {
        get
        {
            return this.stateResolver;
        }
    }

    public ConnectionVisualizer ConnectionVisualizer
    {
        get
        {
            return this.connectionVisualizer;
        }
    }

    public Connector Connector
    {
        get
        {
            return this.connector;
        }
    }

    public Fader Fader
    {
        get
        {
            return this.fader;
        }
    }

    public Painter Painter
    {
        get
        {
            return this.painter;
        }
    }

    /// <summary>
    /// Start does no setup, because the references are already in place once the object is
    /// deserialized.
    /// </summary>
    private void Start()
    {

    }
}
