/*
 * Moves a character between MazeWayPoint nodes in two ways. AutoMove sets a target node and a
 * callback; Update then steps toward the node at speed units per second, snaps when within 0.1 on
 * x and y, and calls back with the stored object. A mouse drag instead asks the current node for a
 * neighbour in the cursor's direction and walks toward it. On arrival it makes that node current
 * and looks again, so a held drag chains through nodes. SetMoveState can block dragging.
 */
using UnityEngine;
using XLua;
using DG.Tweening;

[LuaCallCSharp(GenFlag.No)]
public class MazeMove : MonoBehaviour
{
    public float speed = 1;

    public MazeWayPoint curPoint;

    public Vector3 targetPos;



    private float defaultScaleX;

    private Vector3 tempScale;

    private bool dragInited;

    private Vector3 screenSpace;

    private Vector3 mousePosition;

    private MazeWayPoint targetPoint;

    private bool canMove = true;

    private bool autoMove;
    private UnityActionEx autoMoveCall;
    private object autoMoveCallTar;

    void Awake()
    {
        // Starts at the inspector's node and the object's own position, so nothing moves until a
        // new target is chosen.
        targetPoint = curPoint;
        targetPos = transform.position;
        tempScale = transform.localScale;
        defaultScaleX = transform.localScale.x;
    }

    public void SetMoveState(bool canMove)
    {
        this.canMove = canMove;
    }

    public void AutoMove(Transform trans, UnityActionEx act, object target)
    {
        targetPoint = curPoint = trans.GetComponent<MazeWayPoint>();
        targetPos = trans.position;
        autoMoveCall = act;
        autoMoveCallTar = target;
        autoMove = true;
    }

    void Update()
    {
        if (!autoMove)
            return;
        if (Mathf.Abs(transform.position.x - targetPos.x) < 0.1f && Mathf.Abs(transform.position.y - targetPos.y) < 0.1f)
        {
            transform.position = targetPos;

            autoMove = false;

            // autoMove is cleared before the callback, so the callback can start another AutoMove.
            autoMoveCall?.Invoke(autoMoveCallTar);
            return;
        }
        transform.position = transform.position + (targetPos - transform.position).normalized * Time.deltaTime * speed;
    }

    private Camera GetCamera()
    {
        return RunEnv.SceneCamera;
    }

    public void OnMouseDrag()
    {
        if (!gameObject.activeSelf || !canMove)
            return;

        var currentScreenSpace = new Vector3(Input.mousePosition.x, Input.mousePosition.y, screenSpace.z);
        var cursorPosition = GetCamera().ScreenToWorldPoint(currentScreenSpace);
        UpdateTargetPosition(cursorPosition);
    }

    private void UpdateTargetPosition(Vector3 curPosition)
    {
        mousePosition.Set(curPosition.x, curPosition.y, transform.position.z);

        if (curPoint == null)
            return;

        CheckNewTargetPoint(mousePosition);

        // On arrival within 0.1 on both axes, the target becomes the current node and is shown.
        // The next neighbour is then picked from it at once.
        if (targetPoint != null && Mathf.Abs(transform.position.x - targetPos.x) < 0.1f && Mathf.Abs(transform.position.y - targetPos.y) < 0.1f)
        {
            curPoint = targetPoint;
            curPoint.ShowSprite();
            CheckNewTargetPoint(mousePosition);
        }


        // Mirrors the sprite to face the cursor, flipped when the cursor is left of the character.
        float scaleX = defaultScaleX * (transform.position.x > mousePosition.x ? -1 : 1);
        tempScale.x = scaleX;
        transform.localScale = tempScale;
        // Steps toward the last targetPos even when no new neighbour was found.
        transform.position = transform.position + (targetPos - transform.position).normalized * Time.deltaTime * speed;
    }

    private void CheckNewTargetPoint(Vector3 mousePosition)
    {
        Vector3 dis = mousePosition - curPoint.transform.position;

        targetPoint = null;
        MazeWayPoint target = null;
        // A cursor within 0.3 of the current node on both axes picks no neighbour. targetPoint is
        // cleared, but targetPos keeps its last value.
        if (Mathf.Abs(dis.y) > 0.3 || Mathf.Abs(dis.x) > 0.3)
        {
            target = curPoint.GetPoint(dis.x, dis.y);
        }

        if (target != null)
        {
            targetPoint = target;
            targetPos = targetPoint.transform.position;
        }
    }
}
