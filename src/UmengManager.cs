/*
 * Wraps the analytics SDK as a scene singleton that Lua can call, sending plain events, page
 * timings and level start, finish and fail events. StartLevel, FinishLevel and FailLevel share
 * levelId, clickCount and levelStartTime. Starting a level while another is open fails the open
 * one first. Page timing depends on the open level: PageBegin closes any open page, and PageEnd
 * reports only while a level runs. Times for finished levels accumulate per level id and are kept
 * as JSON in LocalStorage under "LevelCostTime", which is loaded in Start.
 */
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

[XLua.LuaCallCSharp]
public class UmengManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake, so Instance stays null until this component has awoken; a later instance
    /// replaces it.
    /// </summary>
    static UmengManager _instance;
    public static UmengManager Instance
    {
        get { return _instance; }
    }

    public string appkey_android = "YOUR_UMENG_ANDROID_APPKEY";//appkey_android
    public string appkey_ios = "YOUR_UMENG_IOS_APPKEY";//appkey_ios
    public string chanel = "dornerix";
    static string appkey;
    public int levelCount = 4;

    /// <summary>
    /// Total seconds spent across finished runs of each level id; replaced by the saved copy in
    /// Start when one exists.
    /// </summary>
    Dictionary<string, float> levelCostTimeData = new Dictionary<string, float>();

    void Awake()
    {
        _instance = this;
    }

    void Start()
    {
        appkey = appkey_android;
        Umeng.Analytics.StartWithAppKeyAndChannelId(appkey, chanel);
        Umeng.Analytics.SetLogEnabled(Debug.isDebugBuild);
        InitLevelCostTimeData();
    }

    private void InitLevelCostTimeData() {
        string itemstr = Singleton<LocalStorage>.Instance.GetString("LevelCostTime");
        // With nothing saved, the empty dictionary is kept.
        if (string.IsNullOrEmpty(itemstr)) return;
        levelCostTimeData = JsonConvert.DeserializeObject<Dictionary<string, float>>(itemstr);
    }

    private void SaveLvCostTimeData() {
        Singleton<LocalStorage>.Instance.SetString("LevelCostTime", JsonConvert.SerializeObject(levelCostTimeData));
    }

    public void SendEventWithLabel(string eventId, string label)
    {
        Umeng.Analytics.Event(eventId,label);
    }
    public void SendEventBase(string eventId)
    {
        Umeng.Analytics.Event(eventId);
    }
    public void SendEventWithParam(string eventId, Dictionary<string, string> allParam)
    {
        Umeng.Analytics.Event(eventId, allParam);
    }

    public void SendEventWithCalculate(string eventId, Dictionary<string, string> allParam, int value)
    {
        Umeng.Analytics.Event(eventId, allParam, value);
    }

    //页面开始（用于统计某个页面的访问情况）
    public void PageBegin(string pageName)
    {
        // An open page is closed, and reported if a level is running, before the new one starts.
        if(!string.IsNullOrEmpty(curPage))
        {
            PageEnd();
        }
        curPage = pageName;
        pageStartTime = Time.realtimeSinceStartup;
    }
    //页面结束
    public void PageEnd()
    {
        // Page time is only reported while a level runs and a page is open, inside that level's
        // event and keyed by page name; curPage is cleared either way.
        if (!string.IsNullOrEmpty(levelId) && curPage != null){
            // Example: a page begun at 12.0 s and ended at 15.5 s sends its page name mapped to
            // "3.5".
            float dvalue = Time.realtimeSinceStartup - pageStartTime;
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(curPage, dvalue.ToString());
            Umeng.Analytics.Event("LevelData_" + levelId, dict);
        }
        curPage = null;
        Debug.Log("page_end..");
    }


    private string levelId;
    private int clickCount = 0;
    string curPage;

    float levelStartTime;
    float pageStartTime;
    /// <summary>
    /// 开始level
    /// </summary>
    /// <param name="levelId"></param>
    public void StartLevel(string levelId)
    {
        // An unfinished previous level is reported as failed rather than silently replaced.
        if (!string.IsNullOrEmpty(this.levelId)) {
            FailLevel();
        }
        this.levelId = levelId;
        clickCount = 0;
        levelStartTime = Time.realtimeSinceStartup;
        Umeng.GA.StartLevel(levelId);
        Debug.Log("start Level");
    }

    /// <summary>
    /// level完成
    /// </summary>
    public void FinishLevel()
    {
        if (string.IsNullOrEmpty(levelId)) return;
        float dvalue = Time.realtimeSinceStartup - levelStartTime;
        if (levelCostTimeData.ContainsKey(levelId))
        {
            // Repeated finishes of the same level add up, e.g. 30 s and then 20 s stores 50.
            levelCostTimeData[levelId] += dvalue;
        }
        else {
            levelCostTimeData.Add(levelId, dvalue);
        }
        // Once at least levelCount distinct level ids have times (4 by default), every later
        // finish sends the sum of all stored times, keyed by the number of levels, e.g. {"4":
        // "180"}.
        if (levelCostTimeData.Count >= levelCount) {
            float sum =0f;
            foreach (var item in levelCostTimeData.Values) { sum += item; }
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(levelCostTimeData.Count.ToString(), sum.ToString());
            Umeng.Analytics.Event("TotalTimeForAllLevel", dict);
        }
        // Saved on every finish so that accumulated times survive restarts.
        SaveLvCostTimeData();

        Umeng.GA.FinishLevel(levelId);
        Dictionary<string, string> dict1 = new Dictionary<string, string>();
        dict1.Add("costTime", dvalue.ToString());
        dict1.Add("clickCount", clickCount.ToString());
        Umeng.Analytics.Event("LevelData_" + levelId, dict1);
        // Clearing levelId stops click counting in Update, makes a later FinishLevel return early
        // and stops PageEnd from reporting.
        levelId = null;
        clickCount = 0;
    }

    /// <summary>
    /// level失败
    /// </summary>
    public void FailLevel() {
        if (!string.IsNullOrEmpty(levelId))
        {
            Umeng.GA.FailLevel(levelId);
        }
        // Cleared even when no level was open, so a second call only logs.
        levelId = null;
        clickCount = 0;
        Debug.Log("fail Level");
    }

    private void Update()
    {
        // Counts primary button presses only while a level is open.
        if (!string.IsNullOrEmpty(levelId) && Input.GetMouseButtonDown(0))
        {
            clickCount++;
        }
    }

    /// <summary>
    /// Forwards app pause and resume to the SDK so that its session timing follows the app.
    /// </summary>
    void OnApplicationPause(bool isPause)
    {
        if (isPause)
        {
            Umeng.Analytics.onPause();
        }
        else
        {
            Umeng.Analytics.onResume();
        }
    }

    void OnApplicationQuit()
    {
        // A level still open at quit is reported as failed before the SDK is told that the process
        // is ending.
        if (!string.IsNullOrEmpty(levelId))
        {
            FailLevel();
        }
        Umeng.Analytics.onKillProcess();
    }
}
