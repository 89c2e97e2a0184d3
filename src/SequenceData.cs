using System.Collections.Generic;

/// <summary>
/// The loaded chart: keys in the order they were created (a key's id is its index), each with its
/// beat, lane, type and chain links, and the play state the gameplay renderer keeps for it.
/// </summary>
public static class SequenceData
{
    public static float bpm;
    /// <summary>Seconds per beat.</summary>
    public static float period;
    public static List<KeyMeta> keyMetas = new List<KeyMeta>();

    public static void Start()
    {
        keyMetas.Clear();
    }

    public static int CreateKey(float beat, int line, float value)
    {
        KeyMeta key = new KeyMeta();
        key.id = keyMetas.Count;
        key.beat = beat;
        key.line = line;
        key.value = value;
        keyMetas.Add(key);
        return key.id;
    }
}

public class KeyMeta
{
    public int id;
    public float beat;
    public int line;
    public float value;
    /// <summary>The key's type from the note's velocity, 1 to 5; 0 when unset.</summary>
    public float value2;

    public bool isChained;
    public int parentId = -1;
    public int childId = -1;
    /// <summary>First and last key of the chain; -1 for a key in no chain.</summary>
    public int rootId = -1;
    public int endId = -1;
    public int chainKeysCount;
    public int indexInChain;

    public KeyRuntime runtime = new KeyRuntime();
    /// <summary>The chain's play state, kept on its root key.</summary>
    public KeyChain chain = new KeyChain();
}

public class KeyRuntime
{
    /// <summary>Seconds until the key reaches the tap bar; 0 while out of view or judged.</summary>
    public float timeAway;
    public bool isHit;
    public bool isMiss;
    /// <summary>The pooled key object showing it; -1 until it comes into view.</summary>
    public int gameObjIndex = -1;
}

public class KeyChain
{
    public int hitCount;
    public bool isCompleted;
    public bool isMiss;
}
