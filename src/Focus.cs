using System;
using UnityEngine.EventSystems;

/// <summary>
/// Tappable panel that asks the camera to recentre on the player.
/// </summary>
public class Focus : CanvasGroupBased, IPointerClickHandler
{
    public event Action OnClick;

    public void OnPointerClick(PointerEventData eventData)
    {
        OnClick?.Invoke();
    }
}
