/*
 * Panel for choosing how many solution steps to reveal. Assign sets the slider range and the
 * remaining step budget. Moving the slider shows chosen/left and keeps the choice within the
 * budget. The show button raises OnShowButtonClick with the rounded slider value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class WalkthroughHelp : CanvasGroupBased
{
    #region Events

    public event Action<int> OnShowButtonClick;

    #endregion

    #region Components

    [SerializeField]
    private Slider stepsSlider;
    [SerializeField]
    private Text stepsText;
    [SerializeField]
    private TextButton showButton;
    [SerializeField]
    private TextButton backButton;

    #endregion

    #region Data

    private int remainingHelpSteps;

    #endregion

    #region Methods

    #region Callbacks

    private void Slider_OnValueChanged(float value)
    {
        var steps = Mathf.RoundToInt(value);

        // With a budget of 3 and the slider at 5, steps becomes 3 and the slider is set to 3. That
        // call runs this handler again, which now passes the check and shows 3/0.
        if (remainingHelpSteps - steps < 0)
        {
            steps = remainingHelpSteps;

            stepsSlider.value = steps;
        }

        stepsText.text = string.Format("{0}/{1}", steps, remainingHelpSteps - steps);
    }

    private void ShowButton_OnClick(BaseButton sender)
    {
        OnShowButtonClick?.Invoke(Mathf.RoundToInt(stepsSlider.value));
    }
    private void BackButton_OnClick(BaseButton sender)
    {
        Enable(false);
    }

    #endregion

    #region Other

    public void Assign(int minSteps, int remainingHelpSteps)
    {
        this.remainingHelpSteps = remainingHelpSteps;

        // The slider range tops out at minSteps, and the budget check in the handler can cap the
        // value further.
        stepsSlider.maxValue = minSteps;

        if (remainingHelpSteps > 0)
        {
            stepsText.text = string.Format("{0}/{1}", 1, remainingHelpSteps - 1);

            stepsSlider.interactable = true;
            stepsSlider.value = 1;

            showButton.Enable(true);
        }
        else
        {
            // With no budget left, the slider and the show button are disabled.
            stepsText.text = string.Format("{0}/{1}", 0, 0);

            stepsSlider.interactable = false;
            stepsSlider.value = 0;

            showButton.Enable(false);
        }
    }

    #endregion

    #region Callbacks

    protected override void Start()
    {
        stepsSlider.onValueChanged.AddListener(Slider_OnValueChanged);

        backButton.OnClick += BackButton_OnClick;
        showButton.OnClick += ShowButton_OnClick;
    }

    #endregion

    #endregion
}
