/*
 * Stores each player setting as a salted hash instead of its plain value, so a setting can be
 * checked but not read back. Record hashes and saves, Verify recomputes the hash for a candidate
 * value and compares, and each change is written to the cache file.
 */
using Newtonsoft.Json;
using System.Security.Cryptography;
/// <summary>
/// 此class會使用檔案加密，以防玩家用手動來改或修改後被偵測到
/// 紀錄玩家設定
/// </summary>
public class PlayerSettingsTable : TableBase {
    public PlayerSettingsTable() {
    }
    static PlayerSettingsTable() {
        // The shared instance is built and set up once, before any static member is used.
        Instance = new PlayerSettingsTable();
        Instance.Setup(null, EncodeHelper.Md5Hash("psettings.cache"), "PlayerSettings", "SettingId", null);
    }
    public static PlayerSettingsTable Instance { get; private set; }
    public bool Verify(string key, string value) {
        var item = ddbTable.GetItem(key, null);
        if (item == null) {
            return(false);
        }

        var cmp = item.GetAttribute("Value");
        if (string.IsNullOrEmpty(cmp)) {
            return(false);
        }
        // BAR is 6575 × 3243 = 21322725, equal to 5 × 4264545 in Record, so both methods hash
        // identical strings.
        const int FOO = 6575;
        const int BAR = FOO * 3243;
        const int QUZ = 1702;
        const int MAN = QUZ + QUZ * 2376;
        var baz = EncodeHelper.SimpleHash(
            BAR + key + QUZ + value + MAN
        );
        return(baz == cmp);
    }
    public void Record(string key, string value) {
        if (string.IsNullOrEmpty(key)) {
            return;
        }
        // An empty value clears the setting rather than storing a hash.
        if (string.IsNullOrEmpty(value)) {
            DeleteKey(key);
            return;
        }
        const int QUZ = 1702;
        const int QUX = 5;
        const int MAN = QUZ + QUZ * 2376;
        const int BAR = QUX * 4264545;
        var baz = EncodeHelper.SimpleHash(
            BAR + key + QUZ + value + MAN
        );
        ddbTable.SetItemAttribute(key, null, "Value", baz, true);
        SaveCacheFile();
    }

    public void DeleteKey(string key) {
        ddbTable.RemoveRange(key);
        SaveCacheFile();
    }
    public bool HasKey(string key) {
        return (
            (ddbTable.GetItem(key, null) != null)
        );
    }
}
