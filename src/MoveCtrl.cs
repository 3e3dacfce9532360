/*
 * While the mouse is held, sends EvtCtrMove with a step of 10 units a second in the direction from
 * the screen centre to the cursor.
 */
using UnityEngine;

public class MoveCtrl : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetMouseButton(0))
        {
            Vector2 dir = new Vector2(Input.mousePosition.x - Screen.width/2,
                Input.mousePosition.y - Screen.height/2);
            Vector3 move = dir.normalized * (Time.deltaTime * 10);
            DDOLSingleton<EventMgr>.Instance.Send("EvtCtrMove", move);
        }

    }
}
