using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Local copy of one server table: string-attribute items keyed by hash and range key. A scan
/// asks the table's script for the whole table (of the current account where the hash key is the
/// account); the items are kept in a cache file under persistentDataPath. A null script makes a
/// local-only table, a null cache file name a memory-only one.
/// </summary>
public class TableBase
{
    private const string AccountHashKey = "AccountId";

    private static readonly List<TableBase> tables = new List<TableBase>();

    /// <summary>
    /// True while the latest scan of any table waits for the server.
    /// </summary>
    public static bool IsAnyTableTransactioning
    {
        get
        {
            return tables.Exists((table) => table.scanTransaction != null);
        }
    }

    protected ddbTable ddbTable;
    /// <summary>
    /// Whether a scan rewrites the cache file.
    /// </summary>
    protected bool saveAfterScan = true;

    private string script;
    private string cacheFileName;
    private string tableName;
    /// <summary>
    /// Version of the last record taken from the server; an older one arriving later is dropped.
    /// </summary>
    private long version;
    private DatabaseHubTransaction scanTransaction;

    public void Setup(string script, string cacheFileName, string tableName, string hashKey, string rangeKey)
    {
        this.script = script;
        this.cacheFileName = cacheFileName;
        this.tableName = tableName;
        ddbTable = new ddbTable(hashKey, rangeKey);
        tables.Add(this);
        if (cacheFileName != null && File.Exists(CachePath))
        {
            foreach (Dictionary<string, string> attributes in JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(File.ReadAllText(CachePath)))
            {
                ddbTable.Add(attributes);
            }
        }
    }

    private string CachePath
    {
        get
        {
            return Path.Combine(Application.persistentDataPath, cacheFileName);
        }
    }

    /// <summary>
    /// True for a table the server keeps per account (hash key AccountId).
    /// </summary>
    public bool IsAccountTable
    {
        get
        {
            return ddbTable.HashKey == AccountHashKey;
        }
    }

    /// <summary>
    /// Replaces the items with the server's; callback(false) when the scan failed (the items stay).
    /// </summary>
    public void Scan(Action<bool> callback)
    {
        string url = ServerSettings.ResolvedServerEndPoint[0] + "/" + script + "?tn=" + tableName;
        if (IsAccountTable)
        {
            url += "&aid=" + AccountPortal.CurrentAccountID;
        }
        DatabaseHubTransaction transaction = new DatabaseHubTransaction(url);
        transaction.callback = (t) =>
        {
            if (scanTransaction == t)
            {
                scanTransaction = null;
            }
            ResponseBase response = new ResponseBase();
            bool scanned = response.ParseTransaction(t) && response.ok && response.json.ContainsKey("items");
            if (scanned)
            {
                ddbTable.Items.Clear();
                foreach (object item in (List<object>)response.json["items"])
                {
                    ddbTable.Add(ToAttributes((Dictionary<string, object>)item));
                }
                version = 0;
                if (saveAfterScan)
                {
                    SaveCacheFile();
                }
            }
            t.Dispose();
            callback(scanned);
        };
        scanTransaction = transaction;
        DatabaseHubWorker.Enqueue(transaction);
    }

    public void SaveCacheFile()
    {
        if (cacheFileName == null)
        {
            return;
        }
        List<Dictionary<string, string>> items = new List<Dictionary<string, string>>();
        foreach (DdbItem item in ddbTable.Items)
        {
            items.Add(item.Attributes);
        }
        File.WriteAllText(CachePath, JsonConvert.SerializeObject(items));
    }

