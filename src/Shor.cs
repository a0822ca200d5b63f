/*
 * Shows or hides its canvas group after a delay, using a coroutine. A new call does not cancel
 * earlier ones, so overlapping calls take effect in the order their delays end.
 */
using UnityEngine;
using System.Collections;

public class Shor : MonoBehaviour
{
    #region Components

    [SerializeField]
    private CanvasGroup canvasGroup;

    #endregion

    #region Methods

    #region Coroutines

    private IEnumerator _Enable(bool enabled, float delay = 0f)
    {
        yield return new WaitForSeconds(delay);

        canvasGroup.alpha = enabled ? 1f : 0f;
        canvasGroup.blocksRaycasts = enabled;
        canvasGroup.interactable = enabled;
    }

    #endregion

    private void Start() { }

    public void Enable(bool enabled, float delay = 0f)
    {
        StartCoroutine(_Enable(enabled, delay));
    }

    #endregion
}
