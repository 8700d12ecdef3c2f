/*
 * Two-level map: each TKey1 owns an inner dictionary of TKey2 to TValue, created on the first
 * write for that key. Add and the two-key setter both overwrite existing entries. Keys, AllValues
 * and Count walk every inner dictionary. Remove leaves emptied inner dictionaries in place, so
 * ContainsKey(key1) also checks the inner count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

[System.Serializable]
public class MultipleDictionary<TKey1, TKey2, TValue>
{
    /// <summary>
    /// メインディレクトリ
    /// </summary>
    private Dictionary<TKey1, Dictionary<TKey2, TValue>> mainDictionary = new Dictionary<TKey1, Dictionary<TKey2, TValue>>();

    /// <summary>
    /// インデクサ
    /// </summary>
    public TValue this[TKey1 key1, TKey2 key2]
    {
        get
        {
            // The outer Dictionary indexer throws KeyNotFoundException when key1 is absent, and
            // the inner one does the same for key2.
            var subDir = mainDictionary[key1];
            if (subDir == null)
            {
                throw new KeyNotFoundException();
            }

            return subDir[key2];
        }
        set
        {
            Dictionary<TKey2, TValue> subDir;
            if (!mainDictionary.TryGetValue(key1, out subDir))
            {
                subDir = new Dictionary<TKey2, TValue>();
                mainDictionary[key1] = subDir;
            }

            subDir[key2] = value;
        }
    }

    public Dictionary<TKey2, TValue> this[TKey1 key1]
    {
        get
        {
            // Returns the inner dictionary itself, so changes made to it are seen by this map.
            var subDir = mainDictionary[key1];
            if (subDir == null)
            {
                throw new KeyNotFoundException();
            }

            return subDir;
        }
        set
        {
            // 未実装
        }
    }

    /// <summary>
    /// 全てのキー
    /// </summary>
    public List<KeyValuePair<TKey1, TKey2>> Keys
    {
        get
        {
            List<KeyValuePair<TKey1, TKey2>> list = new List<KeyValuePair<TKey1, TKey2>>();
            foreach (var data in mainDictionary)
            {
                // Yields one pair per inner key: {a: {1, 2}} gives (a, 1) and (a, 2).
                list.AddRange(data.Value.Keys.Select(key2 => new KeyValuePair<TKey1, TKey2>(data.Key, key2)));
            }

            return list;
        }
    }

    /// <summary>
    /// 全ての値
    /// </summary>
    public List<TValue> AllValues
    {
        get
        {
            List<TValue> list = new List<TValue>();
            foreach (var data in mainDictionary)
            {
                list.AddRange(data.Value.Values);
            }

            return list;
        }
    }

    /// <summary>
    /// データを取得
    /// </summary>
    public bool TryGetValue(TKey1 key1, TKey2 key2, out TValue value)
    {
        Dictionary<TKey2, TValue> subDir;
        if (mainDictionary.TryGetValue(key1, out subDir))
        {
            return subDir.TryGetValue(key2, out value);
        }

        // A missing key1 gives default(TValue) and false, the same as a missing key2.
        value = default(TValue);
        return false;
    }

    /// <summary>
    /// 数を取得する
    /// 内部の辞書を個別にカウントするため負荷は高い
    /// </summary>
    public int Count()
    {
        return mainDictionary.Values
            .Where(subDictionary => subDictionary != null)
            .Sum(subDictionary => subDictionary.Count);
    }

    /// <summary>
    /// キーが有るかを調べる
    /// </summary>
    public bool ContainsKey(TKey1 key1, TKey2 key2)
    {
        Dictionary<TKey2, TValue> subDir;
        if (mainDictionary.TryGetValue(key1, out subDir))
        {
            return subDir.ContainsKey(key2);
        }

        return false;
    }

    public bool ContainsKey(TKey1 key1)
    {
        Dictionary<TKey2, TValue> subDir;
        // A key1 whose inner dictionary was emptied by Remove counts as absent.
        return mainDictionary.TryGetValue(key1, out subDir) && 0 < subDir.Count;
    }

    /// <summary>
    /// 値が含まれているかを調べる
    /// </summary>
    public bool ContainsValue(TValue value)
    {
        // Scans every inner dictionary's values.
        return mainDictionary.Values.Any(subDictionary => subDictionary.ContainsValue(value));
    }

    /// <summary>
    /// Dictionaryの追加
    /// </summary>
    public void Add(TKey1 key1, TKey2 key2, TValue value)
    {
        Dictionary<TKey2, TValue> subDir;
        if (!mainDictionary.TryGetValue(key1, out subDir))
        {
            subDir = new Dictionary<TKey2, TValue>();
            mainDictionary[key1] = subDir;
        }

        // Unlike Dictionary.Add, a duplicate pair overwrites the old value instead of throwing.
        subDir[key2] = value;
    }

    /// <summary>
    /// Dictionaryの削除
    /// </summary>
    public bool Remove(TKey1 key1, TKey2 key2)
    {
        Dictionary<TKey2, TValue> subDir;
        if (mainDictionary.TryGetValue(key1, out subDir))
        {
            // The inner dictionary is kept even when this removes its last entry.
            return subDir.Remove(key2);
        }

        return false;
    }

    public void OutputLog()
    {
        StringBuilder sb = new StringBuilder();
        foreach (var mainkey in mainDictionary.Keys)
        {
            // Writes each outer key on its own line, followed by indented "key : value" lines for
            // its entries.
            sb.Append(mainkey.ToString());
            sb.Append("\n");

            var subDir = mainDictionary[mainkey];
            foreach (var key in subDir.Keys)
            {
                sb.Append("  ");
                sb.Append(key.ToString());
                sb.Append(" : ");
                sb.Append(subDir[key].ToString());
                sb.Append("\n");
            }
        }

        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// 全て削除
    /// </summary>
    public void Clear()
    {
        mainDictionary.Clear();
    }
}
