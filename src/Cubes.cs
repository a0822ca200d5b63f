/*
 * Spins the object at 20 degrees per second and bobs it along its up axis around its starting
 * position in a sine wave, 0.15 units high with a 4-second period. Start stores the position and
 * time that Update measures from.
 */
using UnityEngine;

public class Cubes : MonoBehaviour
{
  public enum CubeType{Weight=0, Distance, Time}

  [SerializeField] private CubeType type;
  [SerializeField] private int count = 1;
  private  Vector3 startPos;
  private float startTime;
  private float precalculatedFactor;

  private const float ROTATION_SPEED  = 20f;
  private const float PERIOD_DURATION = 4f;
  private const float PI2             = 2 * Mathf.PI;
  private const float AMPLITUDE_FACTOR = 0.15f;

  public int Index {get; private set;}
  public CubeType Type {get {return type;}}
  public int Count{get {return count;}}

  void Start ()
  {
    Index      = transform.position.GetIndex ();
    startPos   = transform.position;
    startTime  = Time.time;
    precalculatedFactor = PI2 / PERIOD_DURATION;
  }
  
  void Update ()
  {
    transform.rotation = Quaternion.Euler (transform.up * ROTATION_SPEED * Time.deltaTime) *
                         transform.rotation;
    float factor = precalculatedFactor * (Time.time - startTime);
    // After a full period, for example 4 seconds giving factor 2π, the clock restarts so the phase
    // stays small.
    if (factor >= PI2)
    {
      startTime = Time.time;
    }

    transform.position = startPos + transform.up * Mathf.Sin (factor) * AMPLITUDE_FACTOR;
  }
}
