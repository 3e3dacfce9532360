using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pairs a target transform with an ordered list of animation steps. The list is created empty, so
/// it is never null after construction.
/// </summary>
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
    public AnimData(string nm,float dl,bool lp,UnityActionEx at)
    {
        this.name = nm;
        this.delay = dl;
        this.loop = lp;
        this.act = at;
    }
}


/// <summary>
/// Same layout as AnimSeqArg, with a target object carried alongside the transform and the steps.
/// </summary>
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
    public LuaAnimData(string nm,float dl,bool lp,UnityActionExWithTar at)
    {
        this.name = nm;
        this.delay = dl;
        this.loop = lp;
        this.act = at;
    }
}
