/*
 * Extension methods that return a component of type T from a GameObject, adding one first when
 * none is present. The Transform and Component overloads delegate to the GameObject version
 * through gameObject.
 */
using UnityEngine;

/// <summary>
/// 方法拓展
/// </summary>
public static class MethodExtension
{
    /// <summary>
    /// 获取或添加组建
    /// </summary>
    public static T GetOrAddComponent<T>(this GameObject go) where T : Component
    {
        T component = go.GetComponent<T>();
        // Unity components compare equal to null when missing, so this test decides whether to add
        // one.
        if (null == component)
        {
            component = go.AddComponent<T>();
        }

        return component;
    }

    /// <summary>
    /// 获取或添加组建
    /// </summary>
    public static T GetOrAddComponent<T>(this Transform transform) where T : Component
    {
        return transform.gameObject.GetOrAddComponent<T>();
    }

    /// <summary>
    /// 获取或添加组建
    /// </summary>
    public static T GetOrAddComponent<T>(this Component component) where T : Component
    {
        return component.gameObject.GetOrAddComponent<T>();
    }
}
