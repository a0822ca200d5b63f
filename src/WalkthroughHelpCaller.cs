using System;
using UnityEngine.EventSystems;

/// <summary>
/// Tappable panel that opens the walkthrough steps picker.
/// </summary>
public class WalkthroughHelpCaller : CanvasGroupBased, IPointerClickHandler
{
    public event Action OnClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
    }
}
