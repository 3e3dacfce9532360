/*
 * Tests the first group of mini-games (countdown, digit pad, sprite and UI drag and drop, tracing,
 * scribbling and writing) by building small GameObject scenes, driving simulated mouse, touch or
 * pointer input frame by frame through Host, and checking texts, positions, pixels and callbacks.
 * Many facts configure the component from Lua through LuaCall, using globals placed with Set.
 * Shared helpers turn world units into screen pixels (Scr), build a way of three points (Ways),
 * replay press-hold-release strokes (Stroke) and read RenderTexture pixels back (Px). Scene has to
 * run before any helper or component that needs the main camera, and Set has to run before the Lua
 * chunk that reads the global.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>J28..J33: countdown, digit pad, sprite and UI drag and drop, tracing, scribbling and writing.</summary>
public class MiniGamesATests : GameTest
{
    /// <summary>
    /// Pixel reads are compared with these colours through Assert.Equal, so every channel has to
    /// match exactly, alpha included.
    /// </summary>
    static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);
    /// <summary>
    /// Screen points of P0..P2 as Ways places them: Scr(-2,0) = (744,540), Scr(0,0) = (960,540) and
    /// Scr(2,0) = (1176,540).
    /// </summary>
    static readonly Vector3[] Full = { Scr(-2, 0), Scr(0, 0), Scr(2, 0) }; // P0..P2 on screen
    /// <summary>
    /// One event object is passed to every handler the tests call directly. Its fields are never
    /// filled in, so handlers can only get the pointer position from the Host mouse, not from this
    /// argument.
    /// </summary>
    static readonly PointerEventData Ev = new PointerEventData(null);

    /// <summary>
    /// Stores the value in the Lua global table of RunEnv.LuaEnv, where later Lua chunks can reach
    /// the object by that name.
    /// </summary>
    static void Set(string key, object value) => RunEnv.LuaEnv.Global.Set(key, value);

    /// <summary>
    /// Runs "return expr" and converts the first returned value with Convert.ToInt32, so whatever
    /// numeric type Lua hands back is accepted.
    /// </summary>
    static int N(string expr) => Convert.ToInt32(Lua("return " + expr)[0]);

    /// <summary>A RunEnv whose MainCamera child is the scene's orthographic main camera (108 px a unit).</summary>
    static void Scene()
    {
        var env = new GameObject("RunEnv");
        var cam = new GameObject("MainCamera", typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.SetParent(env.transform, false);
        // At z -10 the camera sits in front of the z = 0 plane where every test object lives.
        // Unity's default orthographic size of 5 over a 1080-pixel-high screen gives 108 pixels a
        // unit.
        cam.transform.position = new Vector3(0, 0, -10);
        cam.GetComponent<Camera>().orthographic = true;
        // RunEnv is added last, once its MainCamera child already exists under it.
        env.AddComponent<RunEnv>();
    }

    /// <summary>
    /// World (x, y) to screen pixels, with the world origin at the screen centre. For example
    /// Scr(-3,0) = (960 - 324, 540) = (636,540).
    /// </summary>
    static Vector3 Scr(float x, float y) => new Vector3(960 + x * 108, 540 + y * 108, 0);

    /// <summary>
    /// The object is created with the requested components and parented with worldPositionStays
    /// false, so x is a local offset from the parent.
    /// </summary>
    static GameObject Child(Transform parent, string name, float x, params Type[] comps)
    {
        var g = new GameObject(name, comps);
        g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, 0, 0);
        return g;
    }

    /// <summary>Ways/W0 with points P0..P2 at x = -2, 0, 2.</summary>
    static Transform Ways(Transform panel, params Type[] comps)
    {
        // The same component list goes to Ways, W0 and every point. Passing typeof(RectTransform)
        // therefore makes the whole hierarchy UI rects.
        var ways = Child(panel, "Ways", 0, comps).transform;
        var w = Child(ways, "W0", 0, comps).transform;
        for (int i = 0; i < 3; i++)
            Child(w, "P" + i, -2 + 2 * i, comps);
        return ways;
    }

    /// <summary>Presses at the first point, holds over the others frame by frame, releases.</summary>
    static void Stroke(params Vector3[] pts)
    {
        // Every point gets one frame with the button held. The first frame is the press and the
        // rest are drag frames.
        foreach (var p in pts)
        {
            Host.SetMouse(p, true);
            Host.Frame();
        }
        // The release comes on an extra frame at the last point, so code that checks on release
        // sees the final position.
        Host.SetMouse(pts[pts.Length - 1], false);
        Host.Frame();
    }

    /// <summary>
    /// ReadPixels copies from RenderTexture.active into the new texture's CPU data, which GetPixel
    /// reads directly. Pixel coordinates start at the bottom-left. RenderTexture.active is left
    /// pointing at rt.
    /// </summary>
    static Color Px(RenderTexture rt, int x, int y)
    {
        var t = new Texture2D(rt.width, rt.height);
        RenderTexture.active = rt;
        t.ReadPixels(new Rect(0, 0, rt.width, rt.height), 0, 0);
        return t.GetPixel(x, y);
    }

    /// <summary>
    /// Passes when the two points are less than 0.001 apart in distance. The failure message shows
    /// both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True((expected - actual).magnitude < 1e-3f, expected + " expected, got " + actual);

    static string Shown(CountDown cd) => cd.textMin.text + ":" + cd.textSec.text;

    /// <summary>
    /// The minute and second Text objects are separate GameObjects, not children of the clock.
    /// </summary>
    static CountDown Clock()
    {
        var cd = Go("Clock").AddComponent<CountDown>();
        cd.textMin = Txt("Min");
        cd.textSec = Txt("Sec");
        return cd;
    }

    static Text Txt(string name) => new GameObject(name, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

    [Fact]
    public void J28_CountDown_FromLuaCountsAndCallsBackOnce()
    {
        // Starts 65 s from Lua with a callback that counts its calls in the Lua global done.
        var cd = Clock();
        Set("cd", cd.transform);
        Lua("done = 0; CS.LuaCall.CountDown(cd, 65, function() done = done + 1 end)");
        Assert.Equal("01:05", Shown(cd));
        Time.timeScale = 0; // counts unscaled time
        Host.Frame(0.25f);
        Assert.Equal("01:04", Shown(cd)); // truncated remaining time
        // 64.75 s, in 259 frames of 0.25 s each, is exactly the time still remaining, so the clock
        // ends on zero.
        Host.Run(64.75f, 0.25f);
        Assert.Equal("00:00", Shown(cd));
        Assert.Equal(0, N("done")); // exactly zero left: not yet
        // Two more seconds pass zero. The single call checked below shows the callback fires once
        // and does not repeat on later frames.
        Host.Run(2f, 0.25f);
        Assert.Equal(1, N("done"));
    }

    [Fact]
    public void J28_CountDown_PadsSingleDigitsOnly()
    {
        var cd = Clock();
        // 605 s is 10 min 5 s: two-digit minutes are shown unpadded.
        cd.StartCountDown(605, null);
        Assert.Equal("10:05", Shown(cd));
        // Starting again on the same clock replaces the old count. 6009 s is 100 min 9 s: minutes
        // are not capped at two digits, and only the seconds get a leading zero.
        cd.StartCountDown(6009, null);
        Assert.Equal("100:09", Shown(cd));
    }

    /// <summary>
    /// Ten buttons, each with a child Text holding its digit, plus three display slots and a
    /// backspace. The reported code is expected to come from the button texts in click order.
    /// </summary>
    [Fact]
    public void J29_FigureInput_TypesDeletesAndReportsCode()
    {
        var pad = Go("Pad").AddComponent<FigureInput>();
        pad.InputBtns = new List<Button>();
        for (int i = 0; i < 10; i++)
        {
            var b = Go("B" + i, typeof(RectTransform), typeof(Button));
            Txt("Font").transform.SetParent(b.transform, false);
            b.GetComponentInChildren<Text>().text = i.ToString();
            pad.InputBtns.Add(b.GetComponent<Button>());
        }
        pad.ShowTexts = new List<Text> { Txt("S0"), Txt("S1"), Txt("S2") };
        // Pre-filled so the first frame can show that Start empties the slots.
        pad.ShowTexts[0].text = "x";
        pad.backSpace = Go("Back", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        var codes = new List<string>();
        // The callback receives the finished code as an object and stores it as a string.
        pad.SetAction(new CallBackFun((UnityActionEx)(o => codes.Add((string)o)), false));
        Host.Frame();
        Assert.Equal("", pad.ShowTexts[0].text); // cleared on start
        // Typing 1 and 2 and then one backspace removes only the last digit. That leaves "1" in
        // slot 0 and slot 1 empty.
        foreach (var k in new[] { 1, 2 })
            pad.InputBtns[k].OnPointerClick(Ev);
        pad.backSpace.OnPointerClick(Ev);
        Assert.Equal("1|", pad.ShowTexts[0].text + "|" + pad.ShowTexts[1].text);
        // 7 and 4 fill the three slots as 1, 7, 4. The 9 arrives when the pad is already full.
        foreach (var k in new[] { 7, 4, 9 })
            pad.InputBtns[k].OnPointerClick(Ev);
        Assert.Equal(new[] { "174" }, codes); // full: reported once, further digits ignored
    }

    /// <summary>Apple (BoxCollider + Controller) at x -3, Basket (BoxCollider, tagged) at x 3.</summary>
    static Controller Apple(out GameObject basket)
    {
        Scene();
        basket = Go("Basket", typeof(BoxCollider));
        basket.tag = "Basket";
        basket.transform.position = new Vector3(3, 0, 0);
        var apple = Go("Apple", typeof(BoxCollider), typeof(Controller));
        apple.transform.position = new Vector3(-3, 0, 0);
        Set("apple", apple.transform);
        Set("basket", basket.transform);
        Host.Frame();
        return apple.GetComponent<Controller>();
    }

    /// <summary>Drags the apple from its place to world x, sending the messages the engine sends.</summary>
    static void Drag(Controller c, float x, Collider enters)
    {
        var go = c.gameObject;
        Host.SetMouse(Scr(-3, 0), true);
        Host.Frame();
        go.SendMessage("OnMouseDown");
        go.SendMessage("OnMouseDrag");
        Host.SetMouse(Scr(x, 0), true);
        Host.Frame();
        go.SendMessage("OnMouseDrag");
        if (enters != null)
            go.SendMessage("OnTriggerEnter", enters);
        Host.SetMouse(Scr(x, 0), false);
        Host.Frame();
        go.SendMessage("OnMouseUp");
        Host.Run(0.5f);
    }

    [Fact]
    public void J30_Controller_ClickAndDropOnTarget()
    {
        var c = Apple(out var basket);
        // Registers Lua callbacks for pointer down, click and begin drag, plus one for arriving
        // over the basket. Each appends to the global log, so the final string records the order
        // of events.
        Lua(@"log = ''
            CS.LuaCall.SetOptEvent(apple, 'PointDown', function() log = log .. 'down;' end)
            CS.LuaCall.SetOptEvent(apple, 'PointClick', function() log = log .. 'click;' end)
            CS.LuaCall.SetOptEvent(apple, 'BeginDrag', function() log = log .. 'begin;' end)
            CS.LuaCall.SetDragEnable(apple, true)
            CS.LuaCall.SetTriggerArea(apple, basket, function() log = log .. 'basket;' end)");
        c.gameObject.SendMessage("OnMouseDown");
        c.gameObject.SendMessage("OnMouseUp"); // a plain click: no drag, stays put
        c.gameObject.SendMessage("OnMouseUpAsButton");
        Host.Run(0.3f);
        Drag(c, 3, basket.GetComponent<Collider>());
        // The plain click logs down and click but not begin. The drag logs down, begin and then
        // basket when the trigger arrives.
        Assert.Equal("down;click;down;begin;basket;", Lua("return log")[0]);
        Near(new Vector3(3, 0, 0), c.transform.position);
        // isTrigger is expected to be off again after the drop.
        Assert.False(c.GetComponent<BoxCollider>().isTrigger);
        Near(Vector3.one, c.transform.localScale); // drag zoom undone
    }

    [Fact]
    public void J30_Controller_ReturnsHomeByTagAndWhenDisabled()
    {
        var c = Apple(out var basket);
        // Drag has to be enabled before Drag moves anything.
        LuaCall.SetDragEnable(c.transform, true);
        Drag(c, 1, null); // dropped nowhere: back home
        Near(new Vector3(-3, 0, 0), c.transform.position);

        object got = null;
        // The tag form matches any collider tagged Basket, and its callback receives the transform
        // it landed on.
        LuaCall.SetTriggerAreaWithTag(c.transform, "Basket", o => got = o);
        Drag(c, 3, basket.GetComponent<Collider>());
        Assert.Same(basket.transform, got);
        Near(new Vector3(3, 0, 0), c.transform.position);

        // The apple is put back at its start by hand, because the last drop left it on the basket.
        c.transform.position = new Vector3(-3, 0, 0);
        // Once options are disabled, the drag no longer moves the apple, so it stays at -3.
        LuaCall.SetOptEnable(c.transform, false);
        Drag(c, 1, null);
        Near(new Vector3(-3, 0, 0), c.transform.position);
    }

    /// <summary>An overlay canvas (world = screen pixels) centred on the 1920x1080 screen.</summary>
    static RectTransform Canvas()
    {
        var cv = (RectTransform)Go("Canvas", typeof(RectTransform), typeof(Canvas)).transform;
        cv.sizeDelta = new Vector2(1920, 1080);
        cv.position = new Vector3(960, 540, 0);
        return cv;
    }

    static RectTransform Rect(Transform parent, string name, Vector2 pos, params Type[] comps)
    {
        // RectTransform is added to whatever the caller asks for, so every object built here is a
        // UI rect.
        var all = new List<Type>(comps) { typeof(RectTransform) };
        var r = (RectTransform)Go(name, all.ToArray()).transform;
        r.SetParent(parent, false);
        r.anchoredPosition = pos;
        return r;
    }

    /// <summary>
    /// Calls the handlers in the order an EventSystem sends them: down, begin drag, drag, up, end
    /// drag. The Host mouse is moved before each step, because positions come from input and not
    /// from Ev.
    /// </summary>
    static void UiDrag(DragBhv d, Vector3 from, Vector3 to)
    {
        Host.SetMouse(from, true);
        Host.Frame();
        d.OnPointerDown(Ev);
        d.OnBeginDrag(Ev);
        Host.SetMouse(to, true);
        Host.Frame();
        d.OnDrag(Ev);
        Host.SetMouse(to, false);
        Host.Frame();
        d.OnPointerUp(Ev);
        d.OnEndDrag(Ev);
        Host.Run(0.5f);
    }

    [Fact]
    public void J31_DragBhv_DropsOnTriggerAreaFromLua()
    {
        var cv = Canvas();
        // The item at anchored x -400 sits at screen x 560, and the zone at +400 sits at 1360. The
        // drag below goes from one centre to the other.
        var item = Rect(cv, "Item", new Vector2(-400, 0), typeof(DragBhv));
        var zone = Rect(cv, "Zone", new Vector2(400, 0));
        zone.sizeDelta = new Vector2(200, 200);
        Set("item", item);
        Set("zone", zone);
        Lua("hit = 0; CS.LuaCall.SetDragEnable(item, true); CS.LuaCall.SetTriggerArea(item, zone, function() hit = hit + 1 end)");
        Host.Frame();
        UiDrag(item.GetComponent<DragBhv>(), new Vector3(560, 540), new Vector3(1360, 540));
        // The Lua callback fires exactly once, and the item ends at the zone's own anchored
        // position.
        Assert.Equal(1, N("hit"));
        Near(new Vector2(400, 0), item.anchoredPosition);
        Near(Vector3.one, item.localScale); // press shrink undone
    }

    [Fact]
    public void J31_LineAutoUpLayout_StacksAndDragReturnsToNewPlace()
    {
        var col = Rect(Canvas(), "Column", Vector2.zero, typeof(LineAutoUpLayout));
        var a = Rect(col, "A", Vector2.zero, typeof(DragBhv));
        var b = Rect(col, "B", Vector2.zero, typeof(DragBhv));
        var d = b.GetComponent<DragBhv>();
        int ends = 0;
        d.SetDragEnable(true);
        d.SetOptEvent("EndDrag", () => ends++);
        // Half a second lets the layout place its children. The expected slots are 360 apart going
        // down: A at y -180 and B at y -540.
        Host.Run(0.5f);
        Near(new Vector3(-180, -180, 0), a.localPosition);
        Near(new Vector3(-180, -540, 0), b.localPosition);
        // The drag starts at B's screen point: 960 - 180 = 780 in x and 540 - 540 = 0 in y. It
        // ends elsewhere, yet B is expected back in its layout slot with one EndDrag.
        UiDrag(d, new Vector3(780, 0), new Vector3(1000, 300));
        Assert.Equal(1, ends);
        Near(new Vector2(-180, -540), b.anchoredPosition);
    }

    [Fact]
    public void J31_MouseHint_GrowsWhilePressedOver()
    {
        // The hint sits at the canvas centre, which is the screen point (960,540) that the presses
        // below use.
        var hint = Rect(Canvas(), "Hint", Vector2.zero, typeof(MouseHint));
        Host.Frame();
        Host.SetMouse(new Vector3(960, 540), true);
        Host.Run(0.2f);
        // Held over it for 0.2 s, the scale reaches 1.2, checked to 3 decimals.
        Assert.Equal(1.2f, hint.localScale.x, 3);
        Host.SetMouse(new Vector3(100, 100), true); // slides off
        Host.Run(0.2f);
        Assert.Equal(1f, hint.localScale.x, 3);
        Host.SetMouse(new Vector3(960, 540), true); // and back: grows again
        Host.Run(0.2f);
        Assert.Equal(1.2f, hint.localScale.x, 3);
        Host.SetMouse(new Vector3(960, 540), false);
        Host.Run(0.2f);
        Assert.Equal(1f, hint.localScale.x, 3);
        // Once deactivated, pressing over it leaves the scale at 1.
        hint.GetComponent<MouseHint>().SetActive(false);
        Host.SetMouse(new Vector3(960, 540), true);
        Host.Run(0.2f);
        Assert.Equal(1f, hint.localScale.x, 3);
    }

    /// <summary>A DrawPanel with Ways/W0 (P0..P2), a Tip and an inactive DrawImg.</summary>
    static DrawPanel Tracing()
    {
        Scene();
        var panel = Go("Panel");
        Ways(panel.transform);
        Child(panel.transform, "Tip", 0);
        Child(panel.transform, "DrawImg", 0, typeof(SpriteRenderer)).SetActive(false);
        var dp = panel.AddComponent<DrawPanel>();
        Set("panel", panel.transform);
        Host.Frame();
        return dp;
    }

    [Fact]
    public void J32_DrawPanel_LineTracingFromLua()
    {
        var dp = Tracing();
        // Mode 3, a win callback, a step callback that collects its argument into steps, and a
        // last argument of 0.2. Point queries read back the way's count, its end point (P2) and
        // point 1 (P1).
        Lua(@"win, steps = 0, {}
            CS.LuaCall.SetDrawPanelMode(panel, 3)
            CS.LuaCall.ActiveDrawPanel(panel, nil, function() win = win + 1 end, function(n) steps[#steps + 1] = n end, nil, nil, 0.2)
            count = CS.LuaCall.GetWayPointCount(panel, 0)
            ends = CS.LuaCall.GetWayPointEnd(panel, 0).name .. CS.LuaCall.GetWayPoint(panel, 0, 1).name");
        var tip = dp.transform.Find("Tip");
        Host.Frame();
        Assert.True(tip.gameObject.activeSelf);
        // The tip is expected at P0's world position, the way's start.
        Near(new Vector3(-2, 0, 0), tip.position);
        Assert.Equal(3, N("count"));
        Assert.Equal("P2P1", Lua("return ends")[0]);
        Stroke(Full);
        // The first child of P0 is the line segment drawn on reaching later points.
        var line = dp.transform.Find("Ways/W0/P0").GetChild(0);
        Assert.True(line.gameObject.activeSelf);
        // Width 4 is the distance from P0 at x -2 to P2 at x 2.
        Assert.Equal(4f, line.GetComponent<SpriteRenderer>().size.x, 3); // stretched from P0 to P2
        Assert.Equal(1, N("win"));
        // The step callback receives 3, the count of points in the finished way.
        Assert.Equal(3, N("steps[1]"));
        // 2.1 s is just past the 2 s that the tip stays shown.
        Host.Run(2.1f);
        Assert.False(tip.gameObject.activeSelf); // tip hides after 2 s
    }

    [Fact]
    public void J32_DrawPanel_FailedStrokeClearsAndRestarts()
    {
        var dp = Tracing();
        int win = 0, wrong = 0;
        // The wrong callback is the fourth argument, counted in wrong.
        dp.ActiveDraw(null, () => win++, null, () => wrong++);
        LuaCall.ShowDrawTip(dp.transform, false);
        Assert.False(dp.transform.Find("Tip").gameObject.activeSelf);
        // The press at x -6 is 4 units left of P0. No segment child is created under P0, so that
        // stroke never started.
        Stroke(Scr(-6, 0), Scr(-2, 0), Scr(0, 0), Scr(2, 0)); // pressed too far from P0: nothing
        Assert.Equal(0, dp.transform.Find("Ways/W0/P0").childCount);
        // The stroke stops at P1 without reaching P2, which counts as one failure.
        Stroke(Scr(-2, 0), Scr(0, 0)); // lifted before P2
        Assert.Equal(1, wrong);
        // After the failure both segments are deactivated instead of destroyed, and the next full
        // stroke starts again from P0.
        Assert.False(dp.transform.Find("Ways/W0/P0").GetChild(0).gameObject.activeSelf);
        Assert.False(dp.transform.Find("Ways/W0/P1").GetChild(0).gameObject.activeSelf);
        Stroke(Full);
        Assert.True(dp.transform.Find("Ways/W0/P2").GetChild(0).gameObject.activeSelf);
        Assert.Equal((1, 1), (win, wrong));
    }

    /// <summary>A ScribbleDrawBhv over a 64x64 Painter canvas 8 units wide (8 px a unit, centre 32).</summary>
    static ScribbleDrawBhv Scribble(DrawModeType mode, params Texture2D[] textures)
    {
        Scene();
        var canvas = Go("Canvas", typeof(RectTransform), typeof(Painter));
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(8, 8);
        var painter = canvas.GetComponent<Painter>();
        painter.renderTexture = new RenderTexture(64, 64, 0);
        painter.renderTexture2 = new RenderTexture(64, 64, 0);
        painter.brushScale = 0.25f;
        // The painter erases only in Earse mode.
        painter.isErase = mode == DrawModeType.Earse;
        var panel = Go("Panel");
        var sdb = panel.AddComponent<ScribbleDrawBhv>();
        sdb.painter = painter;
        sdb.Ways = Ways(panel.transform);
        sdb.DrawMode = mode;
        sdb.CheckRange = 50;
        // The pictures that ChangeTexture picks from by index.
        sdb._texture = textures;
        Set("panel", panel.transform);
        Set("canvas", canvas.transform);
        Host.Frame();
        return sdb;
    }

    [Fact]
    public void J33_ScribbleDraw_LineStrokeFromLua()
    {
        var sdb = Scribble(DrawModeType.Scribble);
        var finger = Go("Finger").transform;
        Set("finger", finger);
        // Adds a finger tip object, plus drag start and end callbacks that append s or e and the
        // point number to drags.
        Lua(@"win, drags, steps = 0, '', ''
            CS.LuaCall.SetDrawPanelMode(panel, 3)
            CS.LuaCall.SetDrawFingerTip(panel, finger)
            CS.LuaCall.SetDragCallBack(panel, function(n) drags = drags .. 's' .. n end, function(n) drags = drags .. 'e' .. n end)
            CS.LuaCall.ActiveDrawPanel(panel, nil, function() win = win + 1 end, function(n) steps = steps .. n end, nil, nil, 0.2)");
        Stroke(Full);
        var rt = sdb.painter.renderTexture;
        // Pixel 24 is world x -1, halfway between P0 and P1. Opaque paint there means the stroke
        // was drawn as a joined line.
        Assert.True(Px(rt, 24, 32).a > 0.9f); // joined between P0 and P1
        // A start is reported at points 0, 1 and 2, then an end with 3.
        Assert.Equal("s0s1s2e3", Lua("return drags")[0]);
        Assert.Equal("0", Lua("return steps")[0]);
        Assert.Equal(1, N("win"));
        // The way id moves on from 0 to 1 after the win.
        Assert.Equal(1, N("CS.LuaCall.GetCurWayId(panel)"));
        Host.Run(0.3f);
        // The finger tip ends at the last point, (2,0).
        Near(new Vector3(2, 0, 0), finger.position);
        Lua("CS.LuaCall.ClearPainterCanvas(canvas)");
        // Clearing from Lua leaves pixel 24 fully transparent.
        Assert.Equal(0f, Px(rt, 24, 32).a);
    }

    [Fact]
    public void J33_Painter_ScribbleStampsEraseWipesActorsClear()
    {
        var s = Scribble(DrawModeType.Scribble);
        s.ActiveDraw(null);
        Stroke(Full);
        // Pixel 16 is P0, world x -2, and it is painted.
        Assert.True(Px(s.painter.renderTexture, 16, 32).a > 0.9f);
        Assert.Equal(0f, Px(s.painter.renderTexture, 24, 32).a); // stamps only, no line
        // Host.Reset clears the scene before the next mode is built.
        Host.Reset();

        var solid = new Texture2D(4, 4);
        // Array.ConvertAll fills all 16 pixels of the 4x4 texture with Blue.
        solid.SetPixels(Array.ConvertAll(new Color[16], _ => Blue));
        // Index 0 is a plain new texture and index 1 the solid blue one, which
        // ChangeTexture(panel, 1) selects.
        var e = Scribble(DrawModeType.Earse, new Texture2D(4, 4), solid);
        Lua("CS.LuaCall.ChangeTexture(panel, 1)");
        e.ActiveDraw(null); // canvas reset to the chosen picture
        // Pixel (24,20) is world (-1,-1.5), below the stroke line y = 0. It is blue before the
        // stroke and still opaque after it.
        Assert.Equal(Blue, Px(e.painter.renderTexture, 24, 20));
        Stroke(Full);
        // The erase stroke along y = 0 clears pixel 24 on row 32.
        Assert.Equal(0f, Px(e.painter.renderTexture, 24, 32).a);
        Assert.Equal(1f, Px(e.painter.renderTexture, 24, 20).a);
        Host.Reset();

        var a = Scribble(DrawModeType.ClearWayActor);
        int win = 0;
        foreach (Transform p in a.Ways.GetChild(0))
            Child(p, "Actor", 0);
        a.ActiveDraw(null, () => win++);
        // Presses over P0, P1 and P2 and keeps holding; there is no release here.
        for (int x = -2; x <= 2; x += 2)
        {
            Host.SetMouse(Scr(x, 0), true);
            Host.Frame();
        }
        Host.Run(0.6f); // actors shrink away before the release
        // P2's Actor is gone before any release.
        Assert.Equal(0, a.Ways.GetChild(0).GetChild(2).childCount);
        // The release at the last point completes the way and counts one win.
        Stroke(Scr(2, 0));
        Assert.Equal(1, win);
    }

    [Fact]
    public void J33_ScribbleDraw_FailResumesThenWinFlyDraws()
    {
        var s = Scribble(DrawModeType.DrawLine);
        int win = 0, wrong = 0;
        var steps = new List<object>();
        // With this flag set, a finished way does not start the next one; DrawActiveNextWay is
        // needed.
        s.notAutoActiveNext = true;
        s.ActiveDraw(null, () => win++, steps.Add, () => wrong++);
        Stroke(Scr(-2, 0), Scr(0, 0));
        // Lifting after P1 gives one failure, and the current point id stays at 2, the point that
        // was missed.
        Assert.Equal((1, 2), (wrong, s.GetCurWayPointId()));
        Stroke(Scr(2, 0)); // the next stroke resumes at the missed point
        Assert.Equal(new object[] { 0 }, steps);
        Assert.Equal(0, win); // waits for the next way to be asked for
        LuaCall.DrawActiveNextWay(s.transform);
        Assert.Equal(1, win);

        // Clears the painter before the fly, so any paint checked below comes from the fly.
        LuaCall.ClearPainterCanvas(s.painter.transform);
        var runner = Go("Runner");
        runner.SetActive(false);
        // The runner is inactive and gets the 0.1 argument. After 1.5 s it has moved to the way's
        // end at (2,0), a second win is counted, and pixel 40 (world x 1) is painted again.
        LuaCall.SetWinFly(s.transform, runner.transform, 0.1f);
        Host.Run(1.5f);
        Near(new Vector3(2, 0, 0), runner.transform.position);
        Assert.Equal(2, win);
        Assert.True(Px(s.painter.renderTexture, 40, 32).a > 0.9f);

        Host.Platform = RuntimePlatform.Android; // a finger through the whole way, then lifted: one step, no fail
        s.ActiveDraw(null, null, steps.Add, () => wrong++);
        foreach (var p in Full)
        {
            // Each frame sets a single touch at the next point, in place of the mouse.
            Host.SetTouches(new Touch { position = p });
            Host.Frame();
        }
        // No touches at all means the finger is lifted.
        Host.SetTouches();
        Host.Frame();
        // wrong stays 1 and steps grows from 1 to 2.
        Assert.Equal((1, 2), (wrong, steps.Count));
    }

    [Fact]
    public void J33_DrawController_WritesInOrderOrFails()
    {
        Scene();
        var ui = Go("UiRoot");
        // The root stays inactive until Single, Multi and Tips and the Tips sample with its Txt
        // child exist, so UiMgr is enabled only once they are in place.
        ui.SetActive(false);
        foreach (var n in new[] { "Single", "Multi", "Tips" })
            Rect(ui.transform, n, Vector2.zero);
        var sample = Rect(ui.transform.Find("Tips"), "Sample", Vector2.zero, typeof(CanvasGroup));
        Txt("Txt").transform.SetParent(sample, false);
        ui.AddComponent<UiMgr>();
        ui.SetActive(true);

        var board = Go("Board", typeof(RectTransform), typeof(Painter));
        ((RectTransform)board.transform).sizeDelta = new Vector2(8, 8);
        // Every point is given a 1x1 rect around its centre.
        foreach (var p in Ways(board.transform, typeof(RectTransform)).GetChild(0))
            ((RectTransform)p).sizeDelta = Vector2.one;
        // The way is named W1. Later it is renamed W2 together with SetNumer(2), and the tip text
        // carries that number.
        board.transform.Find("Ways/W0").name = "W1";
        var painter = board.GetComponent<Painter>();
        painter.penMat = new Material(Shader.Find("Paint"));
        painter.renderTexture = new RenderTexture(64, 64, 0);
        var dc = board.AddComponent<DrawController>();
        dc.painterCanvas = painter;
        dc.drawColor = Red;
        Host.Frame();
        var tips = ui.transform.Find("Tips");
        // Reads the text of the last tip added under Tips.
        Func<string> tip = () => tips.GetChild(tips.childCount - 1).Find("Txt").GetComponent<Text>().text;

        // P0 is given twice, so both the press frame and the first hold frame are at the start
        // point.
        Stroke(Scr(-2, 0), Scr(-2, 0), Scr(2, 0)); // skips the middle stroke
        Assert.Equal("书写<1>失败", tip());
        // The failed stroke leaves no paint at pixel 16, which is P0.
        Assert.Equal(0f, Px(painter.renderTexture, 16, 32).a);
        Stroke(Scr(-2, 0), Scr(-2, 0), Scr(0, 0), Scr(2, 0));
        // The full stroke paints red exactly at pixel 24 between P0 and P1.
        Assert.Equal(Red, Px(painter.renderTexture, 24, 32));
        Host.Run(3f);
        Assert.Equal("书写<1>成功", tip());
        board.transform.Find("Ways/W1").name = "W2";
        dc.SetNumer(2);
        // The stroke jumps from P0 straight to P2 on the renamed way, so the failure tip carries
        // <2>.
        Stroke(Scr(-2, 0), Scr(2, 0));
        Host.Run(1f);
        Assert.Equal("书写<2>失败", tip());
    }

    [Fact]
    public void J33_GuideForWrite_PulsesChosenPointsFromLua()
    {
        var root = Go("Stars");
        // Five stars, S0..S4, at local x 0..4.
        for (int i = 0; i < 5; i++)
            Child(root.transform, "S" + i, i);
        var g = Go("Guide");
        // The guide is configured while inactive and switched on only after UseRoot and
        // GuidePointsRoot are set.
        g.SetActive(false);
        var guide = g.AddComponent<GuideForWrite>();
        guide.UseRoot = true;
        guide.GuidePointsRoot = root.transform;
        g.SetActive(true);
        Set("guide", g.transform);
        // Config (1, 3) is expected to show S1..S3 and hide S0 and S4 before anything pulses.
        Lua("CS.LuaCall.GuideForWriteConfig(guide, 1, 3); CS.LuaCall.GuideForWrite(guide, true)");
        Assert.False(root.transform.GetChild(0).gameObject.activeSelf);
        Assert.True(root.transform.GetChild(3).gameObject.activeSelf);
        Assert.False(root.transform.GetChild(4).gameObject.activeSelf);
        Host.Run(0.45f, 0.05f);
        // The first chosen star has grown past 1.5 by 0.45 s, while S3 has not started yet.
        Assert.True(root.transform.GetChild(1).localScale.x > 1.5f);
        Assert.Equal(1f, root.transform.GetChild(3).localScale.x); // starts 0.6 s in
        Host.Run(0.4f, 0.05f);
        Assert.True(root.transform.GetChild(3).localScale.x > 1.1f);
        // Turning the guide off brings S3 back to scale 1 within a second.
        Lua("CS.LuaCall.GuideForWrite(guide, false)");
        Host.Run(1f, 0.05f);
        Assert.Equal(1f, root.transform.GetChild(3).localScale.x);
    }
}
