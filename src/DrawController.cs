/*
 * Runs a tracing exercise for one numbered character. A press inside this RectTransform starts a
 * Painter stroke, and the same mouse positions are checked against an ordered set of waypoint
 * rectangles under Ways/W{number}. Pressing clears the canvas and resets the check, each held
 * frame can advance or fail it, and releasing shows a success or failure tip. FixedUpdate
 * reapplies the pen settings each physics step, so the Painter draws plain lines in drawColor.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
public class DrawController : MonoBehaviour
{


    [Header("Paint Canvas")]
    public Painter painterCanvas;

    [Header("Paint Image")]
    public Texture2D drawImage;

    [Header("Paint Color")]
    public Color drawColor;

    private void SetDrawImg(Texture2D tex)
    {
        drawImage = tex;
    }

    private void SetDrawColor(Color color)
    {
        drawColor = color;
    }

    private void Start()
    {
        // This must run before any input, because Update's checks use the ways and check arrays it
        // builds. If Ways/W{number} is missing, wayRoot is null and this throws.
        SetNumer(number);
    }

    private void FixedUpdate()
    {

        if (drawImage != null)
        {

            painterCanvas.penMat.mainTexture = drawImage;
        }

        painterCanvas.penColor = drawColor;
        painterCanvas.penMat.SetFloat("_Alpha", 1f);
        painterCanvas.brushScale = 1f;
        painterCanvas.isErase = false;
        painterCanvas.paintType = Painter.PaintType.DrawLine;
    }

    bool _isMouseDown = false;

    [Header("Number")]
    public int number = 1;

    bool[] check;
    int checkId = 0;
    RectTransform[] ways;
    Animation tipAni;
    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // A stroke begins only when the press lands inside this element. Leaving the area
            // while held pauses drawing and checking, but releasing still ends the stroke.
            if (RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, Input.mousePosition, Camera.main))
            {
                StartCheck();

                _isMouseDown = true;
                painterCanvas.ClickDraw(Input.mousePosition, Camera.main,
                                        painterCanvas.penMat.mainTexture,
                                        painterCanvas.brushScale,
                                        painterCanvas.penMat,
                                        painterCanvas.renderTexture);
            }
        }
        else if (Input.GetMouseButton(0))
        {
            if (_isMouseDown
                && RectTransformUtility.RectangleContainsScreenPoint(transform as RectTransform, Input.mousePosition, Camera.main))
            {
                Checking(Input.mousePosition);

                painterCanvas.Drawing(Input.mousePosition, Camera.main, painterCanvas.renderTexture);
            }
        }
        else if (Input.GetMouseButtonUp(0) && _isMouseDown)
        {
            EndCheck();

            painterCanvas.EndDraw();
            _isMouseDown = false;
        }
    }

    public void OnClearCanvas()
    {
        painterCanvas.ClearCanvas(painterCanvas.renderTexture);
    }

    public void SetNumer(int number)
    {
        this.number = number;
        Transform wayRoot = transform.Find("Ways/W" + number);
        // Each child of the way root becomes one waypoint in hierarchy order, and check gets one
        // flag per waypoint.
        this.ways = new RectTransform[wayRoot.childCount];
        check = new bool[wayRoot.childCount];
        for (int i = 0; i < wayRoot.childCount; i++)
        {
            this.ways[i] = wayRoot.GetChild(i) as RectTransform;
        }
    }

    private void StartCheck()
    {
        OnClearCanvas();

        for (int i = 0; i < check.Length; i++)
        {
            check[i] = false;
        }

        checkId = 0;
    }

    private void Checking(Vector3 mpos)
    {
        bool draw = false;
        bool fail = false;
        // Waypoints must be reached in order. Touching the expected index advances checkId,
        // touching a later one sets it to -1, and earlier ones are ignored. With three waypoints,
        // hitting 0 then 2 gives checkId 1, then -1. At -1 every hit counts as later, so the
        // stroke stays failed until the next press.
        for (int i = 0; i < ways.Length; i++)
        {
            if (RectTransformUtility.RectangleContainsScreenPoint(ways[i], mpos, RunEnv.MainCamera))
            {
                if (i == checkId)
                {
                    draw = true;
                }
                else if (i > checkId)
                    fail = true;
            }
        }
        // At most one step is taken per frame, and reaching the expected waypoint wins over a
        // later hit in the same frame.
        if (draw)
        {
            check[checkId] = true;
            checkId++;
        }
        else if (fail)
            checkId = -1;
    }

    private void EndCheck()
    {
        // Success needs checkId equal to check.Length, meaning every waypoint was reached in
        // order. A partial or failed (-1) stroke shows the failure tip and wipes the drawing.
        if (checkId < check.Length)
        {
            UiMgr.ShowTip(string.Format("书写<{0}>失败", number), 0);
            OnClearCanvas();
        }
        else
            UiMgr.ShowTip(string.Format("书写<{0}>成功", number), 0);
    }
}
