using System.Security.Cryptography;
using System.Text;

public static class EncodeHelper
{
    /// <summary>
    /// Lower-case hex of the MD5 of the UTF-8 text, e.g. "" gives "d41d8cd98f00b204e9800998ecf8427e".
    /// </summary>
    public static string Md5Hash(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
        StringBuilder hex = new StringBuilder(hash.Length * 2);
        foreach (byte b in hash)
        {
            hex.Append(b.ToString("x2"));
        }
        return hex.ToString();
    }

    /// <summary>
    /// Short check code: a 32-bit multiply-by-31 hash of the text as 8 hex digits. Client and
    /// server compute it alike (play codes, stored settings).
    /// </summary>
    public static string SimpleHash(string text)
    {
        uint hash = 17;
        foreach (char c in text ?? string.Empty)
        {
            hash = unchecked(hash * 31 + c);
        }
        return hash.ToString("x8");
    }
}
