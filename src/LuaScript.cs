/*
 * Gives each object its own Lua table that falls back to globals, fills it with the object, some
 * of its components and named child nodes, then runs the object's Lua scripts in it. Awake does
 * all the setup and calls the Lua awake at once. Start, Update and OnDestroy forward to the start,
 * update and ondestroy functions the scripts defined.
 */
using XLua;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

[LuaCallCSharp(GenFlag.No)]
public class LuaScript : MonoBehaviour
{
    public List<Injection> injections = new List<Injection>();
    /// <summary>
    /// Suffixes are checked in this order, and the matched suffix is cut from the node name to form
    /// the variable name, e.g. Close_FBtn becomes Close.
    /// </summary>
    private static string[] keys = new string[] { "_FGO", "_FBtn", "_FTxt" };

    /// <summary>
    /// Walks every descendant of root depth first, leaving out root itself, and collects injections
    /// into the list.
    /// </summary>
    public void SeekChild(Transform root)
    {
        for (int i = 0; i < root.childCount; i++)
        {
            Transform tf = root.GetChild(i);
            ParseInjection(tf);
            SeekChild(tf);
         
        }

    
    }

    private UnityEngine.Object GetCompByKeyId(int id,Transform trans)
    {

        // The value is the node's own Transform, so every injection holds a Transform.
        return trans.GetComponent<Transform>();
    }
    private void ParseInjection(Transform trans)
    {
        string name = trans.name;
        for (int i = 0; i < keys.Length; i++)
        {
            if (name.EndsWith(keys[i]))
            {
                var inje = new Injection(name.Substring(0, name.Length - keys[i].Length), GetCompByKeyId(i, trans));
                if (inje.value !=null)
                {
                    injections.Add(inje);
                }    
               
                return;
            }
        }

     
    }

    public TextAsset runScript;
    public TextAsset cfgScript;
    public TextAsset[] relationScripts;

    internal static XLua.LuaEnv luaEnv = null;

    private Action luaStart;
    private Action luaUpdate;
    private Action luaOnDestroy;

    
    public string uiMdKey;
    private LuaTable scriptEnv;
 
    internal const float GCInterval = 1;
    internal static float lastGCTime = 0;

    float luaUpdateTime;
    private void Awake()
    {
        // Find only looks at direct children, and since the name ends in _FGO, this node is also
        // injected as SCamera.
        var scamera = transform.Find("SCamera_FGO");
        if(scamera !=null)
        {
            RunEnv.SceneCamera = scamera.GetComponent<Camera>();
        }    
        luaEnv = RunEnv.LuaEnv;
        scriptEnv = RunEnv.LuaEnv.NewTable();
        LuaTable meta = luaEnv.NewTable();
        // Reads of names missing from scriptEnv fall through to the globals, while assignments
        // made by the scripts stay in this table.
        meta.Set("__index", luaEnv.Global);
        scriptEnv.SetMetaTable(meta);
        meta.Dispose();

        scriptEnv.Set("self", this);
        ParseInjectNode(transform);
        if (Util.GetCanvasGroup(gameObject) != null)
        {
            scriptEnv.Set("CanvasGroup", Util.GetCanvasGroup(gameObject));
        }

        if (GetComponent<Animation>() != null)
        {
            scriptEnv.Set("Anim", GetComponent<Animation>());
        }

        if (uiMdKey != null)
        {
            scriptEnv.Set("UiMdKey", uiMdKey);
        }
      
        scriptEnv.Set("gameObject", gameObject);
        scriptEnv.Set("transform", transform);

        if (relationScripts != null && relationScripts.Length>0)
        {
            for (int i=0;i< relationScripts.Length;i++)
            {
                // Order matters here: injected values exist before any script runs, and the
                // relation scripts, then the config script, then runScript run in turn, so later
                // ones can use what earlier ones defined.
                luaEnv.DoString(relationScripts[i].text, gameObject.name, scriptEnv);
            }
        }
        
        if (cfgScript != null)
        {
            luaEnv.DoString(cfgScript.text, gameObject.name, scriptEnv);
        }

        luaEnv.DoString(runScript.text, gameObject.name, scriptEnv);
        Action luaAwake = scriptEnv.Get<Action>("awake");
        scriptEnv.Get("start", out luaStart);
        scriptEnv.Get("update", out luaUpdate);
        scriptEnv.Get("ondestroy", out luaOnDestroy);
        if (luaAwake != null)
        {
            luaAwake();
        }

        RunEnv.SetScriptEnv(luaEnv);
    }


    public void SetUiMdKey(string key)
    {
        uiMdKey = key;

        scriptEnv.Set("UiMdKey", uiMdKey);
    }
     
    public void OnAnimEvt(string key)
    {
        DDOLSingleton<EventMgr>.Instance.Send(DDOLSingleton<EventMgr>.Instance.GetEvtKey("EvtAnimEvt"), key);
    }
    void Start()
    {
        Debug.Log("Lua Start1111 >>>>> " + gameObject.name);

        if (luaStart != null)
        {
            luaStart();
        }

        Debug.Log("Lua Start2222 >>>>> " + gameObject.name);

    }
  

    public void ParseInjectNode(Transform nd)
    {
        // The list is cleared before and after, so it only holds entries while a walk is in
        // progress.
        injections.Clear();
       
        SeekChild(transform);
        List<string> existList = new List<string>();
        foreach (var inje in injections)
        {
            // When two nodes map to the same name, the first one found keeps it and each later one
            // is only logged.
            if (existList.Contains(inje.name))
            {
                Debug.LogError("Lua Auto InJection Has The Same Name " + inje.name);
            }
            else
            {
                scriptEnv.Set(inje.name, inje.value);
                existList.Add(inje.name);
            }
        }

        injections.Clear();
    }
    void Update()
    {
        // Lua update runs only once more than 0.1 seconds of game time have passed, e.g. about
        // every seventh frame at 60 frames per second.
        if (luaUpdate != null && (Time.time - luaUpdateTime > 0.1f))
        {
            luaUpdateTime = Time.time;
            luaUpdate();
        }
        // lastGCTime is static, so across all LuaScript objects together the environment is ticked
        // about once per second, not once per object.
        if (Time.time - lastGCTime > GCInterval)
        {
            luaEnv.Tick();
            lastGCTime = Time.time;

        }
    }


    void OnDestroy()
    {
        Debug.Log("Destroy Obj " + gameObject.name);
        if (luaOnDestroy != null)
        {
            luaOnDestroy();
        }
      
        luaOnDestroy = null;
        luaUpdate = null;
        luaStart = null;

        scriptEnv.Dispose();

        if (injections != null)
        {
            injections.Clear();
        }
        injections = null;
    }




}
