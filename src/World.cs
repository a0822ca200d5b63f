/*
 * Card for one world in a list. Assign fills the labels, progress bar, preview and action buttons
 * from a manifest. A click on any action button raises OnClick with this card, and the button's
 * Status is not passed on.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class World : MonoBehaviour
{
    #region Events

    public event Action<World> OnClick;

    #endregion

    #region Components

    [Header("Info")]
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text name;
    [SerializeField]
    private Text author;
    [SerializeField]
    private Text difficulty;
    [SerializeField]
    private Text score;
    [SerializeField]
    private Text levels;
    [SerializeField]
    private Text price;
    [SerializeField]
    private Image progress;

    [Header("Other")]
    [SerializeField]
    private ActionWithWorld actionWithWorld;

    #endregion

    #region Properties

    public WorldManifest Manifest
    {
        get;
        private set;
    }

    #endregion

    #region Methods

    #region Callbacks

    private void Status_OnClick(Status status)
    {
        OnClick?.Invoke(this);
    }

    #endregion

    #region Other

    public void Assign(WorldManifest manifest)
    {
        Manifest = manifest;

        name.text = manifest.GetOriginalName();

        difficulty.text = string.Format("Difficulty: {0}", manifest.Difficulty.ToString());
        // Sums every level's user score to two decimals: scores of 1.5 and 2.25 give Score: 3.75.
        score.text = string.Format("Score: {0}", manifest.UserData.Sum(ud => ud.Score).ToString("0.00"));
        levels.text = string.Format("Levels: {0}", manifest.LevelsData.Count);
        price.text = string.Format("{0}$", manifest.Price);
        // Completed levels over all levels, so 2 of 8 gives a fill of 0.25; the cast makes this
        // float division.
        progress.fillAmount = (float)manifest.UserData.Count(ud => ud.Complete) / manifest.LevelsData.Count;

        // Without a preview sprite, the image keeps whatever sprite it already had.
        if (manifest.Preview.Sprite != null)
        {
            image.sprite = manifest.Preview.Sprite;
        }

        actionWithWorld.Assign(manifest.Status);
    }

    #region Callbacks

    private void Start()
    {
        actionWithWorld.OnClick += Status_OnClick;
    }

    #endregion

    #endregion

    #endregion
}
