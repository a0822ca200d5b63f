/*
 * Base for block components. In Awake it caches the BlockComponentsCache on the same GameObject,
 * so subclasses can use Components from Start onward; overrides of Awake must call base.
 */
using UnityEngine;

public class BaseBlockComponent : MonoBehaviour
{
    #region Properties

    public BlockComponentsCache Components { get; private set; }

    #endregion

    #region Unity Methods

    protected virtual void Awake()
    {
        Components = GetComponent<BlockComponentsCache>();
    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }


    #endregion
}
