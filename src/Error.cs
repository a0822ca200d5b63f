using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Error panel of the main menu: a caption, a description and a close button.
/// </summary>
public class Error : CanvasGroupBased
{
    /// <summary>
    /// Closable errors (a failed save or purchase) can be dismissed; the others stay on screen.
    /// </summary>
    public class ErrorData
    {
        public string Caption { get; private set; }
        public string Description { get; private set; }
        public bool Closable { get; private set; }

        public ErrorData(string caption, string description, bool closable = false)
        {
            Caption = caption;
            Description = description;
            Closable = closable;
        }
    }

    #region Components

    [SerializeField]
    private Text caption;
    [SerializeField]
    private Text description;
    [SerializeField]
    private BaseButton close;

    #endregion

    #region Methods

    public void Apply(ErrorData data)
    {
        SetText(data.Caption, data.Description);
        Show(true);
        close.Enable(data.Closable);
    }

    public void SetText(string caption, string description = null)
    {
        this.caption.text = caption;
        this.description.text = description ?? string.Empty;
    }

    public void Show(bool show)
    {
        Enable(show);
        close.Enable(show);
    }

    #region Callbacks

    private void Close_OnClick(BaseButton sender)
    {
        Show(false);
    }

    protected override void Start()
    {
        close.OnClick += Close_OnClick;
    }

    #endregion

    #endregion
}
