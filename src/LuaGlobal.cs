/*
 * Runs a list of Lua text assets once in the shared global Lua environment at Start, keeps its
 * object alive across scene loads, and ticks that environment every frame.
 */
using System.IO;
using System.Text;
using UnityEngine;


[XLua.LuaCallCSharp(XLua.GenFlag.No)]
public class LuaGlobal : MonoBehaviour
{
    XLua.LuaEnv luaenv;

    public TextAsset[] luaScripts;
 
    void Start()
    {
        luaenv = RunEnv.LuaEnv;
        DontDestroyOnLoad(this.gameObject);
     
        for (int i = 0; i < luaScripts.Length; i++)
        {
            try
            {
                // A failing script is logged with its full text, and the loop goes on with the
                // next one.
                luaenv.DoString(luaScripts[i].text, "chunk", null);  
            }     
            catch (System.Exception)
            {
                Debug.LogError("LuaGlobal Error>> "+ luaScripts[i].text);
            }    
        
        }

    }

    private void LuaStart()
    {

    }

    private byte[] LuaLoader(ref string fileName)
    {
        string scriptPath = Application.dataPath + "/LuaScripts/" + fileName + ".lua";
        string luaCode = System.IO.File.ReadAllText(scriptPath);
        return Encoding.UTF8.GetBytes(luaCode);
    }

 
 
    void Update()
    {
        if (luaenv !=null)
        {
            luaenv.Tick();
        }    
    }
}
