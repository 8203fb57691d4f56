using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using UnityEngine;

/// <summary>
/// A base implementation of a dictionary that can be serialized by
/// Unity. Meant to be derived from to add support for concrete types.
/// 
/// See
///   SerializableDictionary
/// </summary>
[Serializable]
public abstract class SerializableDictionaryBase<TKey, TValue, TValueStorage> :
    Dictionary<TKey, TValue>,
    ISerializationCallbackReceiver
{
    [SerializeField]
    private TKey[] m_keys;
    [SerializeField]
    private TValueStorage[] m_values;

    #region Abstract
    protected abstract void SetValue(TValueStorage[] storage, int i, TValue value);
    protected abstract TValue GetValue(TValueStorage[] storage, int i);
    #endregion

    // save the dictionary to lists
    public void OnBeforeSerialize()
    {
        int count = this.Count;
        m_keys = new TKey[count];
        m_values = new TValueStorage[count];

        int i = 0;
        foreach (var kvp in this)
        {
            m_keys[i] = kvp.Key;
            SetValue(m_values, i, kvp.Value);
            ++i;
        }
    }

    // load dictionary from lists
    public void OnAfterDeserialize()
    {
        if (m_keys != null && m_values != null && m_keys.Length == m_values.Length)
        {
            this.Clear();
            int n = m_keys.Length;
            for (int i = 0; i < n; ++i)
            {
                this[m_keys[i]] = GetValue(m_values, i);
            }

            m_keys = null;
            m_values = null;
        }
    }

    public SerializableDictionaryBase()
    {
    }
    public SerializableDictionaryBase(IDictionary<TKey, TValue> dict)
        : base(dict.Count)
    {
        foreach (var kvp in dict)
        {
            this[kvp.Key] = kvp.Value;
        }
    }
    protected SerializableDictionaryBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

    /// <summary>
    /// Copy the contents from another dictionary into this one. The existing contents will be cleared.
    /// </summary>
    /// <param name="dict">The dictionary to copy</param>
    public void CopyFrom(IDictionary<TKey, TValue> dict)
    {
        this.Clear();
        foreach (var kvp in dict)
        {
            this[kvp.Key] = kvp.Value;
        }
    }
}
