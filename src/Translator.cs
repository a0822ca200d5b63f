/*
 * Moves the block in a straight line to a target with a constant acceleration of 9.8, starting
 * from rest, and snaps it onto the target when the time is up.
 */
using System;
using UnityEngine;


public class Translator : BaseBlockComponent
{
    private Vector3 startPos;
    private Vector3 endPos;
    private Vector3 direction;
    private float distance;
    private float totalTime;
    private float duration;
    private float speed;

    public event Action<Block> OnComplete;

    public bool Translating
    {
        get;
        private set;
    }

    public void Translate(Vector3 endPos)
    {
        this.endPos = endPos;
        this.startPos = transform.position;

        direction = (this.endPos - startPos).normalized;
        distance = Vector3.Distance(startPos, this.endPos);
        // Solves distance = 9.8·t²/2 for t, so 4.9 units take 1 s. Zero distance gives zero
        // duration, so the next Update finishes the move.
        duration = Mathf.Sqrt(2f * distance / (9.8f));

        totalTime = 0f;

        Translating = true;
    }

    protected override void Start()
    {

    }

    protected override void Update()
    {
        if (Translating)
        {
            totalTime += Time.deltaTime;
            transform.position = startPos + direction * (9.8f * totalTime * totalTime / 2f);

            if (totalTime >= duration)
            {
                Translating = false;
                // Snapping removes the overshoot of the last frame.
                transform.position = endPos;

                if (OnComplete != null)
                {
                    OnComplete(Components.Block);
                }
            }
        }
    }
}
