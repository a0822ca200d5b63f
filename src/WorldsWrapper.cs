/*
 * Save logs the application's data path, then passes it to the serialized Worlds object's Save.
 */
using UnityEngine;

public class WorldsWrapper : MonoBehaviour
{
    [SerializeField]
    private Worlds worlds;

    public void Save()
    {
        Debug.Log(Application.dataPath);
        worlds.Save(Application.dataPath, false);
    }

    private void Start()
    {

    }
}
