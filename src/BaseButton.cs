/*
 * A tappable button that raises OnClick with itself and keeps a State, which Device.Show prints
 * when it is not Normal.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tappable button with a visual state; it is shown and hidden through the CanvasGroup on its object.
/// </summary>
public class BaseButton : MonoBehaviour, IPointerClickHandler
{
    public enum ButtonState
    {
        Normal,
        Active,
        Disabled
    }

    #region Events

    public event Action<BaseButton> OnClick;

    #endregion

    #region Fields

    [SerializeField]
    protected Color normalColor;
    [SerializeField]
    protected Color activeColor;
    [SerializeField]
    protected Color disabledColor;

    /// <summary>
    /// A new button starts in Normal, the enum's first value.
    /// </summary>
    private ButtonState state;

    #endregion

    #region Properties

    public virtual ButtonState State
    {
        get { return state; }
        set { state = value; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Needs a CanvasGroup on the same object, like the one Build.Button adds; alpha, raycasts and
    /// interactable all switch together.
    /// </summary>
    public virtual void Enable(bool enabled)
    {
        var canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = enabled ? 1f : 0f;
        canvasGroup.blocksRaycasts = enabled;
        canvasGroup.interactable = enabled;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Nothing happens when nobody has subscribed.
        OnClick?.Invoke(this);
    }

    #endregion
}
