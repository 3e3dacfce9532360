/*
 * Plain data holders for animation sequences. Each pairs a Transform with a list of named steps,
 * and each step has a delay, a loop flag, a callback and a running flag that starts false. The Lua
 * variant also carries a target object and uses callbacks of type UnityActionExWithTar.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimSeqArg
{
    public Transform Trans;
    public List<AnimData> List;

    public AnimSeqArg(Transform trans)
    {
        Trans = trans;
        List = new List<AnimData>();
    }
}

public class AnimData
{
    public string name;
    public float delay;
    public bool loop;
    public UnityActionEx act;
    public bool running = false;
    public AnimData(string name,float delay,bool loop,UnityActionEx act)
    {
        this.name = name;
        this.delay = delay;
        this.loop = loop;
        this.act = act;
    }
}


public class LuaAnimSeqArg
{
    public Transform Trans;
    public object Target;
    public List<LuaAnimData> List;

    public LuaAnimSeqArg(object target,Transform trans)
    {
        Target = target;
        Trans = trans;
        List = new List<LuaAnimData>();
    }
}

public class LuaAnimData
{
    public string name;
    public float delay;
    public bool loop;
    public UnityActionExWithTar act;
    public bool running = false;
    public LuaAnimData(string name,float delay,bool loop,UnityActionExWithTar act)
    {
        this.name = name;
        this.delay = delay;
        this.loop = loop;
        this.act = act;
    }
}
