/// <summary>
/// True unless the string is null, empty or only whitespace.
/// </summary>
public static class StringUtil
{
    public static bool IsNotBlank(string value)
    {
        return !string.IsNullOrWhiteSpace(value);
    }
}
