/*
 * Quad that can act as a launcher. Awake turns the inspector axis and step count into Offset and
 * its unit Direction, and shows the first child only for launchers.
 */
using UnityEngine;

public class SlippyQuad : Quad
{
    [SerializeField]
    private bool isLauncher;
    [SerializeField, ConditionalShow("isLauncher", true)]
    private Axis3D axis;
    [SerializeField, ConditionalShow("isLauncher", true)]
    private int steps;

    public bool IsLauncher => isLauncher;
    public int Steps => steps;

    public Vector3 Direction { get; private set; }
    public Vector3 Offset { get; private set; }

    private void OnValidate()
    {
        // Keeps the first child's visibility matching the flag while values change in the editor.
        transform.GetChild(0).gameObject.SetActive(IsLauncher);
    }

    protected override void Awake()
    {
        base.Awake();
        Offset = axis.ToVector() * steps;
        // With steps at 0, Offset is zero and normalized returns the zero vector.
        Direction = Offset.normalized;
        transform.GetChild(0).gameObject.SetActive(isLauncher);
    }
}
