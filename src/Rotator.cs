/*
 * Animates a timed rotation of the block about a pivot. Rotate stores the Rotation and resets the
 * counters, and Update applies only the angle gained since the last frame. On the final frame it
 * trims any overshoot and raises OnComplete with the block and the rotation.
 */
using System;
using UnityEngine;


public class Rotator : BaseBlockComponent
{
    private Rotation rotation;
    private float totalTime;
    private float anglePerSecond;
    private float appliedAngle;
    
    public event Action<RotationCompleteEventArgs> OnComplete;

    private void DoComplete(Rotation rotation)
    {
        if (OnComplete != null)
        {
            OnComplete(new RotationCompleteEventArgs(Components.Block, rotation));
        }
    }

    public bool Rotating
    {
        get;
        private set;
    }

    public void Rotate(Rotation rotation)
    {
        this.rotation = rotation;
        this.anglePerSecond = this.rotation.Angle.Value / rotation.Duration;
        this.totalTime = 0f;
        this.appliedAngle = 0f;

        Rotating = true;
    }

    protected override void Start()
    {

    }

    protected override void Update()
    {
        if (Rotating)
        {
            totalTime += Time.deltaTime;
            // angle is the unsigned sweep so far; Sign alone sets the direction.
            float angle = anglePerSecond * totalTime;
            transform.RotateAround(rotation.Point, rotation.Axis, rotation.Angle.Sign * (angle - appliedAngle));
            appliedAngle = angle;
            
            if (angle >= rotation.Angle.Value)
            {
                Rotating = false;
                // Example: a Value of 90 and a Duration of 0.5 give 180 per second. A frame ending
                // at 0.52 s reaches 93.6, so 3.6 is rotated back to land exactly on 90.
                transform.RotateAround(rotation.Point, rotation.Axis, -rotation.Angle.Sign * (angle - rotation.Angle.Value));
                DoComplete(rotation);
            }
        }
    }
}

public class RotationCompleteEventArgs : EventArgs
{
    public Block Block
    {
        get;
        private set;
    }

    public Rotation Rotation
    {
        get;
        private set;
    }
    
    public RotationCompleteEventArgs(Block block, Rotation rotation)
    {
        this.Block = block;
        this.Rotation = rotation;
    }
}
