/*
 * Level map screen callable from Lua. Each level button opens a shared step submenu attached to
 * it, and each step button reports the chosen level and step. Start binds the buttons, makes every
 * background collider close the submenu through CloseSub, and moves the marker onto the level
 * saved under "CurrentLevel". ChooseLevelStep saves the level and sends an EvtChooseLevel event
 * carrying a LevelInfo through the EventMgr singleton.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using XLua;

/// <summary>
/// Payload of the choose-level event: level is an index into levelBtns and step an index into
/// stepBtns.
/// </summary>
public class LevelInfo
{
    public int level;
    public int step;
}

/// <summary>
/// LuaCallCSharp marks the class for xLua so Lua scripts can call into it.
/// </summary>
[LuaCallCSharp]
public class LevelChooseWndNew : MonoBehaviour
{
    public List<BoxCollider2D> Bgs;
    public List<Button> levelBtns;
    public List<Button> stepBtns;
    public GameObject currentEft;
    public Transform SubMenu;
    private int m_chooedLevelID;


    public void CloseSubMenu()
    {
        SubMenu.gameObject.SetActive(false);
    }

    public void SetLevelBtnActive(int index, bool active)
    {
        // An index at or past the end of the list is ignored.
        if (levelBtns.Count > index)
        {
            levelBtns[index].gameObject.SetActive(active);
        }
    }

    void Start()
    {
        for (int i = 0; i < levelBtns.Count; i++)
        {
            if (levelBtns[i] == null) continue;
            int index = i;
            levelBtns[index].onClick.RemoveAllListeners();
            levelBtns[index].onClick.AddListener(() => { ChooseLevelBtn(index); });
        }

        for (int i = 0; i < stepBtns.Count; i++)
        {
            if (stepBtns[i] == null) continue;
            int index = i;
            stepBtns[index].onClick.RemoveAllListeners();
            stepBtns[index].onClick.AddListener(() => { ChooseLevelStep(index); });
        }


        for (int i = 0; i < Bgs.Count; i++)
        {
            if (Bgs[i] == null) continue;
            var closesub = Bgs[i].GetComponent<CloseSub>();
            if (closesub == null)
            {
                closesub = Bgs[i].gameObject.AddComponent<CloseSub>();
            }

            closesub.SetClickCB(CloseSubMenu);
        }

        SubMenu.gameObject.SetActive(false);
        // The saved index must be valid for levelBtns, because the marker is then moved onto that
        // button.
        m_chooedLevelID = PlayerPrefs.GetInt("CurrentLevel", 0);
        if (currentEft != null)
        {
            currentEft.transform.position = levelBtns[m_chooedLevelID].transform.position;
        }
    }


    void ChooseLevelBtn(int index)
    {
        // Turning the submenu off and on again makes it and its children rerun OnDisable and
        // OnEnable even when it was already open, which restarts any enable-time effects.
        SubMenu.gameObject.SetActive(false);
        SubMenu.gameObject.SetActive(true);

        SubMenu.position = levelBtns[index].transform.position;
        // Reparenting after positioning keeps the submenu attached to the chosen button.
        SubMenu.SetParent(levelBtns[index].transform);
        m_chooedLevelID = index;
    }

    void ChooseLevelStep(int index)
    {
        PlayerPrefs.SetInt("CurrentLevel", m_chooedLevelID);
        var levelinfo = new LevelInfo()
                        {
                            level = m_chooedLevelID,
                            step = index
                        };
        DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EvtChooseLevel"),levelinfo );
    }
}
