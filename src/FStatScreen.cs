/*
 * Shows a scrollable grid of either player stats or leaderboard scores, switched by two tabs.
 * Start widens the panel's clip for the actual screen aspect and creates a fixed pool of
 * FStatScreenEntry rows once. SyncStats and SyncScores then fill rows from the front of that pool,
 * hide the rest, and re-lay out the grid. TurnOn picks the first tab from OpenMode. The tab
 * buttons switch only when the other tab is chosen. ScoresUpdated redraws the scores when new
 * leaderboard data arrives while that tab is showing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[RequireComponent(typeof(UIPanel))]
public class FStatScreen : FScreen
{
    public UIDraggablePanel StatPanel;
    public UIGrid StatGrid;
    /// <summary>
    /// Clip width in pixels as designed for a 1024x768 screen; Start rescales it to the current
    /// screen.
    /// </summary>
    public float ClipWidthAt1024;

    public GameObject StatGridItem;
    public GameObject AchievementButton;
    public GameObject LeaderboardButton;

    public UISprite[] ButtonTabBorders;
    public UISprite[] ButtonTabBackgrounds;

    /// <summary>
    /// Size of the row pool; both sync methods show at most this many rows, so stats or scores
    /// beyond it are not displayed.
    /// </summary>
    public int NumberStatGridItemsToAllocate = 30;

    /// <summary>
    /// Row pool filled by AllocateGridItems; each sync writes from index 0 upward and hides
    /// whatever it did not use.
    /// </summary>
    protected List<FStatScreenEntry> mStats;
    protected bool mClippingSet;

    public enum Modes {
        Stats,
        Scores
    }

    /// <summary>
    /// Tab currently shown; OpenMode only chooses which tab TurnOn opens with.
    /// </summary>
    protected Modes mMode;
    public Modes OpenMode { get; set; }

    // Use this for initialization
    void Start()
    {
        mMode = Modes.Stats;
        OpenMode = Modes.Stats;
        mClippingSet = true;

        if(StatPanel != null) {
            UIPanel p = StatPanel.GetComponent<UIPanel>();
            if(p != null) {
                //solve the fact that we designed at 1024x768, but we don't know how much they'll cut off off the top.
                Vector4 clip = p.clipRange;
                // Scales the design width by screen width and by 768 over screen height. Example:
                // ClipWidthAt1024 900 on 1280x800 gives 900/1024*1280 = 1125, times 768/800 =
                // 1080.
                clip.z = Mathf.CeilToInt((ClipWidthAt1024 / 1024f) * Screen.width * 768f/Screen.height);
                p.clipRange = clip;
            }
        }

        // get the drag panel component and reset the position
        StatPanel.ResetPosition();
        AllocateGridItems();
    }

    /// <summary>
    /// Instantiates NumberStatGridItemsToAllocate copies of StatGridItem under the grid and keeps
    /// their FStatScreenEntry components. A copy lacking that component is still created but not
    /// tracked. With no prefab or no grid, the pool stays empty.
    /// </summary>
    protected void AllocateGridItems()
    {
        if(mStats == null) {
            mStats = new List<FStatScreenEntry>();
        }
        else {
            mStats.Clear();
        }

        if(StatGridItem == null || StatGrid == null) {
            return;
        }

        for(int i = 0; i < NumberStatGridItemsToAllocate; i++) {
            GameObject go = NGUITools.AddChild(StatGrid.gameObject, StatGridItem);
            if(go == null) {
                break;
            }
            FStatScreenEntry se = go.GetComponent<FStatScreenEntry>();
            if(se != null) {
                mStats.Add(se);
            }
        }

    }

    #region TABS

    /// <summary>
    /// Highlights the tab whose array index equals the mode's enum value (Stats 0, Scores 1) and
    /// dims the others, then records the view under a per-mode screen name.
    /// </summary>
    protected void SetTab(Modes m)
    {
        mMode = m;
        for(int i = 0; i < ButtonTabBorders.Length; i++) {
            if(ButtonTabBorders[i] != null) {
                if(i == (int)m) {
                    ButtonTabBorders[i].spriteName = "button_purp_border_tab_on";
                }
                else {
                    ButtonTabBorders[i].spriteName = "button_purp_border_tab_off";
                }
            }
            if(ButtonTabBackgrounds[i] != null) {
                if(i == (int)m) {
                    ButtonTabBackgrounds[i].color = Color.yellow;
                }
                else {
                    ButtonTabBackgrounds[i].color = Color.white;
                }
            }
        }

        switch(mMode) {
        case Modes.Stats:
            FApp.TrackScreenView("StatScreen");
            break;
        case Modes.Scores:
            FApp.TrackScreenView("ScoreScreen");
            break;
        }
    }
    #endregion

    public override void Update()
    {
        base.Update();


        // Escape also arrives for the Android back key. The screen closes only when it is on top
        // and no popup is open, so a press meant for a popup does not also close this screen.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            if(this == FApp.HUD.TopScreen) {
                if(!FApp.HUD.PopupsOpen()) {
                    ButtonBack();
                }
            }
        }

    }

    public void ButtonBack()
    {
        FApp.HUD.RemoveScreen(this, true);
        
    }

    public void ButtonLeaderboards()
    {
        FLeaderboardManager.ShowLeaderboardUI();
    }

    public void ButtonAchievements()
    {
        FAchievementManager.ShowAchievementsUI();
    }

    public void ButtonTabStats()
    {
        // Re-selecting the active tab does nothing: no sound and no re-sync.
        if(mMode != Modes.Stats) {
            FApp.SoundManager.PlaySoundSet("ButtonPress");
            SyncStats();
        }
    }

    public void ButtonTabScores()
    {
        if(mMode != Modes.Scores) {
            FApp.SoundManager.PlaySoundSet("ButtonPress");
            SyncScores();
        }
    }

    protected void SyncStats()
    {
        if(FApp.StatManager == null) {
            return;
        }

        // SetTab runs before any rows are filled, so the tab is highlighted even if no stats are
        // visible.
        SetTab(Modes.Stats);

        Dictionary<string, FStat> stats = FApp.StatManager.Stats;
        int gridIndex = 0;
        // Visible stats fill rows in dictionary enumeration order; null or hidden stats use no
        // row.
        foreach(KeyValuePair<string, FStat> pair in stats) {
            FStat stat = pair.Value;
            if(stat == null) {
                continue;
            }
            if(!stat.Visible) {
                continue;
            }

            FStatScreenEntry slot = mStats[gridIndex];
            if(slot != null) {
                if(!slot.gameObject.activeSelf) {
                    NGUITools.SetActive(slot.gameObject, true);
                }
                slot.SetData(stat);
                // Naming the row by SortKey lets the grid order rows by name when it repositions.
                slot.name = stat.SortKey;
            }

            gridIndex++;
            //only use the number of stat grid items allocated
            if(gridIndex >= mStats.Count) {
                Debug.LogError("StatScreen Grid does not have enough items to show all stats; add more.");
                break;
            }
        }

        //blank out the rest of the items
        for(;gridIndex < mStats.Count; gridIndex++) {
            NGUITools.SetActive(mStats[gridIndex].gameObject, false);
        }

        if(StatGrid != null) {
            // Re-lays out the grid after rows were activated, renamed or hidden, then resets the
            // scroll position.
            StatGrid.Reposition();
        }

        if(StatPanel != null) {
            StatPanel.ResetPosition();
        }
    }

    /// <summary>
    /// With askForRefresh, asks the leaderboard manager for new data, then draws whatever scores it
    /// currently holds. ScoresUpdated passes false so a redraw on arrival does not request again.
    /// </summary>
    protected void SyncScores(bool askForRefresh = true)
    {
        if(askForRefresh) {
            FLeaderboardManager.Refresh();
        }
        SetTab(Modes.Scores);

        int gridIndex = 0;

        // Copies the scores into a list sorted highest first; the on-screen order comes from the
        // row names set below.
        List<FScoreEntry> scores = new List<FScoreEntry>();
        foreach(FScoreEntry entry in FLeaderboardManager.Scores) {
            scores.Add(entry);
        }

        //sort it
        scores = (from o in scores orderby o.Score descending
                  select o).ToList<FScoreEntry>();

        // Fills rows until either the scores or the pool size runs out.
        for(int scoreIndex = 0; scoreIndex < scores.Count && gridIndex < NumberStatGridItemsToAllocate;
            gridIndex++, scoreIndex++) {
            FStatScreenEntry slot = mStats[gridIndex];

            if(slot != null) {
                if(!slot.gameObject.activeSelf) {
                    NGUITools.SetActive(slot.gameObject, true);
                }
                slot.SetData(scores[scoreIndex]);
                //make sure it's in descending order in the grid
                slot.name = (1000000000-scores[scoreIndex].Score).ToString("D10");
            }
        }

        // With no scores, the first row shows a placeholder message and counts as used, so the
        // hiding loop below skips it.
        if(gridIndex == 0) {
            FStatScreenEntry slot = mStats[gridIndex];

            if(slot != null) {
                if(!slot.gameObject.activeSelf) {
                    NGUITools.SetActive(slot.gameObject, true);
                }
                slot.SetData("No scores available.", "FacebookButton");
                //make sure it's in descending order in the grid
                slot.name = "000";
            }
            gridIndex++;
        }

        //blank out the rest of the items
        for(; gridIndex < mStats.Count; gridIndex++) {
            NGUITools.SetActive(mStats[gridIndex].gameObject, false);
        }

        if(StatGrid != null) {
            StatGrid.Reposition();
        }

        if(StatPanel != null) {
            StatPanel.ResetPosition();
        }
    }

    /// <summary>
    /// Fills the grid for OpenMode each time the screen is turned on, then hides the achievement
    /// and leaderboard buttons.
    /// </summary>
    public override void TurnOn()
    {
        base.TurnOn();

        switch(OpenMode) {
        case Modes.Stats:
            SyncStats();
            break;
        case Modes.Scores:
            SyncScores();
            break;
        }

        if(AchievementButton != null) {
            NGUITools.SetActive(AchievementButton, false);
        }
        if(LeaderboardButton != null) {
            NGUITools.SetActive(LeaderboardButton, false);
        }
    }

    public override void TurnOff()
    {
        if(gameObject.activeInHierarchy) {
            // Logs the event only when the object is active in the hierarchy, before base TurnOff
            // runs.
            FFlurry.LogEvent("TurnOffStatScreen");
        }
        base.TurnOff();
    }

    /// <summary>
    /// Called when leaderboard data changes; redraws only while the screen is on and the scores tab
    /// is showing.
    /// </summary>
    public void ScoresUpdated()
    {
        if(!On) {
            return;
        }
        if(mMode != Modes.Scores) {
            return;
        }
        SyncScores(false);
    }
}
