/*
 * Drives the camera rig, which is this object's transform with the camera under it. Awake sets the
 * orthographic size from saved settings, and OnApplicationPause stores it back. Each frame Update
 * moves the rig toward the player by the focus mode, then runs zoom (mouse wheel or pinch) and a
 * drag tilt that springs back or finishes as a quarter turn. Setup must run once a Player exists:
 * until then Update skips following, and no block-driven glides are subscribed. Glides are Lerp
 * objects held in shift; CheckShift and Focus_OnClick create them and Shift plays them.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class CameraController : MonoBehaviour
{
    public enum FocusType
    {
        Manual,
        Auto,
        Mixed
    }

    /// <summary>
    /// Used only when Settings.OrthographicSize is 0; e.g. a 1080x1920 portrait screen gives 10 *
    /// 1920 / 1080 * 0.5 ≈ 8.89.
    /// </summary>
    private const float INIT_ZOOM_FACTOR = 10f; // размер орфокамеры = 10 * (высота экрана / ширина экрана) / 2
    private const float MAX_ANGLE = 15f; // на сколько в максимуме можно повернуть объект
    private const float FULL_TURN_THRESHOLD = 1.1f; // оборачиваемость объекта
    /// <summary>
    /// Dead zone in pixels of horizontal drag before any tilt starts.
    /// </summary>
    private const float START_TURN_THRESHOLD = 10f; // чувствительность к повороту
    private const float BACK_SPEED = 4f; // скорость возврата объекта в исходное состояние
    private const float FULL_TURN_SPEED = 4f; // скорость оборачиваемости
    public const float DEFAULT_FOCUS_DISTANCE = 3f;

    [SerializeField]
    private UnityEngine.Camera _camera = null;
    [SerializeField]
    private float orthoZoomSpeed = 0.01f;

    [SerializeField]
    private Focus focus;

    private Player player;

    private FocusType focusType;
    private float focusDistance;

    private Vector3 startPos;
    private Quaternion startRot,
        endRot,
        backRot;
    /// <summary>
    /// t is the tilt fraction of the current drag; startTime is when the running back or full
    /// animation began.
    /// </summary>
    private float t,
        startTime;

    /// <summary>
    /// back and full are the two animations that take over RotateAround; down means a press began
    /// outside UI and is still being tracked.
    /// </summary>
    private bool back = false,
        down = false,
        full = false;

    private Lerp shift; // перемещение камеры к объекту

    void Awake()
    {
        // Zero means no size was saved yet. This value isn't clamped, unlike wheel and pinch zoom,
        // which keep the size between 2 and 6.
        _camera.orthographicSize = (Settings.OrthographicSize == 0 ? (INIT_ZOOM_FACTOR * Screen.height / Screen.width) * 0.5f : Settings.OrthographicSize);
    }

    void Zoom()
    {
        // с помощью колесика
        if (Input.mouseScrollDelta.y != 0)
        {
            // One wheel notch changes the size by one unit; scrolling up makes the size smaller,
            // which zooms in.
            _camera.orthographicSize -= Input.mouseScrollDelta.y;
            _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, 2f, 6f);
        }

        // с помощью мультитача
        if (Input.touchCount != 2)
            return;

        Touch fTouch = Input.GetTouch(0),
            sTouch = Input.GetTouch(1);

        // Finger positions one frame earlier, rebuilt from the touch deltas.
        Vector2 prevStart = fTouch.position - fTouch.deltaPosition,
            prevEnd = sTouch.position - sTouch.deltaPosition;
        // difference is negative when fingers spread; e.g. 300 px apart before and 400 px now
        // gives -100, times 0.01 = -1 size, so the view zooms in.
        float startDistance = (prevStart - prevEnd).magnitude,
            currentDistance = (fTouch.position - sTouch.position).magnitude,
            difference = startDistance - currentDistance;

        if (_camera.orthographic)
        {
            _camera.orthographicSize += difference * orthoZoomSpeed;

            _camera.orthographicSize = Mathf.Clamp(_camera.orthographicSize, 2f, 6f);
        }
    }

    /// <summary>
    /// Checks back first, then full, then input, so a running animation blocks new input until it
    /// ends. Both animations last 1 / 4 = 0.25 s.
    /// </summary>
    void RotateAround()
    {
        if (back)
        {
            float r = BACK_SPEED * (Time.time - startTime);

            transform.rotation = Quaternion.Lerp(backRot, startRot, r);

            if (r >= 1f)
            {
                // The tilt is fully undone, so a new press is needed to tilt again.
                back = down = false;
            }

            return;
        }

        if (full)
        {
            float r = FULL_TURN_SPEED * (Time.time - startTime);

            transform.rotation = Quaternion.Lerp(startRot, endRot, r);

            if (r >= 1f)
            {
                full = false;
                down = false;
            }

            return;
        }

        // A second finger means a pinch, so the drag is dropped and any tilt in progress starts
        // springing back.
        if (Input.touchCount > 1)
        {
            down = false;

            if (!back && t > 0f)
            {
                back = true;
                backRot = transform.rotation;
                startTime = Time.time;
            }

            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            startPos = Input.mousePosition;
            startRot = transform.rotation;
            down = true;
            return;
        }

        if (down)
        {
            if (Input.GetMouseButton(0))
            {
                Vector3 p = startPos - Input.mousePosition;
                float m = Mathf.Abs(p.x);

                if (m <= START_TURN_THRESHOLD)
                    return;

                m -= START_TURN_THRESHOLD;
                float s = -Mathf.Sign(p.x);

                // Quaternion.Lerp clamps t to 1, so the tilt grows with the square root of the
                // drag and stops at 15°. E.g. a 110 px drag gives m = 100 and t = 10 / 15 ≈ 0.67,
                // about 10°. Dragging right makes p.x negative, so s = +1.
                t = Mathf.Sqrt(m) / MAX_ANGLE;
                endRot = Quaternion.AngleAxis(s * MAX_ANGLE, Vector3.up) * startRot;
                transform.rotation = Quaternion.Lerp(startRot, endRot, t);

                // t reaches 1.1 once m ≥ 16.5² = 272.25, which is a drag of about 282 px. Past
                // that point the rig snaps to the full 15° and animates a further 75°, a 90° turn
                // in all.
                if (t >= FULL_TURN_THRESHOLD)
                {
                    full = true;
                    // t is reset so that releasing during or after the full turn doesn't trigger a
                    // spring-back.
                    t = 0;

                    transform.rotation = endRot;
                    startRot = transform.rotation;
                    endRot = Quaternion.AngleAxis(s * 75f, Vector3.up) * startRot;

                    startTime = Time.time;
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                // Any non-zero tilt springs back from where it stands to startRot.
                if (t != 0f)
                {
                    back = true;
                    t = 0f;
                    backRot = transform.rotation;
                    startTime = Time.time;
                }
            }
        }
    }

    void Shift()
    {
        // The glide plays until Lerp reports completion; then shift is cleared so a new glide can
        // start.
        if (shift != null)
        {
            bool complete;

            transform.position = shift.Update(out complete);

            if (!complete)
            {
                return;
            }

            shift = null;
        }
    }

    void CheckShift(Block block)
    {
        // Only Auto and Mixed follow blocks. The glide goes to where the block stood when the
        // event fired and takes 0.5 s.
        if (focusType == FocusType.Manual) return;

        if (Vector3.Distance(block.transform.position, transform.position) >= Settings.AutoFocusDistance)
            shift = new Lerp(transform.position, block.transform.position, 0.5f);
    }

    private void Rotator_OnComplete(RotationCompleteEventArgs e)
    {
        CheckShift(e.Block);
    }

    private void Translator_OnComplete(Block block)
    {
        CheckShift(block);
    }

    private void Focus_OnClick()
    {
        // A click during a glide is ignored. Auto mode never glides on click.
        if (shift == null)
            if (focusType == FocusType.Manual || focusType == FocusType.Mixed)
                shift = new Lerp(transform.position, player.transform.position, 0.5f);
    }

    /// <summary>
    /// Subscribes to the player's rotator and translator completion events. It places the rig on
    /// the player with a -90° yaw, which is also the start pose that tilts return to.
    /// </summary>
    public void Setup()
    {
        player = FindObjectOfType<Player>();

        player.Components.Rotator.OnComplete += Rotator_OnComplete;
        player.Components.Translator.OnComplete += Translator_OnComplete;

        transform.position = player.transform.position;
        transform.rotation = Quaternion.Euler(0f, -90f, 0f);
    }

    void Start()
    {
        focusType = Settings.FocusType;
        focusDistance = Settings.AutoFocusDistance;

        focus.OnClick += Focus_OnClick;
    }
    
    void Update()
    {
        // In Auto with a focus distance of 0, the rig is pinned to the player each frame. Every
        // other case plays pending glides.
        if(player != null)
            switch (focusType)
            {
                case FocusType.Manual:
                    {
                        Shift();
                        break;
                    }
                case FocusType.Auto:
                    {
                        if (focusDistance == 0) transform.position = player.transform.position;
                        else Shift();
                        break;
                    }
                case FocusType.Mixed:
                    {
                        Shift();
                        break;
                    }
            }

        // Pointer over UI skips zoom and tilt so taps on buttons do not move the camera; a drag
        // under way goes on, so that its release is seen.
        if (EventSystem.current.IsPointerOverGameObject() && !down)
            return;

        if (Input.touchCount > 0)
        {
            // A touch that begins on UI cancels any tracked press. It also skips zoom and tilt for
            // this frame.
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    down = false;
                    return;
                }
            }
        }

        Zoom();
        RotateAround();
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Stores the zoom when the app is paused, so the next Awake restores it.
        Settings.OrthographicSize = _camera.orthographicSize;
    }
}
