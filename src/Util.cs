/*
 * Static helpers exposed to Lua for MD5 hashing, QR code textures, parenting and cloning objects,
 * clipboard copying, canvas sort order, and finding or attaching components. The component lookups
 * go through FindTheChild, a depth-first search by name, and then GetOrAddComponent, so they add
 * the component when it is missing unless needAdd is false.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using XLua;
using System.IO;
using ZXing;
using ZXing.QrCode;

[LuaCallCSharp(GenFlag.No)]
public static class Util
{
    /// <summary>
    /// Hashes the UTF-8 bytes and builds lowercase hex with each byte padded to two digits, so the
    /// 16-byte digest gives 32 characters.
    /// </summary>
    public static string md5(string source)
    {
        MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
        byte[] data = md5Hasher.ComputeHash(Encoding.UTF8.GetBytes(source));
        md5Hasher.Clear();
        string destString = "";
        for (int i = 0; i < data.Length; i++)
        {
            destString += System.Convert.ToString(data[i], 16).PadLeft(2, '0');
        }
        destString = destString.PadLeft(32, '0');
        return destString;
    }

    /// <summary>
    /// Any failure, such as a missing file, is rethrown as a plain Exception that carries only the
    /// original message.
    /// </summary>
    public static string md5file(string file)
    {
        try
        {
            FileStream fs = new FileStream(file, FileMode.Open, FileAccess.Read);
            System.Security.Cryptography.MD5 md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            byte[] retVal = md5.ComputeHash(fs);
            fs.Close();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            for (int i = 0; i < retVal.Length; i++)
            {
                sb.Append(retVal[i].ToString("x2"));
            }
            return sb.ToString();
        }
        catch (System.Exception ex)
        {
            throw new System.Exception("md5file() fail,error:" + ex.Message);
        }
    }
    //获取二维码
    public static Texture2D GetQRCode(string str,int width,int height)
    {
        // SetPixels32 fills the whole texture from the generated array, and Apply uploads the
        // change.
        Texture2D t = new Texture2D(width, height);
        Color32[] c = GenerateQRCode(str,width,height);
        t.SetPixels32(c);
        t.Apply();
        return t;
    }

    static Color32[] GenerateQRCode(string formatStr,int width,int height)
    {
        // The QR code is encoded as UTF-8 with a one-module margin, sized to the requested width
        // and height.
        QrCodeEncodingOptions options = new QrCodeEncodingOptions
        {
            CharacterSet = "UTF-8",
            Width = width,
            Height = height,
            Margin = 1
        };

        // Encoding format
        BarcodeWriter writer = new BarcodeWriter();
        writer.Format = BarcodeFormat.QR_CODE;
        writer.Options = options;

        // Get Color32 Array
        return writer.Write(formatStr);
    }

    public static void AddChild(Transform parentTrs, Transform childTrs)
    {
        // Passing false for worldPositionStays and then resetting the local values places the
        // child at the parent's origin, with the parent's rotation and scale.
        childTrs.SetParent(parentTrs, false);
        childTrs.localPosition = Vector3.zero;
        childTrs.localScale = Vector3.one;
        childTrs.localEulerAngles = Vector3.zero;
    }

    public static void CopyToClipboard(string content)
    {
        GUIContent guiC = new GUIContent(content);
        // Uses IMGUI's TextEditor, whose SelectAll and Copy put the text on the system clipboard.
        TextEditor te = new TextEditor();
        te.text = guiC.text;
        te.SelectAll();
        te.Copy();
    }
    public static int GetCanvasSortId(GameObject obj)
    {
        // With needAdd false no Canvas is added; an object without one reports order 0, and
        // SetCanvasSortId does nothing to it.
        Canvas canvas = GetComponent<Canvas>(obj, null, false);
        if(null == canvas)
        {
            return 0;
        }
        return canvas.sortingOrder;
    }
    public static void SetCanvasSortId(GameObject obj, int id)
    {
        Canvas canvas = GetComponent<Canvas>(obj, null, false);
        if(null == canvas)
        {
            return;
        }
        canvas.sortingOrder = id;
    }
    /// <summary>  
    /// 获取一个组件  
    /// </summary>  
    /// <typeparam name="T">组件类型</typeparam>  
    /// <param name="needAdd">如果不存在，是否需要自动挂接该组件</param>  
    /// <returns></returns>  
    public static T GetOrAddComponent<T>(GameObject go, bool needAdd = true) where T : Component
    {
        // Returns the existing component, or adds one only when needAdd is true; otherwise it
        // returns null.
        T t = go.GetComponent<T>();

        if (null == t && needAdd)
        {
            t = go.AddComponent<T>();
        }

        return t;
    }
    public static T GetOrAddComponent<T>(Transform transform, bool needAdd = true) where T : Component
    {
        return GetOrAddComponent<T>(transform.gameObject, needAdd);
    }
    public static T GetOrAddComponent<T>(Component component, bool needAdd = true) where T : Component
    {
        return GetOrAddComponent<T>(component.gameObject, needAdd);
    }
    //深度查找子节点
    public static Transform FindTheChild(GameObject goParent, string childName)
    {
        // Transform.Find checks direct children (or a slash path) first. Otherwise each child
        // subtree is searched in order and the first match found depth-first is returned. For
        // example, "B" under root/A/B is found through A.
        Transform searchTrans = goParent.transform.Find(childName);
        if(searchTrans == null)
        {
            foreach (Transform trans in goParent.transform)
            {
                searchTrans = FindTheChild(trans.gameObject, childName);
                if(searchTrans != null)
                    return searchTrans;
            }
        }
        return searchTrans;
    }
    /// <summary>  
    /// 获取一个组件  
    /// </summary>  
    /// <typeparam name="T">组件类型</typeparam>  
    /// <param name="goParent">父节点</param>  
    /// <param name="childName">子节点名</param>
    /// <param name="needAdd">如果不存在，是否需要自动挂接该组件</param>  
    /// <returns></returns>  
    public static T GetComponent<T>(GameObject goParent,string childName = null, bool needAdd = true) where T : Component
    {
        // With childName null the component goes on goParent itself. An unmatched name returns
        // null, and with the default needAdd true a missing component is added.
        Transform tfParent = goParent.transform;
        if(childName != null)
        {
            tfParent = FindTheChild(goParent, childName);
        }
        if (null != tfParent)
        {
            return GetOrAddComponent<T>(tfParent, needAdd); 
        }
        return default(T);
    }

    /// <summary>
    /// 获取子节点并挂载组件
    /// </summary>
    /// <returns>The component.</returns>
    /// <param name="goParent">Go parent.</param>
    /// <param name="childName">Child name.</param>
    /// <param name="needAdd">If set to <c>true</c> need add.</param>
    /// <typeparam name="T">The 1st type parameter.</typeparam>
    public static T AddComponent<T>(GameObject goParent, string childName = null, bool needAdd = true) where T : Component
    {
        // With no child name the component goes on goParent itself; otherwise on the first matching
        // descendant, and default is returned when none is found.
        Transform tfChild = childName == null ? goParent.transform : FindTheChild(goParent, childName);
        if(tfChild != null)
        {
            return GetOrAddComponent<T>(tfChild, needAdd);
        }
        return default(T);
    }
    /// <summary>  
    /// 创建游戏对象  
    /// </summary>  
    /// <param name="pack">资源包</param>  
    /// <param name="file">文件名</param>  
    /// <returns></returns>  
    public static GameObject CreateGameObject(string pack, string file)
    {
        // Loads the asset through ResMgr with type "prefab" and instantiates it at the world
        // origin; the as cast yields null if the result is not a GameObject.
        return Object.Instantiate(ResMgr.Instance.GetAsset(pack, file, "prefab"), Vector3.zero, Quaternion.identity) as GameObject;
    }

    public static GameObject Clone(GameObject obj, GameObject parent)
    {
        // The copy is activated even if the template is inactive, and AddChild resets its local
        // transform under the given parent.
        GameObject cloneObj = GameObject.Instantiate(obj, Vector3.zero, Quaternion.identity);
        cloneObj.SetActive(true);
        if (null != parent)
            AddChild(parent.transform, cloneObj.transform);
        return cloneObj;
    }

    public static CanvasGroup GetCanvasGroup(GameObject obj)
    {
        // Returns null when there is no CanvasGroup; it is not added.
        return obj.GetComponent<CanvasGroup>();
    }

    public static void RegOnClick(Transform btn, UnityEngine.Events.UnityAction act)
    {
        LuaCall.RegOnClick(btn, act);
    }

    public static void SetBtnText(Button btn, string str)
    {
        // Only a direct child named "Font" is searched; without one the button text is left
        // unchanged.
        Transform text = btn.transform.Find("Font");
        if(text)
            text.GetComponent<Text>().text = str;
    }

    /// <summary>
    /// 获取滑动列表的内容节点
    /// </summary>
    /// <param name="rect"></param>
    /// <returns></returns>
    public static Transform GetContent(ScrollRect rect)
    {
        return rect.content;
    }

    public static void SetText(GameObject go, string child, string txt)
    {
        // No null checks, so a missing child or Text component throws.
        go.transform.Find(child).GetComponent<Text>().text = txt;
    }
}
