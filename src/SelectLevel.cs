/*
 * Builds a paged grid of level slots for GameData.CurrentWorld, fifteen per page. Start works out
 * the page count, then Fill rebuilds the grid for the current page and UpdateNavElements syncs the
 * arrows and paginator; the arrow handlers repeat that pair after moving currentPage. Clicking an
 * open slot stores its index in GameData.SelectedLevel and loads scene 2, while Back or Escape
 * loads scene 0.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SelectLevel : MonoBehaviour
{
    #region Fields

    private const int LEVELS_ON_PAGE = 15;

    [SerializeField]
    private GameObject levelSlotPrefab;
    [SerializeField]
    private RectTransform grid;
    [SerializeField]
    private Paginator paginator;
    [SerializeField]
    private ImageButton prev;
    [SerializeField]
    private ImageButton next;
    [SerializeField]
    private BaseButton back;

    private int levels;
    private int pages;
    /// <summary>
    /// One-based page number; Fill turns it into a zero-based first level index.
    /// </summary>
    private int currentPage = 1; 

    #endregion

    #region Methods

    private void Clear()
    {
        foreach (RectTransform item in grid)
        {
            Destroy(item.gameObject);
        }
    }

    private void Fill(int page)
    {
        Clear();

        // First level index on the page: page 2 gives 15, so the loop covers levels 15 to 29.
        int levelIter = LEVELS_ON_PAGE * (page - 1);

        for (int i = levelIter; i < levelIter + LEVELS_ON_PAGE; i++)
        {
            LevelSlot slot = Instantiate(levelSlotPrefab, grid).GetComponent<LevelSlot>();

            // Slots past the world's scene count pad the last page as Empty and get no index or
            // click handler, so they never react.
            if (i > levels - 1)
            {
                slot.Type = LevelSlotType.Empty;
            }
            else
            {
                // Levels beyond the saved progress entries show as Locked with no stars; the rest
                // show their saved rating.
                if (i > GameData.CurrentWorld.UserData.Count - 1)
                {
                    slot.Type = LevelSlotType.Locked;
                    slot.Stars.Count = 0;
                }
                else
                {
                    slot.Type = LevelSlotType.Open;
                    slot.Stars.Count = GameData.CurrentWorld.UserData[i].Rating;
                }

                slot.Index = i;
                slot.OnClick += LevelSlot_OnClick;
            }
        }
    }

    private void UpdateNavElements()
    {
        prev.State = currentPage > 1 ? BaseButton.ButtonState.Normal : BaseButton.ButtonState.Disabled;
        next.State = currentPage < pages ? BaseButton.ButtonState.Normal : BaseButton.ButtonState.Disabled;
        paginator.SetCurrent(currentPage);
    }

    private void LevelSlot_OnClick(LevelSlot sender)
    {
        if (sender.Type == LevelSlotType.Open)
        {
            GameData.SelectedLevel = sender.Index;
            SceneManager.LoadScene(2);
        }
    }

    private void Next_OnClick(BaseButton sender)
    {
        if (sender.State == BaseButton.ButtonState.Normal)
        {
            currentPage = currentPage < pages ? currentPage + 1 : currentPage;
            Fill(currentPage);
            UpdateNavElements();
        }
    }

    private void Prev_OnClick(BaseButton sender)
    {
        if (sender.State == BaseButton.ButtonState.Normal)
        {
            currentPage = currentPage > 1 ? currentPage - 1 : currentPage;
            Fill(currentPage);
            UpdateNavElements();
        }
    }

    private void Back_OnClick(BaseButton sender)
    {
        SceneManager.LoadScene(0);
    }

    #region MonoBehaviour Methods

    private void Start()
    {
        prev.OnClick += Prev_OnClick;
        next.OnClick += Next_OnClick;
        back.OnClick += Back_OnClick;

        levels = GameData.CurrentWorld.Scenes.Count;

        // Rounds up: 31 levels gives quotient 2 and remainder 1, so 3 pages; 0 levels gives 0
        // pages, leaving both arrows disabled and page 1 all Empty.
        int quotient = levels / LEVELS_ON_PAGE;
        int remainder = levels - quotient * LEVELS_ON_PAGE;
        pages = quotient + (remainder > 0 ? 1 : 0);

        // Create runs before the first UpdateNavElements, which calls SetCurrent on the paginator.
        paginator.Create(pages);
        Fill(currentPage);
        UpdateNavElements();
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape)) SceneManager.LoadScene(0);
    }

    #endregion

    #endregion
}
