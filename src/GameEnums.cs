public enum BoneFollowType
{
    TransXY,
    Rotate,
}

public enum CakeType
{
    Normal,
    NotEat,
    Surprise,
}

/// <summary>
/// The tracing modes of ScribbleDrawBhv; Lua sets them by number, 3 being the line mode.
/// </summary>
public enum DrawModeType
{
    Scribble,
    Earse,
    ClearWayActor,
    DrawLine,
}

public enum EFishState
{
    Enter,
    Swiming,
    Flow,
    Catching,
    Escape,
    Over,
}
