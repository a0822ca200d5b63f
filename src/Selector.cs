/*
 * Turns pointer input over quads into click and hold-to-connect events. A press raycasts from the
 * scene camera to the Quad under the pointer and remembers its Parent block. Holding for
 * Constants.CLICK_THRESHOLD raises OnStartConnecting, and holding CONNECTING_BLOCK_DURATION longer
 * raises OnEndConnecting; releasing in between raises OnConnectionAborted. A release before the
 * hold starts counts as a click when it lands on the pressed quad within
 * MAX_OFFSET_CLICK_THRESHOLD pixels. Input is ignored while Locked, with two or more touches, or
 * over UI.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class Selector : MonoBehaviour
{
    private const float MAX_OFFSET_CLICK_THRESHOLD = 5f;

    private Camera _camera;
    private EventSystem eventSystem;

    public event Action<Quad> OnQuadClick;
    public event Action<Block> OnStartConnecting;
    public event Action<Block> OnEndConnecting;
    public event Action<Block> OnConnectionAborted;

    private Block block;
    private Quad quad;

    public bool Locked { get; set; }

    private Vector3 startPos;
    private float startTime;
    private bool processIsStarted;

    /// <summary>
    /// Returns the Quad on the first collider hit under the pointer, or null when nothing is hit or
    /// the hit object carries no Quad.
    /// </summary>
    private Quad Raycast()
    {
        var ray = _camera.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit))
        {
            return hit.collider.GetComponent<Quad>();
        }
        return null;
    }

    /// <summary>
    /// Runs only while the press is held, since a release stops it, so OnStartConnecting fires only
    /// after a full CLICK_THRESHOLD wait; startTime marks where the hold measured in Update begins.
    /// </summary>
    private IEnumerator StartProcessCor()
    {
        yield return new WaitForSeconds(Constants.CLICK_THRESHOLD);

        startTime = Time.time;
        processIsStarted = true;
        OnStartConnecting?.Invoke(block);
    }

    /// <summary>
    /// Cancels a pending or running connection from outside; with no block remembered it does
    /// nothing.
    /// </summary>
    public void ForceAbort()
    {
        if(block != null)
        {
            processIsStarted = false;
            OnConnectionAborted?.Invoke(block);
            quad = null;
            block = null;
        }
    }

    private void Start()
    {
        _camera = FindObjectOfType<Camera>();
        eventSystem = FindObjectOfType<EventSystem>();
    }

    private void Update()
    {
        if (Locked)
            return;

        if (Input.touchCount >= 2)
            return;

        if (EventSystem.current.IsPointerOverGameObject())
            return;

        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                // The parameterless check above tests the mouse pointer, so a touch that begins
                // over UI is caught here by its finger id.
                if (EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
                {
                    return;
                }
            }
        }

        if (Input.GetMouseButtonDown(0))
        {
            startPos = Input.mousePosition;
            quad = Raycast();
            block = quad?.Parent;
            if (block != null)
            {
                StartCoroutine(StartProcessCor());
            }
        }

        if(processIsStarted && Time.time - startTime >= Constants.CONNECTING_BLOCK_DURATION)
        {
            processIsStarted = false;
            OnEndConnecting?.Invoke(block);
            // Clearing the quad keeps the later release from counting as a click, because a click
            // needs the released quad to match the pressed one.
            quad = null;
        }

        if (Input.GetMouseButtonUp(0))
        {
            StopAllCoroutines();

            if (processIsStarted)
            {
                processIsStarted = false;
                if (block != null)
                {
                    if (Time.time - startTime < Constants.CONNECTING_BLOCK_DURATION)
                    {
                        OnConnectionAborted?.Invoke(block);
                    }
                }
            }
            else
            {
                // Screen-pixel distance from the press: a move of (3, 4) gives 5, which is not
                // above the threshold of 5, so it still counts as a click.
                bool checkMagnitude = (startPos - Input.mousePosition).magnitude > MAX_OFFSET_CLICK_THRESHOLD;

                if (checkMagnitude)
                    return;

                var _quad = Raycast();

                if (_quad != null)
                {
                    if (quad == _quad)
                    {
                        OnQuadClick?.Invoke(quad);
                    }
                }
            }

            quad = null;
        }
    }
}
