/*
 * Lazily creates one instance of a plain class on first access to Instance. The base constructor
 * runs Init, so derived setup happens during that first access.
 */
using System;
using UnityEngine;

/// <summary>
/// Singleton
/// </summary>
public abstract class Singleton<T> where T : class,new()
{
    //静态实例
    protected static T _Instance;

    public static T Instance
    {
        get
        {
            // A new instance is made only when none is cached.
            if (_Instance == null)
                _Instance = new T();
            return _Instance;
        }
    }

    //构造器，不允许被调用
    protected Singleton()
    {
        // Rejects a second construction once an instance is cached, for example a direct new T()
        // after Instance was read.
        if (_Instance != null)
            throw new SingletonException(string.Format("This {0} Singleton Instance is not null !!!", typeof(T)));
        // Init runs from the base constructor, after the derived field initializers but before the
        // derived constructor body. _Instance is still null at this point, because it is assigned
        // only after new T() returns.
        Init();
    }

    //析构器，不允许其他调用
    ~Singleton()
    {
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public virtual void Init()
    {
    }
}

/// <summary>
/// 单例异常
/// </summary>
public class SingletonException : Exception
{
    /// <summary>
    /// 构造
    /// </summary>
    public SingletonException(string msg) : base(msg)
    {
    }
}
