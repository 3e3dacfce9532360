/*
 * Rebuilds the dictionary from two serialized lists, paired by index, after Unity deserializes it.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SerializableDictionary<TKey,TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
{
    [SerializeField]
    private List<TKey> _keys;

    [SerializeField]
    private List<TValue> _values;

    public void OnBeforeSerialize()
    {

    }

    public void OnAfterDeserialize()
    {
        this.Clear();

        // Extra items in the longer list are dropped, e.g. three keys and two values give two
        // entries, and a repeated key makes Add throw.
        for (int i = 0; i < Mathf.Min(_keys.Count, _values.Count); i++)
        {
            this.Add(_keys[i], _values[i]);
        }
    }
}
