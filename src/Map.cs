/*
 * Scene component holding the starting cube amount copied into the cubes counter.
 */
using UnityEngine;

public class Map : MonoBehaviour
{
    [SerializeField]
    private int startingCubesAmount;

    public int StartingCubesAmount => startingCubesAmount; 

    private void Start()
    {
        
    }
}
