using System.Text;

public static class ByteHelper
{
    /// <summary>
    /// Each byte formatted with format ("x2", "X2") and joined.
    /// </summary>
    public static string ToHex(byte[] bytes, string format)
    {
        var sb = new StringBuilder();
        foreach (var b in bytes)
            sb.Append(b.ToString(format));
        return sb.ToString();
    }
}
