/*
 * Tints a button's Image by state: setting State passes it to the base, then applies the base's
 * disabled, active or normal color.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImageButton : BaseButton {

    [SerializeField]
    private Image image;

    public override ButtonState State {

        get {

            return base.State;
        }
        set {

            base.State = value;

            // When no Image is serialized, the first child Image is found and cached in the field
            // for later calls.
            image = image != null ? image : GetComponentInChildren<Image>();

            switch (value) {

                case ButtonState.Disabled:

                    image.color = disabledColor;
                    break;

                case ButtonState.Active:

                    image.color = activeColor;
                    break;

                case ButtonState.Normal:

                    image.color = normalColor;
                    break;
            }
        }
    }
}
