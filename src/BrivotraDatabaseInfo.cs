/*
 * Plain data record for one database's identity, level and table prefix.
 */
using Meldania.Engine;

public class BrivotraDatabaseInfo
{
    public BrivotraDatabaseId id;
    public BrivotraDatabaseLevel level;
    public bool isLegacyData;
    public string name;
    public string ddbTablePrefix;
}
