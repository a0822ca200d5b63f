/*
 * Acts as a scene-wide registry: each manager is linked in the Inspector and exposed through a
 * read-only property, and the static Instance lets other code reach them without searching the
 * scene. A slot left empty in the Inspector returns null.
 */
using UnityEngine;

public class MainComponentsCache : MonoBehaviour
{
    [SerializeField]
    private Selector selector;
    [SerializeField]
    private MovesPool movesPool;
    [SerializeField]
    private SoundManager soundManager;
    [SerializeField]
    private BlocksUpdater blocksUpdater;
    [SerializeField]
    private CacheManager cacheManager;
    [SerializeField]
    private PlayerStateMachine playerStateMachine;
    [SerializeField]
    private GlobalStateMachine globalStateMachine;
    [SerializeField]
    private GlobalStateResolver globalStateResolver;
    [SerializeField]
    private ShapeManager shapeManager;
    [SerializeField]
    private CameraController cameraController;
    [SerializeField]
    private LevelManager levelManager;
    [SerializeField]
    private SceneUI sceneUI;
    [SerializeField]
    private WireDrawer wireDrawer;
    [SerializeField]
    private Batcher batcher;
    [SerializeField]
    private Analytics analytics;

    
    /// <summary>
    /// Null until Awake runs; if several copies exist, the last one to wake wins.
    /// </summary>
    public static MainComponentsCache Instance { get; private set; }

    public Selector Selector {
        get {
            return selector;
        }
    }
    public MovesPool MovesPool
    {
        get
        {
            return movesPool;
        }
    }
    public SoundManager SoundManager
    {
        get
        {
            return soundManager;
        }
    }

    public BlocksUpdater BlocksUpdater
    {
        get
        {
            return blocksUpdater;
        }
    }

    public CacheManager CacheManager
    {
        get
        {
            return cacheManager;
        }
    }

    public PlayerStateMachine PlayerStateMachine
    {
        get
        {
            return playerStateMachine;
        }
    }

    public GlobalStateMachine GlobalStateMachine
    {
        get
        {
            return globalStateMachine;
        }
    }

    public GlobalStateResolver GlobalStateResolver
    {
        get
        {
            return globalStateResolver;
        }
    }

    public ShapeManager ShapeManager
    {
        get
        {
            return shapeManager;
        }
    }

    public CameraController CameraController
    {
        get
        {
            return cameraController;
        }
    }

    public LevelManager LevelManager
    {
        get
        {
            return levelManager;
        }
    }

    public SceneUI SceneUI
    {
        get
        {
            return sceneUI;
        }
    }

    public WireDrawer WireDrawer
    {
        get
        {
            return wireDrawer;
        }
    }

    public Batcher Batcher
    {
        get
        {
            return batcher;
        }
    }

    public Analytics Analytics
    {
        get
        {
            return analytics;
        }
    }

    /// <summary>
    /// Set in Awake rather than Start, so other scripts' Start methods can already use Instance.
    /// </summary>
    void Awake()
    {
        Instance = this;
    }

    void Start () {
	}
	
}
