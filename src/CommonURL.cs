/// <summary>
/// 共通URL
/// </summary>
public class CommonURL
{
    /// <summary>
    /// 各プラットフォーム向けにURLを変換する
    /// </summary>    
    public static string Filter(string url)
    {
        // Returns the url unchanged on every platform.
        return url;
    }
}
