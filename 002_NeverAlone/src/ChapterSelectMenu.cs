/*
 * Shows the chapter select list. It loads the thumbnail of every ChapterSelectMenuItem child, one
 * per frame, shows only unlocked chapters, and centers on the unlocked item with the highest
 * sibling index. It also shows an insight count for a chosen chapter. That count refresh runs as
 * fade-out, recount, fade-in, chained through the tween finish callback registered in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using MIVIRO;
using NeverAlone;
using UnityEngine;

public class ChapterSelectMenu : MonoBehaviour
{
    public TweenAlpha m_insightContainer;
    public UILabel m_insightLabel;
    public UICenterOnChild m_centerOnChild;
    public SpringPanel m_springPanel;

    private int m_chapterId;
    private SaveLoadManager m_slm;
    private MenuPanel m_menu;
    private UIGrid m_grid;
    private ChapterSelectMenuItem[] m_menuItems;

    public void Awake()
    {
        m_menu = GetComponent<MenuPanel>();
        m_slm = Game.AcquireComponent<SaveLoadManager>();
        m_insightContainer.AddOnFinished(UpdateInsightFinished);

        m_menuItems = GetComponentsInChildren<ChapterSelectMenuItem>(true);
    }

    void Start()
    {
        m_grid = this.GetComponentInChildren<UIGrid>();

        StartCoroutine(UpdateUnlocked());
        // This flag is set after the first refresh. OnEnable runs before Start on first
        // activation, so it only refreshes on later re-enables.
        updateUnlockedOnEnable = true;

        StartCoroutine(LoadItems());
    }

    IEnumerator LoadItems()
    {
        foreach (var i in m_menuItems)
        {
            i.Load();
            yield return null;
        }
    }

    bool updateUnlockedOnEnable {get;set;}

    void OnEnable()
    {
        if (updateUnlockedOnEnable)
        {
            StartCoroutine(UpdateUnlocked());
        }
    }

    IEnumerator UpdateUnlocked()
    {
        ChapterSelectMenuItem centerItem = null;
        // ActivateIfUnlocked hides locked items before the grid is repositioned. Among the
        // unlocked ones, the one with the highest sibling index becomes the center target.
        int highestIndex = int.MinValue;

        this.gameObject.VisitAll<ChapterSelectMenuItem>(item =>
        {
            if(item.ActivateIfUnlocked() && item.transform.GetSiblingIndex() > highestIndex)
            {
                highestIndex = item.transform.GetSiblingIndex();
                centerItem = item;
            }
        });

        if (m_grid != null)
        {
            m_grid.Reposition();
        }

        if(m_centerOnChild != null && centerItem != null)
        {
            // Centering waits for the end of the frame, after the grid reposition. The huge spring
            // strength makes the panel snap to the item instead of scrolling.
            yield return new WaitForEndOfFrame();
            m_centerOnChild.CenterOn(centerItem.transform);
            if(m_springPanel != null)
            {
                m_springPanel.strength = float.MaxValue;
            }
        }
    }

    public void UpdateInsight(int chapterId)
    {
        m_chapterId = chapterId;
        m_insightContainer.PlayReverse();
    }

    public void UpdateInsightFinished()
    {
        List<string> chapterInsights = m_slm.GetInsightsInChapter(m_chapterId);
        if (chapterInsights == null) { return; }

        List<string> unlockedInsights = m_slm.GetUnlockedInsightIds();
        int insightsUnlocked = 0;

        // Each unlocked id found in this chapter's list adds one. For example, with 2 of a
        // chapter's 4 insights unlocked, the label reads "2 / 4 " followed by the upper-cased
        // localized word.
        for (int i = 0; i < unlockedInsights.Count; i++)
        {
            if (chapterInsights.Contains(unlockedInsights[i]))
            {
                insightsUnlocked += 1;
            }
        }

        MIVIRO.Localization loc = Game.Acquire<MIVIRO.Localization>();
        m_insightLabel.text = insightsUnlocked + " / " + chapterInsights.Count + " " + loc.GetString("UI.CulturalContent.Unlocked").ToUpper();
        m_insightContainer.PlayForward();
    }
}
