/*
 * Shows or hides a UI element through its CanvasGroup. Enable sets alpha to 1 or 0 and toggles
 * interactivity, and it blocks raycasts only when the element is enabled and the serialized flag
 * is set.
 */
using UnityEngine;

public class CanvasGroupBased : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private bool blocksRaycasts;

    public bool Enabled { get; private set; }

    public virtual void Enable(bool enabled)
    {
        Enabled = enabled;

        canvasGroup.alpha = Enabled ? 1.0f : 0.0f;
        canvasGroup.blocksRaycasts = Enabled && blocksRaycasts;
        canvasGroup.interactable = Enabled;
    }

    protected virtual void Start()
    {
        
    }

    protected virtual void Update()
    {
        
    }
}
