/*
 * Loading overlay. Show sets the caption, reveals the canvas group and restarts a coroutine that
 * moves to the next sprite every frame. Hide stops that coroutine and hides the group. Enabled
 * mirrors the last visibility that was set.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class Loading : MonoBehaviour
{
    #region Constants

    public const string UPDATING_TEXT = "Updating...";
    public const string DOWNLOADING_TEXT = "Downloading...";

    #endregion

    #region Components

    [SerializeField]
    private Text text;
    [SerializeField]
    private Image image;

    [SerializeField]
    private List<Sprite> sprites;

    #endregion

    #region Data

    private int index;

    #endregion

    #region Properties

    public bool Enabled
    {
        get;
        private set;
    }

    #endregion

    #region Methods

    #region Coroutines

    private IEnumerator ChangeSprite()
    {
        while (true)
        {
            yield return 0;

            // Advances and wraps the index. With four sprites it runs 1, 2, 3, 0, so the sprite at
            // index 0 first appears only after a full cycle, since Show resets the index without
            // assigning a sprite.
            index = index + 1 < sprites.Count ? index + 1 : 0;
            image.sprite = sprites[index];
        }
    }

    #endregion

    private void Enable(bool enabled)
    {
        Enabled = enabled;

        // Requires a CanvasGroup on the same object and looks it up on every call.
        var canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = enabled ? 1f : 0f;
        canvasGroup.blocksRaycasts = enabled;
        canvasGroup.interactable = enabled;
    }

    /// <summary>
    /// Calling this again without Hide restarts the spinner.
    /// </summary>
    public void Show(string text)
    {
        index = 0;
        this.text.text = text;

        Enable(true);

        StopAllCoroutines();
        StartCoroutine(ChangeSprite());
    }
    public void Hide()
    {
        StopAllCoroutines();
        Enable(false);
    }

    #region Callbacks

    private void Start() { }

    #endregion

    #endregion
}
