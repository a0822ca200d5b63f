/*
 * Displays an integer count in a UI Text; assigning Count stores the value and rewrites the label
 * immediately.
 */
using UnityEngine;
using UnityEngine.UI;

public class CubesCounter : MonoBehaviour {

    [SerializeField]
    private Text text;

    private int count;

    public int Count {

        get {

            return count;
        }
        set {

            count = value;

            text.text = count.ToString();
        }
    }

    private void Start() {

    }
}
