/*
 * One row of the settings list. The manager sets Bundle and then DataIndex, and that setter fills
 * the name, description, icon and parameter from the chosen entry. Clicking the row raises OnClick
 * so the manager can pick the next entry. Clicking the parameter steps its value and raises
 * OnParamValueChanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingsItem : MonoBehaviour
{
    #region Events

    public event System.Action<SettingsItem> OnClick;
    public event System.Action<SettingsItem, float> OnParamValueChanged;

    #endregion

    #region Components

    [SerializeField]
    private Text _name;
    [SerializeField]
    private Text description;
    [SerializeField]
    private Image icon;

    [SerializeField]
    private BaseButton button;
    [SerializeField]
    private BaseButton param;

    #endregion

    #region Data

    private int dataIndex;

    #endregion

    #region Properties

    public SettingsItemBundle Bundle
    {
        get;
        set;
    }
    public int DataIndex
    {
        get
        {
            return dataIndex;
        }
        set
        {
            dataIndex = value;
            // Reads Bundle, so Bundle must be set first, and the index must lie within
            // Bundle.Data.
            var data = Bundle.Data[dataIndex];

            _name.text = data.Name;
            description.text = data.Description;

            icon.sprite = data.Icon;

            SetParam(data.Param.CurrentValue);
            EnableParam(data.hasParam);
        }
    }

    #endregion

    #region Methods

    private void SetParam(float value)
    {
        // Writes into the first child's Text with one decimal, so 2.5 shows as 2.5.
        param.transform.GetChild(0).GetComponent<Text>().text = value.ToString("0.0");
    }
    private void EnableParam(bool enabled)
    {
        // Hiding through the canvas group also stops the parameter button from receiving clicks.
        var canvasGroup = param.GetComponent<CanvasGroup>();

        canvasGroup.alpha = enabled ? 1f : 0f;
        canvasGroup.blocksRaycasts = enabled;
        canvasGroup.interactable = enabled;
    }

    #region Callbacks

    private void Button_OnClick(BaseButton sender)
    {
        OnClick?.Invoke(this);
    }
    private void Param_OnClick(BaseButton sender)
    {
        var data = Bundle.Data[dataIndex];

        if (data.hasParam)
        {
            var p = data.Param;

            // Steps up and wraps to the minimum once past the maximum: min 1, max 3 and step 1
            // give 1, 2, 3, 1.
            p.CurrentValue = p.CurrentValue + p.Step > p.MaxValue ? p.MinValue : p.CurrentValue + p.Step;

            SetParam(p.CurrentValue);

            OnParamValueChanged?.Invoke(this, p.CurrentValue);
        }
    }

    private void Start()
    {
        button.OnClick += Button_OnClick;
        param.OnClick += Param_OnClick;
    }

    #endregion

    #endregion
}
