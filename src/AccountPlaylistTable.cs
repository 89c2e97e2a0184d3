/// <summary>
/// The current account's playlists: the slots opened ("MaxSlot"), the next level to open
/// ("NextLevel") and the VIP string sent with it ("VIP").
/// </summary>
public class AccountPlaylistTable : TableBase
{
    static AccountPlaylistTable()
    {
        // The single instance is set up once, the first time the type is used. Its items are keyed
        // by account id and playlist id, and its cache file name is the MD5 hash of
        // "accountplaylist.cache".
        Instance = new AccountPlaylistTable();
        Instance.Setup(ServerScripts.Core_GenericQuery, EncodeHelper.Md5Hash("accountplaylist.cache"), "AccountPlaylist", "AccountId", "PlaylistId");
    }
    public static AccountPlaylistTable Instance { get; private set; }

    public bool HasPlaylist(string playlistId)
    {
        // The current account has a playlist exactly when an item exists under its id and that
        // playlist id.
        return ddbTable.GetItem(AccountPortal.CurrentAccountID, playlistId) != null;
    }

    public void AddPlaylist(string playlistId, int maxSlot, string vip, string nextLevel, long? version)
    {
        // Nothing is written unless TakeVersion accepts the given version.
        if (TakeVersion(version))
        {
            // The VIP string is written only when a playlist is added. UpdateSlot leaves it as it
            // was.
            ddbTable.SetItemAttribute(AccountPortal.CurrentAccountID, playlistId, "VIP", vip, true);
            SetSlot(playlistId, maxSlot, nextLevel);
        }
    }

    public void UpdateSlot(string playlistId, int maxSlot, string nextLevel, long? version)
    {
        if (TakeVersion(version))
        {
            SetSlot(playlistId, maxSlot, nextLevel);
        }
    }

    private void SetSlot(string playlistId, int maxSlot, string nextLevel)
    {
        // MaxSlot is stored as its decimal string, for example 3 becomes "3". The cache file is
        // saved once, after both attributes are set.
        ddbTable.SetItemAttribute(AccountPortal.CurrentAccountID, playlistId, "MaxSlot", maxSlot.ToString(), false);
        ddbTable.SetItemAttribute(AccountPortal.CurrentAccountID, playlistId, "NextLevel", nextLevel, false);
        SaveCacheFile();
    }
}
