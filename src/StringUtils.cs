public static class StringUtils
{
    public static string LinkText(params string[] texts)
    {
        return string.Concat(texts);
    }

    /// <summary>
    /// Text that is not a whole number gives 0.
    /// </summary>
    public static int StringToInt(string text)
    {
        int.TryParse(text, out int value);
        return value;
    }
}
