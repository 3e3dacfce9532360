/*
 * Level selection window with a slide-in side menu, a row of range tabs and one page of level
 * buttons per range. Start wires the menu, back and tab buttons, then shows the first range.
 * Clicking a tab restyles the tabs through ChangeBtns and swaps pages through ChooseLevelRange.
 * ChooseLevelRange rebinds every button on the shown page so that a click logs the level named by
 * the button's name. MenuComeIn and MenuGoOut tween the menu between two x positions and swap
 * which toggle button is visible.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelChooseWnd : MonoBehaviour
{
    public UnityAction MenuComeInAct;
    public RectTransform MenuRect;
    public GameObject LevelsRoot;
    public GameObject SingleLevelRoot;
    public Button MenuOut;
    public Button MenuIn;
    public Button BackBtn;
    public List<Button> LevelRangeBtns;

    public Dictionary<string, GameObject> m_name2LevelObj;

    public List<GameObject> Levels;

    public Sprite BtnNormal;
    public Sprite BtnBeClicked;
    /// <summary>
    /// Not assigned in this class, so it keeps its default of 0 and Start opens the first range.
    /// </summary>
    private int m_currentLevelRangeIndex;
    private Button[] m_currentLevelBtns;
    private GameObject m_currentLevelPage;

    void Start()
    {
        MenuOut.onClick.AddListener(MenuGoOut);
        MenuIn.onClick.AddListener(MenuComeIn);
        BackBtn.onClick.AddListener(BackToLevelChoose);

        for (int i = 0; i < LevelRangeBtns.Count; i++)
        {
            // Each listener captures its own copy of the index, not the loop variable, so it keeps
            // the tab index from its own iteration.
            int index = i;
            // RemoveAllListeners clears only listeners added from code, so rebinding does not
            // stack duplicates; listeners set in the Inspector are kept.
            LevelRangeBtns[index].onClick.RemoveAllListeners();
            LevelRangeBtns[index].onClick.AddListener(() =>
                                                      {
                                                          ChangeBtns(index);
                                                          ChooseLevelRange(index);
                                                      });
        }

        BackBtn.gameObject.SetActive(false);
        ChooseLevelRange(m_currentLevelRangeIndex);
    }


    void ChooseLevelRange(int index)
    {
        // An index past the end of Levels is logged and ignored, and the current page stays as it
        // is.
        if (Levels.Count <= index)
        {
            Debug.LogError("Levels Count Is Not Enough ! count is :  " + Levels.Count + "  ||   index is :  " + index);
            return;
        }

        // All pages are hidden first, so only the chosen page is visible afterwards.
        foreach (var level in Levels)
        {
            level.SetActive(false);
        }

        m_currentLevelPage = Levels[index];
        m_currentLevelPage.SetActive(true);
        // Collects buttons from every active descendant of the page, including nested ones.
        m_currentLevelBtns = m_currentLevelPage.GetComponentsInChildren<Button>();
        foreach (var item in m_currentLevelBtns)
        {
            item.onClick.RemoveAllListeners();
            item.onClick.AddListener(() =>
                                     {
                                         // The test uses Contains, not a prefix check, so a name
                                         // holding both letters takes the L branch; for L names
                                         // the log shows the name with L swapped for a label.
                                         if (item.name.Contains("L"))
                                         {
                                             Debug.Log(item.name.Replace("L", "进入关卡"));
                                         }
                                         else if (item.name.Contains("T"))
                                         {
                                             Debug.Log(item.name.Replace("T", "进入测试关卡"));
                                         }
                                         else
                                         {
                                             Debug.LogError("预制体命名错误：关卡按钮应以 L/T 开头 ");
                                         }
                                     });
        }
    }


    void ChooseLevel(string index)
    {
        SingleLevelRoot.SetActive(true);
        LevelsRoot.SetActive(false);
        var trans = SingleLevelRoot.transform;
        for (int i = 0; i < trans.childCount; i++)
        {
        }
    }

    void ChooseTestLevel()
    {
    }

    /// <summary>
    /// Requires m_currentLevelPage to have been set by an earlier ChooseLevelRange; the reference
    /// is cleared here until the next one.
    /// </summary>
    void BackToLevelChoose()
    {
        m_currentLevelPage.SetActive(false);
        m_currentLevelPage = null;

        SingleLevelRoot.SetActive(false);
        LevelsRoot.SetActive(true);
    }

    /// <summary>
    /// Highlights the tab at index and resets the rest. The chosen tab's parent scales to 1.2, its
    /// Image uses BtnBeClicked, and its first two Text children turn black with the first at size
    /// 55. Other tabs get size 48 and grey tones. Each tab needs an Image and at least two Text
    /// children.
    /// </summary>
    void ChangeBtns(int index)
    {
        foreach (var item in LevelRangeBtns)
        {
            var isChoosed = item == LevelRangeBtns[index];

            item.transform.parent.localScale = isChoosed ? Vector3.one * 1.2f : Vector3.one;
            item.GetComponent<Image>().sprite = isChoosed ? BtnBeClicked : BtnNormal;
            Text[] texts = item.GetComponentsInChildren<Text>();
            texts[0].fontSize = isChoosed ? 55 : 48;
            texts[0].color = isChoosed ? Color.black : new Color(0.48235294f, 0.49411765f, 0.54509807f);
            texts[1].color = isChoosed ? Color.black : new Color(0.69803923f, 0.70980394f, 0.7411765f);
        }
    }


    void MenuComeIn()
    {
        // Slides the menu's anchored x to 318 over 0.3 seconds with DOTween and shows the button
        // that slides it back.
        MenuRect.DOAnchorPosX(318, .3f);
        MenuOut.gameObject.SetActive(true);
        MenuIn.gameObject.SetActive(false);
    }

    void MenuGoOut()
    {
        // Returns the menu to x 0 over 0.3 seconds and shows the button that brings it in again.
        MenuRect.DOAnchorPosX(0, .3f);
        MenuOut.gameObject.SetActive(false);
        MenuIn.gameObject.SetActive(true);
    }
}
