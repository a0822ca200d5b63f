/*
 * Wraps Unity's StaticBatchingUtility.Combine so other code can static-batch the meshes under a
 * given root object at runtime.
 */
using UnityEngine;

public class Batcher : MonoBehaviour
{
    #region Public Methods

    public void Combine(GameObject root)
    {
        StaticBatchingUtility.Combine(root);
    }

    #endregion

    #region Unity Methods

    private void Start()
    {

    }


    #endregion
}
