/*
 * Pairs a name with a Unity object, and LuaScript fills these from the names of child nodes.
 */
using UnityEngine;

[System.Serializable]
public class Injection
{
    public string name;
    public UnityEngine.Object value;
    public Injection(string nm,Object obj)
    {
        name = nm;
        value = obj;
    }

}
