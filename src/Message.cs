/*
 * Carries a name, a sender, a content object and an optional string-keyed dictionary of extra
 * values. The dictionary is created only on the first write. Reads of missing keys return null,
 * and enumeration of an empty message yields nothing. Send hands the message to the MessageCenter
 * singleton.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// 消息对象，包括消息Name，消息Sender，消息Value
/// </summary>
public class Message : IEnumerable<KeyValuePair<string, object>>
{
    public string Name { get; private set; }
    public object Sender { get; private set; }
    public object Content { get; set; }

    //数据字典，动态
    public Dictionary<string, object> dicDatas;

    public object this[string key]
    {
        get
        {
            // A missing key and a stored null both read as null.
            if (dicDatas != null && dicDatas.ContainsKey(key))
                return dicDatas[key];
            return null;
        }
        set
        {
            // The dictionary is created lazily, and writing an existing key overwrites it, so Add
            // never throws on duplicates.
            if (dicDatas == null)
                dicDatas = new Dictionary<string, object>();
            if (dicDatas.ContainsKey(key))
                dicDatas[key] = value;
            else
                dicDatas.Add(key, value);
        }
    }

    public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
    {
        // A message that has never stored a value enumerates as empty.
        if (dicDatas == null)
            yield break;
        foreach (var kv in dicDatas)
            yield return kv;
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public Message(string name, object sender, object content = null, params object[] dicParams)
    {
        this.Name = name;
        this.Sender = sender;
        this.Content = content;
        foreach (var buf in dicParams)
        {
            // The exact-type check accepts only Dictionary<string, object> itself, not subclasses.
            // Later dictionaries overwrite earlier keys.
            if (buf.GetType() == typeof(Dictionary<string, object>))
            {
                foreach (var kv in buf as Dictionary<string, object>)
                    this[kv.Key] = kv.Value;
            }
            else
            {
                Debug.LogWarningFormat("Warning: Message dicParam Type Is Not Dictionary. Type: {0}", buf.GetType());
            }
        }
    }

    public Message(Message message)
    {
        this.Name = message.Name;
        this.Sender = message.Sender;
        this.Content = message.Content;
        // The entries are copied into a new dictionary, but the values themselves are shared with
        // the source message.
        if (message.dicDatas != null)
        {
            foreach (var kv in message.dicDatas)
                this[kv.Key] = kv.Value;
        }
    }

    /// <summary>
    /// Add behaves like the indexer setter, replacing any existing value.
    /// </summary>
    public void Add(string key, object value)
    {
        this[key] = value;
    }

    public void Remove(string key)
    {
        if (dicDatas != null && dicDatas.ContainsKey(key))
            dicDatas.Remove(key);
    }

    public void Send()
    {
        Singleton<MessageCenter>.Instance.SendMessage(this);
    }
}

public class MsgType
{
    /// <summary>
    /// Used as the Name of every message that HttpLoader creates.
    /// </summary>
    public static string HTTP_LOADER = "HTTP_LOADER";
}
