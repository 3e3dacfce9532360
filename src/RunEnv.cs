/*
 * Holds process-wide state as static members: one lazily created Lua environment, cameras, a
 * canvas rect, resource source settings and the platform name. The instance in the scene sets
 * Instance and MainCamera in Awake and survives scene loads. UiMgr reads MainCamera, so this Awake
 * needs to run before UiMgr's.
 */
using XLua;
using UnityEngine;
using UnityEngine.Events;
using System.Collections;

[LuaCallCSharp(GenFlag.No)]
public class RunEnv : MonoBehaviour
{
    private static LuaEnv luaEnv;
   
    public static LuaEnv LuaEnv
    {
        get
        {
            // The environment is created on first access, and every later caller gets the same
            // one.
            if (luaEnv == null)
            {
                luaEnv = new LuaEnv();
            }
            return luaEnv;
        }
    }

    public static Camera SceneCamera;


    public static RunEnv Instance = null;
    public static string UpdateUrl = "";

    public static ResSourceType AssetSource = ResSourceType.LocalAssets;

    private static string platFormName = null;

    public static string PlatformName
    {
        get
        {
            if(platFormName == null)
            {
                platFormName = GetPlatformStr();
            }
            return platFormName;
        }
    }

    public static RectTransform CanvasRect = null;

    private static string  GetPlatformStr()
    {
        // Any platform other than Android and iPhone, the editor included, yields PC.
        string name = "PC";
        switch(Application.platform)
        {
            case RuntimePlatform.Android:
                name = "Android";
                break;
            case RuntimePlatform.IPhonePlayer:
                name = "IOS";
                break;
        }

        return name;
    }
    public static Camera MainCamera { get; private set; }
    public static LuaEnv ScriptLuaEnv { get; private set; }
    public static void SetScriptEnv(LuaEnv env)
    {
        ScriptLuaEnv = env;
    }

    private void Awake()
    {
        Instance = this;
        MainCamera = transform.Find("MainCamera").gameObject.GetComponent<Camera>();
        DontDestroyOnLoad(gameObject);

    }


    public  void  DelayCall(float time,UnityAction act)
    {
        // The delay runs as a coroutine on this object, so it stops if the object is destroyed or
        // deactivated before time seconds pass.
        StartCoroutine(_delayCall(time, act));
    }


    private IEnumerator _delayCall(float time, UnityAction act)
    {
        yield return new WaitForSeconds(time);
        act?.Invoke();

    }
}
