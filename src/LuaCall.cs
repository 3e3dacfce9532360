/*
 * A static facade of thin helpers, mostly one call each, for hashing, timers, events, object
 * pools, audio, UI, Spine and legacy animation, drawing panels and other scene behaviours. Most
 * helpers look up a component on the given Transform and forward to it, and do nothing when that
 * component is absent. Shared services are reached through DDOLSingleton<T>.Instance,
 * ResMgr.Instance and RunEnv. The only state held here is two static dictionaries of per-Transform
 * animation queues: the append methods enqueue clips and start playback, and the matching
 * PlayAnimOne methods drain them. Each finished clip reaches the next through a DelayCall callback
 * that re-enters the drain method.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.Events;

public static class LuaCall
{ 

    /// <summary>
    /// Hashes the UTF-8 bytes of source and returns lowercase hex, so the result matches md5file
    /// for a file holding those same bytes.
    /// </summary>
    public static string md5(string source)
    {
        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] data = System.Text.Encoding.UTF8.GetBytes(source);
        byte[] md5Data = md5.ComputeHash(data, 0, data.Length);
        // Clear releases the provider's resources once the 16-byte digest has been read.
        md5.Clear();

        string destString = "";
        for (int i = 0; i < md5Data.Length; i++)
        {
            // Convert.ToString with base 16 drops leading zeros, so byte 0x0A gives "a" and the
            // pad makes it "0a"; without it the string would be shorter and no longer line up with
            // the digest bytes.
            destString += System.Convert.ToString(md5Data[i], 16).PadLeft(2, '0');
        }
        // The 16 digest bytes each add two characters, so the string is already 32 long when it
        // gets here.
        destString = destString.PadLeft(32, '0');
        return destString;
    }


    /// <summary>
    /// Streams the file through MD5 and formats each byte with "x2", giving the same 32-character
    /// lowercase hex form as md5.
    /// </summary>
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            // ComputeHash(Stream) reads the stream to its end, so the whole file is hashed without
            // being loaded into memory at once.
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (Exception ex)
        {
            // Any failure, such as a missing file or a read error, is rethrown as a plain
            // Exception carrying only the original message, so callers cannot catch it by its
            // specific type.
            throw new Exception("md5file() fail,error:" + ex.Message);
        }
    }

    #region Timer API
    /// <summary>
    /// times defaults to -1 and is passed through unchanged; Timer.AddTimerTask decides what that
    /// count means. Keep the returned TimerTask to stop this one timer later with StopTimer.
    /// </summary>
    public static TimerTask AddTimer(float deltaTime, UnityActionEx callback, object thisObject, int times = -1)
    {
        return DDOLSingleton<Timer>.Instance.AddTimerTask(deltaTime, callback, thisObject, times);
    }

    public static void StopTimer(TimerTask timerTask)
    {
        DDOLSingleton<Timer>.Instance.StopTimer(timerTask);
    }

    /// <summary>
    /// 清除与thisObject有关的计时器
    /// </summary>
    public static void ClearTimer(object thisObject)
    {
        // Removes timers by the owner object given to AddTimer, so one call cancels every timer
        // registered with that thisObject.
        DDOLSingleton<Timer>.Instance.ClearAll(thisObject);
    }

    #endregion

    #region  Event API
    /// <summary>
    /// callTarget is stored with the handler so it can be removed later, either for one event type
    /// (UnRegEvt) or for all types (UnRegAll).
    /// </summary>
    public static void RegEvt(string eventType, EventHandlerDelegate2Lua handler, object callTarget)
    {
        DDOLSingleton<EventMgr>.Instance.Reg(eventType, handler, callTarget);
    }

    public static void UnRegEvt(string eventType, object callTarget)
    {
        DDOLSingleton<EventMgr>.Instance.UnReg(eventType, callTarget);
    }

    /// <summary>
    /// Only the event type is passed, so the removal is not limited to a single callTarget.
    /// </summary>
    public static void UnRegEvtByKey(string eventType)
    {
        DDOLSingleton<EventMgr>.Instance.UnRegByKey(eventType);
    }

    /// <summary>
    /// data is handed to EventMgr.Send as it is and is not copied or checked here.
    /// </summary>
    public static void SendEvt(string eventType, object data)
    {
        DDOLSingleton<EventMgr>.Instance.Send(eventType, data);
    }

    public static void UnRegAll(object callTarget)
    {
        DDOLSingleton<EventMgr>.Instance.UnRegAll(callTarget);
    }
    #endregion

    #region GameObject API
    /// <summary>
    /// The "as" cast yields null when the asset is missing or is not a GameObject, so callers must
    /// check the result.
    /// </summary>
    public static GameObject GetAsset(string pack, string name)
    {
        return ResMgr.Instance.GetAsset(pack, name, "prefab") as GameObject;
    }

    /// <summary>
    /// SetParent is called with its default of keeping the world pose. With zeroPos the child is
    /// then reset to the parent's origin, with unit scale and no rotation; with zeroPos false it
    /// keeps its world placement.
    /// </summary>
    public static void AddChild(Transform parentTrs, Transform childTrs, bool zeroPos = true)
    {
        childTrs.SetParent(parentTrs);
        if (zeroPos)
        {
        childTrs.localPosition = Vector3.zero;
        childTrs.localScale = Vector3.one;
        childTrs.localEulerAngles = Vector3.zero;
            
        }
     }
    /// <summary>
    /// Behaves the same as AddChild with zeroPos false: the child keeps its world position,
    /// rotation and scale.
    /// </summary>
    public static void AddChildWithoutChangePos(Transform parent, Transform child)
    {
        child.SetParent(parent);
    }
    public static void CopyToClipboard(string content) {
        // TextEditor is the IMGUI text widget; selecting all of its text and calling Copy writes
        // the content to the system clipboard.
        var textEditor = new TextEditor();
        textEditor.text = new GUIContent(content).text;
        textEditor.SelectAll();
        textEditor.Copy();
    }

    // 必须将nd本身挂节点，因为有时可能是喷射修改了它的参数；
    public static void ParseInjectNode(Transform parent, Transform nd, string name)
    {
        // nd is renamed only when parent has a LuaScript; without one, nothing happens and nd
        // keeps its old name.
        LuaScript scp = parent.GetComponent<LuaScript>();
        if (scp != null)
        {
            nd.gameObject.name = name;
            scp.ParseInjectNode(nd);
        }
    }

    /// <summary>
    /// Returns 0 when obj has no Canvas, so a caller cannot tell a missing Canvas from a real
    /// sorting order of 0.
    /// </summary>
    public static int GetCanvasSortId(GameObject obj)
    {
        Canvas cvs = Util.GetComponent<Canvas>(obj);
        if (cvs == null)
        {
            return 0;
        }
        return cvs.sortingOrder;
    }

    public static void SetCanvasSortId(GameObject obj, int id)
    {
        Canvas cvs = Util.GetComponent<Canvas>(obj);
        if (cvs == null)
        {
            return;
        }
        cvs.sortingOrder = id;
    }

    /// <summary>
    /// GameObject.Find matches only active objects and takes the first one with that name; Destroy
    /// runs at the end of the frame, so the object is still found until then.
    /// </summary>
    public static void DestroyGameObject(string name)
    {
        GameObject go = GameObject.Find(name);
        if (go)
        {
            GameObject.Destroy(go);
        }
    }

    public static void DestroyGameObject(GameObject go)
    {
        if (go != null)
        {
            GameObject.Destroy(go);
        }
    }

    /// <summary>
    /// Children are first copied into an array so the destroy loop works from a fixed list. Destroy
    /// is deferred to the end of the frame, so childCount still counts these children until then.
    /// </summary>
    public static void DestroyAllChildren(Transform trans)
    {
        int count = trans.childCount;
        Transform[] arr = new Transform[count];

        for (int i = 0; i < count; i++)
        {
            arr[i] = trans.GetChild(i);
        }

        for (int i = 0; i < count; i++)
        {
            GameObject.Destroy(arr[i].gameObject);
        }

        arr = null;
    }

    /// <summary>
    /// 查找子对象
    /// </summary>
    /// <param name="goParent"></param>
    /// <param name="childName"></param>
    /// <returns></returns>
    public static Transform FindTheChild(GameObject goParent, string childName)
    {
        Transform findMyChild = goParent.transform.Find(childName);
        if (findMyChild == null)
        {
            foreach (Transform child in goParent.transform)
            {
                findMyChild = FindTheChild(child.gameObject, childName);
                if (findMyChild != null)
                    return findMyChild;

            }
        }
        return findMyChild;
    }

    /// <summary>
    /// Unity's GetChild throws when id is negative or not less than childCount; no range check is
    /// made here.
    /// </summary>
    public static Transform GetChildById(Transform trans, int id)
    {
        return trans.GetChild(id);
    }

    public static Transform GetChild(Transform trans, string name)
    {
        if (trans == null)
        {
            return null;
        }
        return trans.Find(name);
    }

    /// <summary>
    /// Unity overloads == for its objects, so a Transform that has been destroyed compares equal to
    /// null here and counts as not existing.
    /// </summary>
    public static bool CheckExist(Transform trans)
    {
        if (trans == null)
        {
            return false;
        }
        if(trans.gameObject == null)
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The parameter is typed object, so == is a plain reference comparison and skips Unity's
    /// override; a destroyed Unity object that is still referenced returns true.
    /// </summary>
    public static bool CheckObjExist(object obj)
    {
        if(obj == null)
        {
            return false;
        }
        return true;
    }

    public static void EnableRaycastTag(Transform trans,bool enable)
    {
        // Only an Image on this exact Transform is changed; children and other Graphic types are
        // left alone.
        UnityEngine.UI.Image img = trans.GetComponent<UnityEngine.UI.Image>();
        if (img)
        {
            img.raycastTarget = enable;
        }
    }

    /// <summary>
    /// The prefab is instantiated at the world origin with no parent and then activated, so a
    /// prefab stored inactive still shows up.
    /// </summary>
    public static GameObject CreateGameObject(string pack, string file)
    {
        var cell = ResMgr.Instance.GetAsset(pack, file, "prefab");
        GameObject obj = GameObject.Instantiate(cell, Vector3.zero, Quaternion.identity) as GameObject;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// 克隆一个节点
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static Transform Clone(Transform obj , Transform parent)
    {
        // The copy is activated even when the source is inactive. If a parent is given, AddChild
        // resets its local position, rotation and scale; with a null parent it stays at the scene
        // root at the world origin.
        GameObject cell = obj.gameObject;
        GameObject go = GameObject.Instantiate(cell, Vector3.zero, Quaternion.identity);
        go.SetActive(true);
        if(parent != null)
        {
            AddChild(parent, go.transform);
        }
        return go.transform;
    }
    #endregion

    #region Transform API
    public static void SetPosition(Transform nd, Vector3 pos)
    {
        nd.position = pos;
    }

    public static void SetLocalPosition(Transform nd, Vector3 pos)
    {
        nd.localPosition = pos;
    }

    /// <summary>
    /// The Vector3 is implicitly converted to the Vector2 anchoredPosition, so z is dropped; a
    /// Transform that is not a RectTransform is ignored.
    /// </summary>
    public static void SetAnchorPosition(Transform nd, Vector3 pos)
    {
        RectTransform rtf = nd as RectTransform;
        if (rtf)
        {
            rtf.anchoredPosition = pos;
        }
    }

    /// <summary>
    /// Changes only the Renderer on this Transform; child renderers keep their own sortingOrder.
    /// </summary>
    public static void SetOrderLayer(Transform trans,int layer)
    {
        if (trans == null)
            return;
        Renderer rer = trans.GetComponent<Renderer>();
        if (rer != null)
        {
            rer.sortingOrder = layer;
        }
    }

    public static void SetOrderLayerName(Transform trans, string name)
    {
        if (trans == null)
            return;
        Renderer rer = trans.GetComponent<Renderer>();
        if (rer != null)
        {
            rer.sortingLayerName = name;
        }
    }

    public static CanvasGroup GetCanvasGroup(GameObject obj)
    {
        return obj.GetComponent<CanvasGroup>();
    }

    /// <summary>
    /// RemoveAllListeners clears the listeners added from code, so repeated calls keep at most one
    /// runtime click listener on the button.
    /// </summary>
    public static void RegOnClick(Transform obj, UnityAction act)
    {
        UnityEngine.UI.Button btn = obj.GetComponent<UnityEngine.UI.Button>();
        if (btn != null)
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                act();
            });
        }
    }

    public static void SetBtnText(UnityEngine.UI.Button btn, string str)
    {
        // The label must be a direct child named exactly "Font" that carries a UI Text; the call
        // does nothing when no such child is found.
        Transform font = btn.transform.Find("Font");
        if (font)
        {
            font.GetComponent<UnityEngine.UI.Text>().text = str;
        }
    }
    /// <summary>
    /// Checks Controller, then DragBhv, then Button, and changes only the first one found; a Button
    /// next to a Controller is not touched.
    /// </summary>
    public static void SetOptEnable(Transform trans, bool enable)
    {
        Controller con = trans.GetComponent<Controller>();
        if (con)
        {
            con.SetActive(enable);
            return;
        }
        DragBhv db = trans.GetComponent<DragBhv>();
        if (db)
        {
            db.SetActive(enable);
            return;
        }
        UnityEngine.UI.Button bhv = trans.GetComponent<UnityEngine.UI.Button>();
        if (bhv)
        {
            bhv.enabled = enable;
            return;
        }
    }

    /// <summary>
    /// Controller takes priority over DragBhv; a Transform with neither is ignored.
    /// </summary>
    public static void SetDragEnable(Transform trans, bool enable)
    {
        Controller con = trans.GetComponent<Controller>();
        if (con)
        {
            con.SetDragEnable(enable);
            return;
        }
        DragBhv db = trans.GetComponent<DragBhv>();
        if (db)
        {
            db.SetDragEnable(enable);
            return;
        }
    }

    /// <summary>
    /// Only a Controller can take a tag-based trigger; on any other Transform the call does
    /// nothing.
    /// </summary>
    public static void SetTriggerAreaWithTag(Transform trans, string tagName, UnityActionEx act,bool once = false)
    {
        Controller con = trans.GetComponent<Controller>();
        if (con)
        {
            con.SetTriggerAreaWithTag(tagName, act, once);
            return;
        }
    }

    /// <summary>
    /// Controller takes priority. The DragBhv path gets tgTrans cast to RectTransform, which is
    /// null for a plain Transform, and once is not passed to it.
    /// </summary>
    public static void SetTriggerArea(Transform trans, Transform tgTrans, UnityAction act,bool once = false)
    {
        Controller con = trans.GetComponent<Controller>();
        if (con)
        {
            con.SetTriggerArea(tgTrans, act, once);
            return;
        }
        DragBhv db = trans.GetComponent<DragBhv>();
        if (db)
        {
            db.SetTriggerArea(tgTrans as RectTransform, act);
            return;
        }
    }

    /// <summary>
    /// The Transform is enabled first, so registering an event also turns its input on. A
    /// Controller accepts any opt name. A bare Button is wired only for "PointClick": each click
    /// plays the shared click sound, then runs act, and with once every listener is removed after
    /// the first click.
    /// </summary>
    public static void SetOptEvent(Transform trans,string opt,UnityAction act,bool once = false)
    {
        SetOptEnable(trans,true);
        Controller con = trans.GetComponent<Controller>();
        if (con)
        {
            con.SetOptEvent(opt, act, once);
            return;
        }
        UnityEngine.UI.Button btn = trans.GetComponent<UnityEngine.UI.Button>();
        if (btn && opt == "PointClick")
        {
            btn.onClick.RemoveAllListeners();
            btn.onClick.AddListener(() =>
            {
                PlaySound("Hall/Sound/Com", "ui_click",false, null);
                if (act != null) act();
                if (once)
                {
                    btn.onClick.RemoveAllListeners();
                }
            });
            return;
        }
    }

    /// <summary>
    /// Only Collider2D and BoxCollider are switched; other 3D collider types are left as they are,
    /// unlike SetColliderEnable.
    /// </summary>
    public static void EnableCollider(Transform trans, bool enable)
    {
        Collider2D c2d   =   trans.GetComponent<Collider2D>();
        if (c2d != null)
        {
            c2d.enabled = enable;
        }
        BoxCollider collider = trans.GetComponent<BoxCollider>();
        if(collider != null)
        {
            collider.enabled = enable;
        }
    }
    #endregion

    #region Object Pool API
    /// <summary>
    /// The int returned comes straight from ObjectPoolManager.New, and this helper gives it no
    /// meaning of its own.
    /// </summary>
    public static int ObjectPoolCreate(Transform prefab,int count = 1)
    {
        return DDOLSingleton<ObjectPoolManager>.Instance.New(prefab, count);
    }

    public static Transform ObjectPoolSpawn(Transform prefab, Transform parent)
    {
        return DDOLSingleton<ObjectPoolManager>.Instance.Spawn(prefab, parent);
    }

    /// <summary>
    /// 回收对象
    /// </summary>
    /// <param name="obj"></param>
    public static void ObjectPoolUnSpawn(Transform obj)
    {
        DDOLSingleton<ObjectPoolManager>.Instance.Unspawn(obj);
    }

    public static void ObjectPoolUnSpawnChildren(Transform parent)
    {
        DDOLSingleton<ObjectPoolManager>.Instance.UnspawnChildren(parent);
    }

    public static void ObjectPoolClearAll()
    {
        DDOLSingleton<ObjectPoolManager>.Instance.ClearAll();
    }
    #endregion

    #region Scroll API
    public static Transform GetScrollContent(UnityEngine.UI.ScrollRect rect)
    {
        return rect.content;
    }

    #endregion

    #region Text API
    /// <summary>
    /// A null or empty child name means the Text is read from trans itself; otherwise child is a
    /// Find path below trans.
    /// </summary>
    public static void SetText(Transform trans,string child, string txt )
    {
        if(child != null && child.Length > 0)
        {
            trans = trans.Find(child);
        }
        UnityEngine.UI.Text text = trans.GetComponent<UnityEngine.UI.Text>();
        text.text = txt;
    }
    #endregion
    #region Anim API
    /// <summary>
    /// 设置反向
    /// </summary>
    /// <param name="trans"></param>
    public static void SetFlipX(Transform trans)
    {
        // Negating x mirrors the object, and calling this twice restores the original scale.
        trans.localScale = new Vector3(-1 * trans.localScale.x, trans.localScale.y, trans.localScale.z);
    }

    public static float GetTime()
    {
        // Time.time is scaled time, so it stops advancing while SetTimeScale has set the scale to
        // 0.
        return Time.time;
    }
    public static void DelayCall(float time, UnityAction act)
    {
        RunEnv.Instance.DelayCall(time, act);
    }

    /// <summary>
    /// 播放动画
    /// </summary>
    /// <param name="name"></param>
    /// <param name="act"></param>
    /// <param name="loop"></param>
    public static void PlayAnim(Transform trans, string name, UnityAction act, bool loop = false)
    {
        Animation anim = trans.GetComponent<Animation>();
        if (anim != null)
        {
            anim.Play(name);
            if(act != null)
            {
                AnimationClip clip = anim.GetClip(name);
                if (loop)
                {
                    // The wrap mode is set only when act is given, so a looping call without a
                    // callback keeps the clip's current wrap mode.
                    clip.wrapMode = WrapMode.Loop;
                }
                DelayCall(clip.length, act);
            }
        }
    }
    #endregion

    /// <summary>
    /// The bone's WorldX and WorldY are in skeleton space, so after parenting obj to the spine with
    /// worldPositionStays false they serve as its local position. This is a one-time placement and
    /// does not follow later bone movement.
    /// </summary>
    public static void AddObj2Bone(Transform spine, Transform obj, string name)
    {
        if(spine == null)
        {
            return;
        }
        var skeletonAnimation = spine.GetComponent<Spine.Unity.SkeletonAnimation>();
        if(skeletonAnimation!=null)
        {
            var bon = skeletonAnimation.skeleton.FindBone(name);
            if(bon != null && obj != null)
            {
                obj.SetParent(spine, false);
                obj.localPosition = new Vector3(bon.WorldX, bon.WorldY, 0);
            }
        }
    }

    #region Spine
    /// <summary>
    /// 设置skeletonAnimation默认的皮肤
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="skin"></param>
    public static void SetSkin(Transform trans,string skin)
    {
        if(trans == null)
        {
            return;
        }
        // A SkeletonGraphic is rebuilt by setting its initial skin and calling Initialize(true); a
        // SkeletonAnimation instead has its skin set directly on the live skeleton.
        // SkeletonGraphic is checked first.
        Spine.Unity.SkeletonGraphic spGra = trans.GetComponent<Spine.Unity.SkeletonGraphic>();
        if (spGra != null)
        {
            spGra.initialSkinName = skin;
            spGra.Initialize(true);
            return;
        }
        Spine.Unity.SkeletonAnimation spAni = trans.GetComponent<Spine.Unity.SkeletonAnimation>();
        if (spAni != null)
        {
            spAni.skeleton.SetSkin(skin);
            return;
        }
    }
    /// <summary>
    /// 设置skeletonAnimation某个插槽的皮肤
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="slotName"></param>
    public static void SetSlotSkin(Transform trans,string slotName,Transform texMgr,int id)
    {
        if(trans == null)
        {
            return;
        }
        // Needs a SpineSlotSkin on trans and a SceneResMgr on texMgr; id is checked only against
        // the top of texList.
        SpineSlotSkin ssk = trans.GetComponent<SpineSlotSkin>();
        if(ssk == null)
        {
            return;
        }
        SceneResMgr texs = texMgr.GetComponent<SceneResMgr>();
        if(texs == null)
        {
            Debug.Log("SetSlotSkin Has No SceneResMgr Component");
            return;
        }
        if(id >= texs.texList.Count)
        {
            Debug.Log("SetSprFromMgr sprList out of range");
            return;
        }
        if (ssk != null)
        {
            ssk.Change(slotName, texs.texList[id]);
            return;
        }
    }
    public static void SetSlotShow(Transform trans, string slotName, bool isShow)
    {
        if (trans == null)
        {
            return;
        }       
        Spine.Unity.SkeletonAnimation spAni = trans.GetComponent<Spine.Unity.SkeletonAnimation>();
        if (spAni != null)
        {
            Spine.Slot slot = spAni.skeleton.FindSlot(slotName);
            if(slot != null)
            {
                // Only the alpha changes, 1 to show and 0 to hide, so the slot keeps its RGB tint.
                var color = Spine.Unity.SkeletonExtensions.GetColor(slot);
                color.a = isShow ? 1 : 0;
                Spine.Unity.SkeletonExtensions.SetColor(slot, color);
            }
            return;
        }
    }

    /// <summary>
    /// 设置skeletonAnimation的速度
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="val"></param>
    public static void SetSpineSpeed(Transform trans, float val)
    {
        if (trans == null)
        {
            return;
        }
        // SkeletonAnimation takes priority over SkeletonGraphic; 1 is normal speed and 0 freezes
        // the animation.
        Spine.Unity.SkeletonAnimation spAni = trans.GetComponent<Spine.Unity.SkeletonAnimation>();
        if (spAni != null)
        {
            spAni.timeScale = val;
            return;
        }
        Spine.Unity.SkeletonGraphic spGrap = trans.GetComponent<Spine.Unity.SkeletonGraphic>();
        if(spGrap != null)
        {
            spGrap.timeScale = val;
        }
    }

    /// <summary>
    /// 播放sp动画，原生播放接口
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="name"></param>
    /// <param name="loop"></param>
    /// <param name="act"></param>
    /// <param name="track"></param>
    public static void PlaySpineWithTrack(Transform trans, string name, bool loop = false, UnityAction act = null, int track = 0)
    {
        // Forwards to the Spine overload of PlayAnim; note its order of arguments, with loop
        // before act.
        PlayAnim(trans, name, loop, act, track);
    }

    public static Spine.AnimationState GetAnimState(Transform trans)
    {
        if(trans == null)
        {
            return null;
        }
        // SkeletonAnimation is preferred over SkeletonGraphic, and null is returned when trans has
        // neither.
        Spine.Unity.SkeletonAnimation spAni = trans.GetComponent<Spine.Unity.SkeletonAnimation>();
        if (spAni != null)
        {
            return spAni.AnimationState;
        }
        Spine.Unity.SkeletonGraphic gra = trans.GetComponent<Spine.Unity.SkeletonGraphic>();
        if (gra != null)
        {
            return gra.AnimationState;
        }
        return null;
    }
    /// <summary>
    /// 播放动画，spine播放动画接口
    /// </summary>
    /// <param name="name"></param>
    /// <param name="act"></param>
    /// <param name="loop"></param>
    public static void PlayAnim(Transform trans, string name, bool loop = false, UnityAction act = null, int track = 0)
    {
        if (trans == null)
        {
            return;
        }
        Spine.AnimationState ani = GetAnimState(trans);
        if (ani != null)
        {
            // Setting an empty animation with mix duration 0 first clears the track, so the new
            // animation starts at once instead of blending from the previous one.
            ani.SetEmptyAnimation(track, 0);
            ani.SetAnimation(track, name, loop);
            if (act != null)
            {
                // The callback is a timer of one animation length, AnimationEnd of the new entry,
                // not a completion event. For a looping 1.5-second animation, act runs once, 1.5
                // seconds later.
                DelayCall(ani.Tracks.Items[track].AnimationEnd, act);
            }
            return;
        }
        Animation anim = trans.GetComponent<Animation>();
        if(anim != null)
        {
            // The third argument is a UnityAction, so this call binds to the legacy Animation
            // overload and does not recurse.
            PlayAnim(trans, name, act, loop);
            return;
        }
    }
    /// <summary>
    /// 追加动画，播放完当前动画后执行下一个
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="name"></param>
    /// <param name="act"></param>
    /// <param name="loop"></param>
    /// <param name="isReset"></param>
    public static void PlayAnimAppend(Transform trans, string name,float delay = 0, int loop = 0, UnityActionEx act = null, bool isReset = true)
    {
        try
        {
            Spine.AnimationState ani = GetAnimState(trans);
            if (ani != null)
            {
                Spine.TrackEntry et;
                if (loop > 0)
                {
                    for (int i = 0; i < loop; i++)
                    {
                        if (isReset && i == 0)
                        {
                            et = ani.SetAnimation(0, name, false);
                        }
                        else
                        {
                            et = ani.AddAnimation(0, name, false, delay);
                        }
                        if (act != null)
                            et.Complete += (entry) => act(trans);
                    }
                }
                else
                {
                    if (isReset )
                    {
                        et = ani.SetAnimation(0, name, loop<0);
                    }
                    else
                    {
                        et = ani.AddAnimation(0, name, loop<0, delay);
                    }
                    if (act != null)
                        et.Complete += (entry) => act(trans);
                }
            }
        }
        catch (Exception ex)
        {
            // On any error act is still called once, so a caller waiting on the callback is not
            // left waiting.
            Debug.LogError("Play Spine Anim Error "+trans.name+"."+name+"  Error:" + ex.Message);
            if (act != null) act(trans);
            return;
        }
    }

    /// <summary>
    /// 清除所有动画序列
    /// </summary>
    /// <param name="trans"></param>
    public static void ClearAnimSeq(Transform trans)
    {
        // Clears track 0 at once with no mix; the queues in AnimSeqMgr and LuaAnimSeqMgr are not
        // affected.
        Spine.AnimationState ani = GetAnimState(trans);
        if (ani != null)
        {
            ani.SetEmptyAnimation(0, 0);
        }
    }

    /// <summary>
    /// Animation queues keyed by Transform.GetHashCode. A null value means the queue has drained,
    /// and the head entry's running flag shows a clip is playing.
    /// </summary>
    public static Dictionary<int, AnimSeqArg> AnimSeqMgr = new Dictionary<int, AnimSeqArg>();
    public static Dictionary<int, LuaAnimSeqArg> LuaAnimSeqMgr = new Dictionary<int, LuaAnimSeqArg>();

    /// <summary>
    /// Only the lists are emptied. A clip already playing still finishes and its callback still
    /// runs; the PlayAnimOne call after it then finds an empty list and stores null.
    /// </summary>
    public static void ClearAnimSeqXX(Transform trans)
    {
        int hash = trans.GetHashCode();
        if (AnimSeqMgr.ContainsKey(hash) && AnimSeqMgr[hash] != null)
        {
            AnimSeqMgr[hash].List.Clear();
        }

        if (LuaAnimSeqMgr.ContainsKey(hash) && LuaAnimSeqMgr[hash] != null)
        {
            LuaAnimSeqMgr[hash].List.Clear();
        }
    }


    /// <summary>
    /// A loop below 1 queues one entry played in looping mode, and the queue moves on after one
    /// animation length. Otherwise loop entries are queued with the delay only on the first and act
    /// only on the last; for example loop 3 and delay 0.5 queue (0.5, none), (0, none), (0, act).
    /// </summary>
    public static void PlayAnimAppendXX(Transform trans, string name, float delay = 0, int loop = 0, UnityActionEx act = null)
    {
        AnimSeqArg Arg = null;
        int hash = trans.GetHashCode();
        if (AnimSeqMgr.ContainsKey(hash))
        {
            Arg = AnimSeqMgr[hash];
        }
        if(Arg == null)
        {
            Arg = new AnimSeqArg(trans);
            AnimSeqMgr[hash] = Arg;
        } 
        // A looping entry still advances the queue, because PlayAnim's callback fires after one
        // cycle.
        if( loop < 1)
        {
            Arg.List.Add(new AnimData(name, delay, true, act));
        }
        for (int i = 0; i < loop; i++)
        {
            UnityActionEx action = act;
            float de = delay;
            if (i < loop - 1)
            {
                action = null;
            }
            if(i >0 )
            {
                de = 0;
            }
            Arg.List.Add(new AnimData(name, de, false, action));
        }
        // If the head entry is running, a clip is playing and its completion callback will start
        // the new entries, so starting again here would play two at once.
        if (Arg.List.Count > 0 && Arg.List[0].running)
        {
            return;
        }
        PlayAnimOne(trans);
    }

    /// <summary>
    /// 处理动画队列
    /// </summary>
    /// <param name="trans"></param>
    public static void PlayAnimOne(Transform trans)
    {
        if(trans == null)
        {
            List<int> cls = new List<int>();
            foreach(var kv in AnimSeqMgr)
            {
                if(kv.Value == null)
                {
                    cls.Add(kv.Key);
                    continue;
                }
                // Unity's == treats a destroyed Transform as null, so queues left by destroyed
                // objects are caught here.
                if(kv.Value.Trans == null)
                {
                    kv.Value.List.Clear();
                    kv.Value.List = null;
                    cls.Add(kv.Key);
                    continue;
                }
            }
            for(int i =0; i < cls.Count;i++)
            {
                AnimSeqMgr.Remove(cls[i]);
            }
            return;
        }
        // Otherwise the queue is advanced. If the head entry is marked running it has just
        // finished and is removed; then the new head is marked running and played after its delay.
        // Its callback runs act and calls back in, so the queue drains one entry per clip.
        int hash = trans.GetHashCode();
        if (!AnimSeqMgr.ContainsKey(hash))
        {
            return;
        }

        AnimSeqArg arg = AnimSeqMgr[hash];
        if (arg == null || arg.List == null)
            return;
        if (arg.List.Count == 0)
        {
            // An empty queue is stored as null rather than removed, so the key stays until the
            // cleanup pass and PlayAnimAppendXX then creates a fresh queue.
            AnimSeqMgr[hash] = null;
            return;
        }
        AnimData adata = arg.List[0];
        if (adata.running)
        {
            arg.List.RemoveAt(0);
        }
        if (arg.List.Count == 0)
        {
            AnimSeqMgr[hash] = null;
            return;
        }
        adata = arg.List[0];
        if (adata != null && !adata.running)
        {
            // The entry is marked running before the delay starts, so appends made during the
            // delay are queued behind it and do not start it again.
            adata.running = true;
            DelayCall(adata.delay, () =>
            {
                PlayAnim(trans, adata.name, adata.loop, () =>
                 {
                     if (adata.act != null)
                     {
                         adata.act(trans);
                     }
                     PlayAnimOne(trans);
                 });
            });
        }
    }

    /// <summary>
    /// Works like PlayAnimAppendXX, except that its callbacks also receive target. They get the
    /// target passed when playback was started; an append made while a clip is running returns
    /// early and its target is not used.
    /// </summary>
    public static void PlayLuaAnimAppend(Transform trans, string name,float delay = 0, int loop = 0, UnityActionExWithTar act = null,object target = null)
    {
        LuaAnimSeqArg Arg = null;
        int hash = trans.GetHashCode();
        if (LuaAnimSeqMgr.ContainsKey(hash))
        {
            Arg = LuaAnimSeqMgr[hash];
        }
        if (Arg == null)
        {
            Arg = new LuaAnimSeqArg(target,trans);
            LuaAnimSeqMgr[hash] = Arg;
        }
        if (loop < 1)
        {
            Arg.List.Add(new LuaAnimData(name, delay, true, act));
        }
        for (int i = 0;i< loop;i++)
        {
            UnityActionExWithTar action = act;
            float de = delay;
            if(i < loop -1)
            {
                action = null;
            }
            if(i >0)
            {
                de = 0;
            }
            Arg.List.Add(new LuaAnimData(name, de, false, action));
        }
        if (Arg.List.Count > 0 && Arg.List[0].running)
        {
            return;
        }
        PlayLuaAnimOne(trans, target);
    }

    /// <summary>
    /// Does the same cleanup and one-entry-per-clip advance as PlayAnimOne, using LuaAnimSeqMgr,
    /// and passes target into each entry's callback.
    /// </summary>
    public static void PlayLuaAnimOne(Transform trans,object target = null)
    {
        if (trans == null)
        {
            List<int> cls = new List<int>();
            foreach (var kv in LuaAnimSeqMgr)
            {
                if (kv.Value == null)
                {
                    cls.Add(kv.Key);
                    continue;
                }
                if (kv.Value.Trans == null)
                {
                    kv.Value.List.Clear();
                    kv.Value.List = null;
                    cls.Add(kv.Key);
                    continue;
                }
            }
            for (int i = 0; i < cls.Count; i++)
            {
                LuaAnimSeqMgr.Remove(cls[i]);
            }
            return;
        }
        int hash = trans.GetHashCode();
        if (!LuaAnimSeqMgr.ContainsKey(hash))
        {
            return;
        }
        LuaAnimSeqArg arg = LuaAnimSeqMgr[hash];
        if (arg == null || arg.List == null)
            return;
        if (arg.List.Count == 0)
        {
            LuaAnimSeqMgr[hash] = null;
            return;
        }
        LuaAnimData adata = arg.List[0];
        if (adata.running)
        {
            arg.List.RemoveAt(0);
        }
        if (arg.List.Count == 0)
        {
            LuaAnimSeqMgr[hash] = null;
            return;
        }
        adata = arg.List[0];
        if(adata != null && !adata.running)
        {
            // Marked running before the delay, so a PlayLuaAnimAppend call during the delay only
            // adds entries.
            adata.running = true;
            DelayCall(adata.delay, () =>
            {
                PlayAnim(trans, adata.name, adata.loop, () =>
                {
                    if (adata.act != null)
                    {
                        adata.act(target, trans);
                    }
                    PlayLuaAnimOne(trans,target);
                });
            });
        }
    }
    #endregion
    #region Audio API
    public static void PlayMusic(string pack, string name,float val)
    {
        DDOLSingleton<AudioManager>.Instance.PlayMusic(pack, name, val);
    }
    /// <summary>
    /// 播放音效
    /// </summary>
    /// <param name="name"></param>
    /// <param name="loop"></param>
    /// <param name="act"></param>
    /// <param name="val"></param>
    /// <param name="channel"></param>
    public static void PlaySound(string pack, string name, bool loop = false, UnityAction act = null, float val = 1,int channel = -1)
    {
        DDOLSingleton<AudioManager>.Instance.PlaySoundEff2D(pack, name, loop, act,val,channel);
    }

    public static string StopBGM()
    {
        return DDOLSingleton<AudioManager>.Instance.StopMusic();
    }

    public static void StopSound(string pack, string name)
    {
        // The sound key is pack and name joined with no separator, so "Hall/Sound/Com" and
        // "ui_click" give "Hall/Sound/Comui_click".
        DDOLSingleton<AudioManager>.Instance.StopSoundEff(pack + name);
    }

    public static void StopAllSounds()
    {
        DDOLSingleton<AudioManager>.Instance.StopAllSoudEff();
    }
    #endregion

    #region Resource API

    public static void FreeScene()
    {
        // UnloadUnusedAssets starts an asynchronous unload and returns at once, so the GC.Collect
        // that follows runs before that unload has finished.
        Resources.UnloadUnusedAssets();
        GC.Collect();
    }
    /// <summary>
    /// A negative id hides the target child and leaves its sprite unchanged. An id past the end of
    /// sprList only logs and returns, without changing visibility. A valid id shows the child and
    /// sets the sprite on both SpriteRenderer and Image.
    /// </summary>
    public static void SetSprite(Transform mgr, Transform btn, string name, int id)
    {
        SceneResMgr texs = mgr.GetComponent<SceneResMgr>();
        if (texs == null)
        {
            Debug.Log("SetSprFromMgr Has No SceneResMgr Component");
            return;
        }
        if (id >= texs.sprList.Count)
        {
            Debug.Log("SetSprFromMgr sprList out of range");
            return;
        }

        Transform child = btn;
        if (name != null && name.Length > 0)
        {
            child = child.Find(name);
        }
        if (child == null)
        {
            Debug.Log("SetSprFromMgr No Find Child" + name);
            return;
        }
        child.gameObject.SetActive(id >= 0);
        SpriteRenderer rer = child.GetComponent<SpriteRenderer>();
        if (rer != null && id >= 0)
        {
            rer.sprite = texs.sprList[id];
        }
        UnityEngine.UI.Image img = child.GetComponent<UnityEngine.UI.Image>();
        if (img != null && id >= 0)
        {
            img.sprite = texs.sprList[id];
            // The Image is resized to the new sprite's pixel size, so layout sizes follow the
            // sprite.
            img.SetNativeSize();
        }
    }

    public static void SetMaterial(Transform trans, Transform sample)
    {
        SpriteRenderer rerTrans = trans.GetComponent<SpriteRenderer>();
        SpriteRenderer rerSample = sample.GetComponent<SpriteRenderer>();
        if(rerTrans != null && rerSample != null)
        {
            // Reading Renderer.material gives sample its own material instance, and trans is then
            // given that same instance, so changes to it affect both renderers.
            rerTrans.material = rerSample.material;
        }
    }

    public static void PlayParticle(Transform trans, bool play = true)
    {
        // play true starts the ParticleSystem on this Transform and false stops it.
        ParticleSystem ps = trans.GetComponent<ParticleSystem>();
        if (play)
        {
            ps.Play();
        }
        else
        {
            ps.Stop();
        }
    }

    /// <summary>
    /// Walks up from trans itself and stops at the nearest Transform with a Canvas, so a nested
    /// canvas is returned before the topmost one. Returns null when there is no Canvas on the way
    /// up.
    /// </summary>
    public static RectTransform GetRootUiRecTransform(Transform trans)
    {
        RectTransform rtf = null;
        Transform temp = trans;
        do {
            if(temp.GetComponent<Canvas>())
            {
                rtf = temp.GetComponent<RectTransform>();
                break;
            }
            temp = temp.parent;
        } while (temp != null);
        return rtf;
    }

    /// <summary>
    /// 布局网格使得可以显示多少个
    /// </summary>
    /// <param name="ts"></param>
    /// <param name="count"></param>
    public static void InitGridLayout(Transform ts, int count)
    {
        for (int i = 0; i < ts.childCount; i++)
        {
            Transform child = ts.GetChild(i);
            child.gameObject.SetActive(i < count);
            DestroyAllChildren(child);
        }
        RectTransform rtf = ts as RectTransform;
        UnityEngine.UI.GridLayoutGroup lg = ts.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        if (lg && rtf)
        {
            // sizeDelta.x equals the real width only when the anchors do not stretch horizontally.
            float width = rtf.sizeDelta.x;
            lg.cellSize = new Vector2(width / count, lg.cellSize.y);
        }
    }


    /// <summary>
    /// A CatcherController and a ChaseBhv on the same Transform are both given the target; act and
    /// addId go only to CatcherController.
    /// </summary>
    public static void SetTagetTrans(Transform trans, Transform tag,UnityAction act = null, int addId = 0)
    {
        CatcherController cc = trans.GetComponent<CatcherController>();
        if (cc)
        {
            cc.SetTarget(tag, act, addId);
        }
        ChaseBhv cb = trans.GetComponent<ChaseBhv>();
        if(cb)
        {
            cb.Target = tag;
        }
        
    }

    public static void ClearAttachTrans(Transform trans, int addId )
    {
        CatcherController cc = trans.GetComponent<CatcherController>();
        if (cc)
        {
            cc.ClearAttack(addId);
        }
    }
	/// <summary>
	/// If the panel has both ScribbleDrawBhv and DrawPanel, both are activated with the same
	/// arguments.
	/// </summary>
	public static void ActiveDrawPanel(
        Transform panel,
        Transform tag, 
        UnityAction win, 
        UnityActionEx step,
        UnityAction wrong,
        UnityAction preWin, 
        float flyTime) {
            ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
            if (sdb)
            {
                sdb.ActiveDraw(tag, win, step, wrong, preWin, flyTime);
            }
            DrawPanel dpl = panel.GetComponent<DrawPanel>();
            if (dpl)
            {
                dpl.ActiveDraw(tag, win, step, wrong, preWin, flyTime);
            }
    }

    /// <summary>
    /// ScribbleDrawBhv takes the mode number as is, while DrawPanel only gets a flag that is true
    /// when mode is 3.
    /// </summary>
    public static void SetDrawPanelMode(Transform panel, int mode = 0)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.SetDrawMode(mode);
        }
        DrawPanel dpl = panel.GetComponent<DrawPanel>();
        if (dpl)
        {
            dpl.SetDrawLineMode(mode == 3);
        }
    }

    public static void DrawActiveNextWay(Transform panel)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.GotoNextWay();
        }
    }

    public static void SetDrawFingerTip(Transform panel, Transform tip)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.FingerTip = tip;
        }
    }

    public static void ClearPainterCanvas(Transform trans)
    {
        Painter painter = trans.GetComponent<Painter>();
        if (painter != null)
        {
            painter.ClearCanvas();
        }
    }

    public static void SetWinFly(Transform panel, Transform tip, float time)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.StartWinFly(tip, time);
        }
    }

    public static void SetDragCallBack(Transform panel,UnityActionEx start,UnityActionEx end)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.SetDragCallBack(start, end);
        }
    }


    public static void ChangeTexture(Transform panel, int id)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.ChangeTexture(id);
        }
    }


    /// <summary>
    /// Returns 0 when the panel has no ScribbleDrawBhv, which callers cannot tell apart from a real
    /// id of 0.
    /// </summary>
    public static int GetCurWayPointId(Transform panel)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            return sdb.GetCurWayPointId();
        }
        return 0;
    }

    public static int GetCurWayId(Transform panel)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            return sdb.GetCurWayId();
        }
        return 0;
    }


    /// <summary>
    /// DrawPanel is checked before ScribbleDrawBhv, and null comes back when the panel has neither.
    /// </summary>
    public static Transform GetWayPoint(Transform panel,int wid, int pid)
    {
        DrawPanel dpl = panel.GetComponent<DrawPanel>();
        if (dpl)
        {
            return dpl.GetWayPoint(wid, pid);
        }
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            return sdb.GetWayPoint(wid, pid);
        }

        return null;
    }
    public static int GetWayPointCount(Transform panel, int wid)
    {
        DrawPanel dpl = panel.GetComponent<DrawPanel>();
        if (dpl)
        {
            return dpl.GetWayPointCount(wid);
        }
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            return sdb.GetWayPointCount(wid);
        }
        return 0;
    }
    /// <summary>
    /// Only DrawPanel provides an end point; any other panel gives null.
    /// </summary>
    public static Transform GetWayPointEnd(Transform panel, int wid)
    {
        DrawPanel dpl = panel.GetComponent<DrawPanel>();
        if (dpl)
        {
            return dpl.GetWayPointEnd(wid);
        }
        return null;
    }

    public static void ShowDrawTip(Transform panel, bool show = true)
    {
        ScribbleDrawBhv sdb = panel.GetComponent<ScribbleDrawBhv>();
        if (sdb)
        {
            sdb.ShowTip(show);
        }
        DrawPanel dpl = panel.GetComponent<DrawPanel>();
        if (dpl)
        {
            dpl.ShowTip(show);
        }
    }
    public static void GenStart(Transform ts,UnityAction act = null)
    {
        // The object is activated before GenStart, so the component runs on an active GameObject.
        ts.gameObject.SetActive(true);
        GenImgMgr gen = ts.GetComponent<GenImgMgr>();
        if(gen!=null)
        {
            gen.GenStart(act);
        }
    }
    /// <summary>
    /// Covers every Collider and Collider2D on the Transform itself, not only boxes.
    /// </summary>
    public static void SetColliderEnable(Transform trans, bool enable)
    {
        Collider col = trans.GetComponent<Collider>();
        if(col != null)
        {
            col.enabled = enable;
        }
        Collider2D col2 = trans.GetComponent<Collider2D>();
        if (col2 != null)
        {
            col2.enabled = enable;
        }
    }

    public static void ActiveComp(Transform ts,string cname,bool enable)
    {
        // Type.GetType with a plain name finds only types in the calling assembly or mscorlib;
        // types elsewhere need an assembly-qualified name.
        System.Type tp = System.Type.GetType(cname);
        MonoBehaviour mono = (MonoBehaviour)ts.GetComponent(tp);
        if(mono)
        {
            mono.enabled = enable;
        }
    }

    public static void ActiveForce(Transform ts)
    {
        RigidBodyBhv rb = ts.GetComponent<RigidBodyBhv>();
        if (rb != null)
        {
            rb.ActiveForce();
        }
    }


    public static void AddForce(Transform ts,Vector2 vec)
    {
        RigidBodyBhv rb = ts.GetComponent<RigidBodyBhv>();
        if (rb != null)
        {
            rb.AddForce(vec);
        }
    }

    public static void SetRollSpeed(Transform ts, Vector2 vec,float time)
    {
        FlyScrolling fs = ts.GetComponent<FlyScrolling>();
        if (fs != null)
        {
            fs.SetSpeed(vec,time);
        }
    }

    /// <summary>
    /// once defaults to true here and is passed to SetCollectionEvent with name and evt.
    /// </summary>
    public static void RegCollisionEvent(Transform ts,string name, UnityActionEx evt, bool once = true)
    {
        RigidBodyBhv rb = ts.GetComponent<RigidBodyBhv>();
        if (rb != null)
        {
            rb.SetCollectionEvent(name,evt,once);
        }
    }

    public static  void RegScreenCheck(Transform trans,UnityAction enter,UnityAction exit)
    {
        ScreenCheck screenCheck = trans.GetComponent<ScreenCheck>();
        if (screenCheck)
        {
            screenCheck.RegEvent(enter, exit);
        }
    }
    public static void SceneCutLevelFade(UnityAction act, float time)
    {
        LevelLoadFade.FadeAndLoadLevel(act, Color.black, time);
    }

    /// <summary>
    /// 暂时还没有用
    /// </summary>
    /// <param name="trans"></param>
    /// <param name="cam"></param>
    public static void SetTargetCamera(Transform trans, Camera cam)
    {
    }

    /// <summary>
    /// logType 1 logs an error, 2 a warning, and any other value a normal log.
    /// </summary>
    public static void DebugForLua(string log, int logType = 0)
    {
        if (logType == 1)
        {
            Debug.LogError(log);
        }else if (logType == 2)
        {
            Debug.LogWarning(log);
        }
        else
        {
            Debug.Log(log);
        }
    }

    /// <summary>
    /// x and y are viewport coordinates, where (0.5, 0.5) is the screen centre. The Vector2 gives a
    /// z of 0, which for an orthographic camera maps to the plane in view. trans keeps its own z
    /// while DoTw moves it over time seconds.
    /// </summary>
    public static void ChangeViewPos(Transform trans,
        Transform cam,
        float x, 
        float y, 
        float time,
        UnityAction act = null)
    {
        Camera component = cam.GetComponent<Camera>();
        if (component != null)
        {
            Vector2 world = component.ViewportToWorldPoint(new Vector2(x, y));
            Vector3 pos = new Vector3(world.x, world.y, trans.position.z);
            DoTw.DoMove(trans, pos,time,act);
        }
        else
        {
            Debug.LogError("Not find Camera");
        }
    }
        
    #endregion

    public static void GuideForWrite(Transform trans,bool start)
    {
        if(trans != null)
        {
            GuideForWrite guide = trans.GetComponent<GuideForWrite>();
            if(guide !=null)
            {
                // start true starts the guide and false stops it.
                if(start)
                {
                    guide.StartGuide();
                }else
                {
                    guide.StopGuide();
                }
            }
        }
    }

    public static void GuideForWriteConfig(Transform trans,int start,int stop)
    {
        if(trans!=null)
        {
            GuideForWrite guide = trans.GetComponent<GuideForWrite>();
            if (guide != null)
            {
                guide.SetStartStopIndex(start,stop);
            }
        }
    }

    public static void SetActive(Transform trans,bool active)
    {
        if (trans != null)
        {
            trans.gameObject.SetActive(active);
        }
    }

    public static void OpenFlower(Transform trans)
    {
        if(trans!=null)
        {
            OpenFlower open = trans.GetComponent<OpenFlower>();
            if(open!=null)
            {
                open.StartOpenFlower();
            }
        }
    }

    public static void StartShower(Transform trans, Transform cam,bool start = true)
    {
        if(trans!=null)
        {
            ShowerDriver shower = trans.GetComponent<ShowerDriver>();
            if(shower!=null)
            {
                // The Camera is read from cam's components and passed to StartShower as it is.
                shower.StartShower(cam.GetComponent<Camera>(), start);
            }
        }
    }

    public static void ReleaseShower(Transform trans)
    {
        if (trans != null)
        {
            ShowerDriver shower = trans.GetComponent<ShowerDriver>();
            if (shower != null)
            {
                shower.Release();
            }
        }
    }

    public static void SetTakeShowerCallback(Transform trans,UnityAction cb,bool once = true)
    {
        if (trans != null)
        {
            TakeShower takeShower = trans.GetComponent<TakeShower>();
            if (takeShower != null)
            {
                takeShower.SetAction(cb,once);
            }
        }
    }

    public static void EyeFollowObj(Transform eye,Transform target = null)
    {
        if(eye!=null)
        {
            Following following = eye.GetComponent<Following>();
            if(following!=null)
            {
                // Following is switched on before the target is set; a null target is passed on
                // unchanged.
                following.SetFollowActive(true);
                following.SetTargetObj(target);
            }
        }
    }

    public static void SetBoneFollow(Transform eye, bool active = true)
    {
        if (eye != null)
        {
            Following following = eye.GetComponent<Following>();
            if (following != null)
            {
                following.SetFollowActive(active);
            }
        }
    }

    public static void ChangeSpineSkin(Transform trans,string skinName)
    {
        if(trans!=null)
        {
            Spine.Unity.SkeletonAnimation skeletonAnimation = trans.GetComponent<Spine.Unity.SkeletonAnimation>();
            if(skeletonAnimation!=null)
            {
                skeletonAnimation.skeleton.SetSkin(skinName);
            }
        }
    }

    public static void PlayerPrefsSetInt(string key,int i)
    {
        PlayerPrefs.SetInt(key, i);
    }

    public static int PlayerPrefsGetInt(string key)
    {
        // A missing key returns 0, the same value as one that was stored as 0.
        return PlayerPrefs.GetInt(key,0);
    }

    public static void ElasticMove(Transform trans,Transform org,Transform target,UnityAction ua = null)
    {
        if(trans != null)
        {
            ElasticMove elasticMove = trans.GetComponent<ElasticMove>();
            if(elasticMove!=null)
            {
                elasticMove.GoGoGo(org, target,ua);
            }
        }
    }


    public static void CountDown(Transform trans,int seconds,UnityAction ua,bool open = true)
    {
        if (trans != null)
        {
            CountDown countDown = trans.GetComponent<CountDown>();
            if (countDown != null)
            {
                // seconds and ua are passed to StartCountDown; the open flag is not passed on.
                countDown.StartCountDown(seconds,ua);
            }
        }

    }

    public static void SetTextMeshPro(Transform trans,string content)
    {
        if(trans !=null)
        {
            TMPro.TextMeshPro textMeshPro = trans.GetComponent<TMPro.TextMeshPro>();
            if(textMeshPro != null)
            {
                textMeshPro.text = content;
            }
        }
    }

    public static void SetTimeScale(float scale)
    {
        // 0 pauses everything driven by scaled time, including Time.time from GetTime;
        // PlayAnimationUnscaleTime exists for animations that must keep running.
        Time.timeScale = scale;
    }

    public static void PlayAnimationUnscaleTime(Transform trans)
    {
        if (trans != null)
        {
            MakeAniUnscaleTime unscaleTime = trans.GetComponent<MakeAniUnscaleTime>();
            if (unscaleTime != null)
            {
                unscaleTime.Play();
            }
        }
    }


    public static BundleDownloader StartUpdateBundle(Transform trans, string pack, UnityActionEx success, UnityActionEx fail)
    {
        // The BundleDownloader is returned even when it is null, so callers can check whether an
        // update check started.
        BundleDownloader bd = trans.GetComponent<BundleDownloader>();
        if (bd)
        {
			bd.CheckUpdate(pack, success,fail);
        }
        return bd;
    }


    public static string GetUpdateUrl()
    {
        // Returns the static RunEnv.UpdateUrl as it is currently set.
        return RunEnv.UpdateUrl;
    }

    public static void OpenUrl(string url)
    {
        Application.OpenURL(url);
    }
}
