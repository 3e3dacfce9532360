/*
 * Opens and closes prefab windows under three child roots: single windows under Single, keyed by
 * name; numbered dialogs under Multi; and queued toast tips under Tips. Guides go directly under
 * the manager. Every window in dicUi gets a canvas sorting order from a running counter, which
 * wraps from UI_SORT_END back to UI_SORT_START by renumbering all open windows. The static entry
 * points go through the one instance set in Awake, and they only log a warning when no manager
 * exists yet. Tips show one at a time, and each finishing tip starts the next one in the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class UiMgr : MonoBehaviour
{
    /// <summary>
    /// This is the counter range for window orders, and guides use 11 and the tip canvas 12, above
    /// this range.
    /// </summary>
    const int UI_SORT_START = 1;
    const int UI_SORT_END = 10;
    /// <summary>
    /// This is the depth step per order, used only when the render mode is WorldSpace.
    /// </summary>
    const int UI_WOELD_STEPLEN = 1000;
    RenderMode RMode = RenderMode.ScreenSpaceCamera;
    Transform Single, Multi,Tips,TipSample;

    Dictionary<string, GameObject> dicUi;
    int order = UI_SORT_START;
    int multiId = 1;
    /// <summary>
    /// It is set in Awake, so a later UiMgr replaces it.
    /// </summary>
    static UiMgr instance = null;

    System.Collections.Queue tipMsgQueue = new Queue();

    bool isTipMsgShowing = false;
    float lastTipTimestamp = 0;
    void Awake()
    {
        instance = this;
        dicUi = new Dictionary<string, GameObject>();
        Single = transform.Find("Single");
        Multi = transform.Find("Multi");
        Tips = transform.Find("Tips");
        // Tips must exist with a Sample child, because each tip is a clone of that sample.
        TipSample= Tips.Find("Sample");
        Canvas canvas = Tips.gameObject.GetComponent<Canvas>();
        if (null != canvas)
        {
            canvas.renderMode = RMode;
            // RunEnv.MainCamera has to be set already, since the canvas camera is copied from it
            // here.
            canvas.worldCamera = RunEnv.MainCamera;
            
            SetUiOrder(canvas, 12);

        }    

        RunEnv.CanvasRect = Tips.GetComponent<RectTransform>();

    }





    void Start()
    {
    }

    /// <summary>
    /// Orders windows by the key Util.GetCanvasSortId gives, ascending, so renumbering keeps their
    /// relative stacking.
    /// </summary>
    public class CanvasSortId : IComparer<GameObject>
    {
        public int Compare(GameObject x, GameObject y)
        {
            return Util.GetCanvasSortId(x).CompareTo(Util.GetCanvasSortId(y));
        }
    }

    public void SetUiOrder(Canvas canvas,int orderId)
    {
        canvas.sortingOrder = orderId;
        // RMode is ScreenSpaceCamera here, so unless that changes only sortingOrder is set; in
        // WorldSpace, order 3 would put the canvas at z -3000.
        if (RMode == RenderMode.WorldSpace)
        {
            canvas.transform.position = new Vector3(0, 0, -orderId* UI_WOELD_STEPLEN);
        }
        
    }

    void Close(string name)
    {
        GameObject _go = null;
        if (dicUi.ContainsKey(name))
        {
            _go = dicUi[name];
        }

        dicUi.Remove(name);
        Destroy(_go);
      
    }


    Transform Open(string packName, string name, string uiMdKey=null, int fixOrder=-1)
    {
        // Opening a name that is already open closes and destroys the old window first, so each
        // name maps to one window.
        if (dicUi.ContainsKey(name))
        {
            Close(name);
        }

            GameObject asset = ResMgr.Instance.GetAsset(packName, name, "prefab") as GameObject;
         
        if (asset == null)
        {
            Log.Error("UiMgr Open Fail: file(P:" + name + " F:" + name + ")not found");
            return null;
        }
       
            GameObject go = GameObject.Instantiate(asset);
            Util.AddChild(Single, go.transform);
            go.name = name;
            dicUi.Add(name, go);
            Canvas canvas = go.GetComponent<Canvas>();
            if (null != canvas)
            {
                canvas.renderMode = RMode;
               
                canvas.worldCamera = RunEnv.MainCamera;
                canvas.planeDistance = 8;
                    // A positive fixOrder sets that order and leaves the counter alone, and
                    // otherwise the counter value is used and advanced.
                    if(fixOrder>0)
                    {
                        SetUiOrder(canvas, fixOrder);
                    }   
                    else
                    {
                        SetUiOrder(canvas, order);
                        order++;
                    }    
            }

                    // Once the counter passes UI_SORT_END, every open window with a canvas,
                    // fixed-order ones too, is renumbered from UI_SORT_START in sort-id order. For
                    // example, if after the tenth open four windows are left open, they get 1 to 4
                    // and the counter ends at 5.
                    if (order > UI_SORT_END)
                    {
                        order = UI_SORT_START;
                        GameObject[] gos = new GameObject[dicUi.Count];
                        dicUi.Values.CopyTo(gos, 0);
                        System.Array.Sort(gos, new CanvasSortId());

                        for (int i = 0; i < gos.Length; i++)
                        {
                            Canvas c = gos[i].GetComponent<Canvas>();
                            if (c == null) continue;
                            SetUiOrder(c, order);
                            order++;
                        }
                    }

        // Passes uiMdKey, null included, to the window's Lua environment as UiMdKey.
        LuaScript script = go.GetComponent<LuaScript>();
        if (script != null)
            script.SetUiMdKey(uiMdKey);

        return go.transform;
    }

    Transform OpenDialog(string packName, string name,string uiMdKey = null)
    { 
            GameObject asset = ResMgr.Instance.GetAsset(packName, name, "prefab") as GameObject;
            if (asset == null)
            {
                Log.Error("UiMgr OpenDialog Fail: file(P:" + name + " F:" + name + ")not found");
                return null;
            }

        GameObject go = GameObject.Instantiate(asset);
        Util.AddChild(Multi, go.transform);
        // The running multiId suffix lets the same dialog open several times, e.g. Confirm1 then
        // Confirm2, and each is closable by that full name.
        go.name = name+multiId;
        dicUi.Add(go.name, go);
        multiId++;
        Canvas canvas = go.GetComponent<Canvas>();
        if (null != canvas)
        {
            canvas.renderMode = RMode;
            canvas.worldCamera = RunEnv.MainCamera;
            canvas.planeDistance = 10;
            // Dialogs take the next counter value; past UI_SORT_END everything open is renumbered
            // as in Open, so dialogs stay under guides and tips.
            SetUiOrder(canvas, order);
            order++;
        }
        if (order > UI_SORT_END)
        {
            order = UI_SORT_START;
            GameObject[] gos = new GameObject[dicUi.Count];
            dicUi.Values.CopyTo(gos, 0);
            System.Array.Sort(gos, new CanvasSortId());
            foreach (GameObject open in gos)
            {
                Canvas c = open.GetComponent<Canvas>();
                if (c == null) continue;
                SetUiOrder(c, order);
                order++;
            }
        }

        LuaScript script = go.GetComponent<LuaScript>();
        if (script != null)
            script.SetUiMdKey(uiMdKey);

        return go.transform;
    }

    public static Transform OpenGuide(string packName, string name, string key)
    {
        if (instance == null)
        {

            Log.Warning("OpenGuide UiMgr  Not Loaded!!!");
            return null;
        }
        GameObject asset =ResMgr.Instance.GetAsset (packName,name, "prefab") as GameObject;
        if (asset == null)
        {
            Log.Error("UiMgr OpenGuide Fail: file(P:" + name + " F:" + name + ")not found");
            return null;
        }
        GameObject go = GameObject.Instantiate(asset);

        go.name = key;

        // Any existing child of the manager named key is destroyed before the new object is
        // attached under that key.
        Transform guidTs = instance.transform.Find(key);
        if (guidTs != null)
        {
            GameObject.Destroy(guidTs.gameObject);
        }
        Util.AddChild(instance.transform, go.transform);
        go.name = key;
        Canvas canvas = go.GetComponent<Canvas>();
        if (null != canvas)
        {
            // Guides render as ScreenSpaceOverlay whatever RMode is, at sorting order 11. They are
            // not tracked in dicUi, so CloseUi and CloseAll do not reach them.
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            canvas.worldCamera = RunEnv.MainCamera;
            instance.SetUiOrder(canvas, 11);

        }

        LuaScript script = go.GetComponent<LuaScript>();
        if (script != null)
            script.SetUiMdKey(key);

        return go.transform;
    }
    public static Transform OpenUi(string packName, string name, string key,int fixOrder)
    {
       
        if (instance == null)
        {

            Log.Warning("Canvas  Not Loaded!!!");
            return null;
        }
        // Passes key on as the window's uiMdKey, and a fixOrder of zero or below uses the counter.
        return instance.Open(packName,name, key,fixOrder);
    }

    public static void OpenMsgBox(string packName, string name, string key)
    {
        if (instance == null)
        {
            Log.Warning("Canvas  Not Loaded!!!");
            return;
        }
         instance.OpenDialog(packName, name, key);

    }

    public static void ShowTip(string content,float time=0)
    {
        if (instance == null)
        {     
            Log.Warning("Canvas  Not Loaded!!!");
            return;
        }
       

        instance.AppendTips(content, time);
    }

    public static void CloseUi(string name)
    {
        if (instance == null)
        {

            Log.Warning("Canvas  Not Loaded!!!");
            return;
        }
        instance.Close(name);
    }

    public static void CloseAll()
    {
        if (instance == null)
        {

            Log.Warning("Canvas  Not Loaded!!!");
            return;
        }
        // Destroy takes effect at the end of the frame, so childCount stays fixed during this loop
        // and every child of Single is visited.
        for (int i = 0; i < instance.Single.childCount; i++)
        {
            Destroy(instance.Single.GetChild(i).gameObject);

        }
        instance.dicUi.Clear();
    }

    public void AppendTips(string content, float time)
    {
        // Null or empty text is ignored rather than queued.
        if (string.IsNullOrEmpty(content))
        {
            return;
        }


        tipMsgQueue.Enqueue(new TipsMsg(content,time));
        // If a tip is already showing, this one waits, and onHintMessageEnd starts it when the
        // current tip finishes.
        if (!isTipMsgShowing)
        {
            showTip();
        }
    }

    private void showTip()
    {
        lastTipTimestamp = Time.time;
       TipsMsg msg= tipMsgQueue.Dequeue() as TipsMsg;
        GameObject go = LuaCall.Clone(TipSample,TipSample.parent).gameObject;
        // The clone's UiTip runs the animation and calls onHintMessageEnd when it is done.
        go.GetOrAddComponent<UiTip>().SetHintContent(msg.msg, msg.time, onHintMessageEnd);
        isTipMsgShowing = true;
    }

    private void onHintMessageEnd()
    {
        isTipMsgShowing = false;
        if (tipMsgQueue.Count > 0)
        {
            showTip();
        }
    }

    public class TipsMsg
    {
        public string msg;
        public float time;
        public TipsMsg(string ct,float t)
        {
            msg = ct;
            time = t;
        }    
    }



    public static RectTransform FingerRect;

    public static RectTransform GetFingerCanvasRect(Transform finger)
    {
        // Overwrites the shared static FingerRect with whatever LuaCall.GetRootUiRecTransform
        // returns for finger, and returns that value.
        FingerRect = null;
        FingerRect = LuaCall.GetRootUiRecTransform(finger);
        return FingerRect;
        
    }



}
