/*
 * Keeps a set of background tiles wrapping around the camera. Awake wraps each child in a MapCell,
 * and every frame, or on an event routed to OnMoveEvt, each cell re-checks its offset from the
 * camera. Disabling or destroying the component drops all of its EventMgr handlers.
 */
using UnityEngine;
using XLua;

public class DynamicMap : MonoBehaviour
{
    MapCell[] mapcells;
    void Awake()
    {
        mapcells = new MapCell[transform.childCount];
        for (int i=0;i< transform.childCount;i++)
        {
            Transform trans = transform.GetChild(i);
            mapcells[i] = new MapCell(trans);
        }
    }
    public void OnMove()
    { 
        for(int i=0;i< mapcells.Length;i++)
        {
            mapcells[i].UpdateMap();
        }
    }
    public void OnMoveEvt(EvtParam param)
    {
        OnMove();
    }
    private void Update()
    {
        OnMove();
    }

    private void OnDisable()
    {
        // 注销所有事件
        DDOLSingleton<EventMgr>.Instance.UnRegAll(this);
    }
    public void OnDestroy()
    {
        // 注销所有事件
        DDOLSingleton<EventMgr>.Instance.UnRegAll(this);
    }

}
