/*
 * Displays one level cell in one of three looks and reports clicks through OnClick. Setting Type
 * chooses which of the number, stars and lock are visible. Setting Index writes the cell's label.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LevelSlot : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Image background;
    [SerializeField]
    private Text number;
    [SerializeField]
    private CanvasGroupBased _lock;
    [SerializeField]
    private Stars stars;

    private int index;
    private LevelSlotType type;

    public event Action<LevelSlot> OnClick;

    public LevelSlotType Type
    {
        get { return type; }
        set
        {
            // Empty shows nothing. Locked shows only the lock. Open shows the number and stars and
            // hides the lock.
            switch (type = value)
            {
                case LevelSlotType.Empty:
                    number.enabled = false;
                    stars.Enable(false);
                    _lock.Enable(false);
                    break;
                case LevelSlotType.Locked:
                    number.enabled = false;
                    stars.Enable(false);
                    _lock.Enable(true);
                    break;
                case LevelSlotType.Open:
                    number.enabled = true;
                    stars.Enable(true);
                    _lock.Enable(false);
                    break;
            }
        }
    }

    public int Index
    {
        get { return index; }
        set
        {
            index = value;
            // The label is one-based with at least two digits: index 0 shows "01", 9 shows "10",
            // and 99 shows "100".
            number.text = (index + 1).ToString("00");
        }
    }

    public Stars Stars
    {
        get { return stars; }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // A null-conditional call, so a click with no subscribers is ignored.
        OnClick?.Invoke(this);
    }

    private void Start()
    {
        
    }
}