    /// <summary>
    /// Takes the records a server reply holds under key (a list of items, each replacing the item
    /// of its keys) when version is not older than the last one taken. Each gets the extra
    /// attribute when one is given.
    /// </summary>
    protected void TakeRecords(Dictionary<string, object> json, string key, long? version, string extraName = null, string extraValue = null)
    {
        object records;
        if (json == null || !json.TryGetValue(key, out records) || !(records is List<object>) || !TakeVersion(version))
        {
            return;
        }
        foreach (object record in (List<object>)records)
        {
            Dictionary<string, string> attributes = ToAttributes((Dictionary<string, object>)record);
            if (extraName != null)
            {
                attributes[extraName] = extraValue;
            }
            ddbTable.Put(attributes);
        }
        SaveCacheFile();
    }

    protected bool TakeVersion(long? version)
    {
        if (version.HasValue)
        {
            if (version.Value < this.version)
            {
                return false;
            }
            this.version = version.Value;
        }
        return true;
    }

    /// <summary>
    /// Attributes are text: numbers in invariant form, nested objects and lists as JSON.
    /// </summary>
    private static Dictionary<string, string> ToAttributes(Dictionary<string, object> item)
    {
        Dictionary<string, string> attributes = new Dictionary<string, string>();
        foreach (KeyValuePair<string, object> field in item)
        {
            if (field.Value is Dictionary<string, object> || field.Value is List<object>)
            {
                attributes[field.Key] = JsonConvert.SerializeObject(field.Value);
            }
            else if (field.Value != null)
            {
                attributes[field.Key] = Convert.ToString(field.Value, CultureInfo.InvariantCulture);
            }
        }
        return attributes;
    }
}

/// <summary>
/// The items of one table, found by hash key and range key (null for a table without one).
/// </summary>
public class ddbTable
{
    public readonly string HashKey;
    public readonly string RangeKey;

    public List<DdbItem> Items = new List<DdbItem>();

    public ddbTable(string hashKey, string rangeKey)
    {
        HashKey = hashKey;
        RangeKey = rangeKey;
    }

    public DdbItem GetItem(string hash, string range)
    {
        foreach (DdbItem item in Items)
        {
            if (item.GetAttribute(HashKey) == hash && item.GetRangeKey() == range)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Sets one attribute of the item; a missing item is made only when create is set.
    /// </summary>
    public void SetItemAttribute(string hash, string range, string name, string value, bool create)
    {
        DdbItem item = GetItem(hash, range);
        if (item == null)
        {
            if (!create)
            {
                return;
            }
            Dictionary<string, string> keys = new Dictionary<string, string>();
            keys[HashKey] = hash;
            if (RangeKey != null)
            {
                keys[RangeKey] = range;
            }
            item = Add(keys);
        }
        item.Attributes[name] = value;
    }

    /// <summary>
    /// Removes every item under the hash key.
    /// </summary>
    public void RemoveRange(string hash)
    {
        Items.RemoveAll((item) => item.GetAttribute(HashKey) == hash);
    }

    internal DdbItem Add(Dictionary<string, string> attributes)
    {
        DdbItem item = new DdbItem(this, attributes);
        Items.Add(item);
        return item;
    }

    /// <summary>
    /// Adds the item, or replaces the one with the same keys.
    /// </summary>
    internal void Put(Dictionary<string, string> attributes)
    {
        DdbItem item = new DdbItem(this, attributes);
        DdbItem old = GetItem(item.GetAttribute(HashKey), item.GetRangeKey());
        if (old != null)
        {
            Items[Items.IndexOf(old)] = item;
        }
        else
        {
            Items.Add(item);
        }
    }
}

public class DdbItem
{
    private readonly ddbTable table;

    public readonly Dictionary<string, string> Attributes;

    public DdbItem(ddbTable table, Dictionary<string, string> attributes)
    {
        this.table = table;
        Attributes = attributes;
    }

    /// <summary>
    /// The attribute's text, null when the item does not have it.
    /// </summary>
    public string GetAttribute(string name)
    {
        string value;
        return Attributes.TryGetValue(name, out value) ? value : null;
    }

    public string GetRangeKey()
    {
        return table.RangeKey == null ? null : GetAttribute(table.RangeKey);
    }
}
