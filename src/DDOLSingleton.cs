/*
 * Lazy singleton base for components: every derived type attaches itself to one shared GameObject
 * that survives scene loads.
 */
using UnityEngine;

public abstract class DDOLSingleton<T> : MonoBehaviour where T :DDOLSingleton<T>
{
    private static T _Instance;
    public static GameObject go { get; set; }
    public static T Instance
    {
        get
        {
            // On first access, the lookup reuses an existing object named "DDOLGameObject" before
            // creating one, so different T share the same object.
            if (null == _Instance)//如果脚本实例不存在
            {
                //尝试如果查找对象存不存在
                if (null == go)
                {
                    //给对象赋值
                    go = GameObject.Find("DDOLGameObject");
                    if (null == go)//如果对象为空，则创建一个新的对象，此时一定为空了
                    {
                        go = new GameObject("DDOLGameObject");
                    }
                }
                // DontDestroyOnLoad is applied on every lazy creation, including to an object that
                // was found rather than created.
                DontDestroyOnLoad(go);
                //获取对象上的组件，没有添加一个
                _Instance = go.GetOrAddComponent<T>();//存在一个T的type实例类型的单例
            }
            return _Instance;
        }
    }

    /// <summary>
    /// Dropping the cached instance at quit makes the next access search again instead of returning
    /// a destroyed component.
    /// </summary>
    public void OnApplicationQuit()
    {
        _Instance = null;
    }

    public virtual void Init()
    {
    }
}
