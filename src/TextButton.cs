/*
 * Shows button state by recoloring the first child Text, fetched again on every State assignment,
 * and hides or shows that Text through Enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextButton : BaseButton {

    public override ButtonState State {

        get {

            return base.State;
        }
        set {

            base.State = value;

            var text = GetComponentInChildren<Text>();

            switch (value) {

                case ButtonState.Disabled:

                    text.color = disabledColor;
                    break;

                case ButtonState.Active:

                    text.color = activeColor;
                    break;

                case ButtonState.Normal:

                    text.color = normalColor;
                    break;
            }
        }
    }

    /// <summary>
    /// Toggles only the Text component; the GameObject and the button's state are left as they are.
    /// </summary>
    public override void Enable(bool enabled) {

        GetComponentInChildren<Text>().enabled = enabled;
    }
}
