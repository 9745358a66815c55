/*
 * Formats strings through one StringBuilder cached per thread, cleared and reused on each call
 * instead of allocating a new builder, and checks text against a '|'-separated word list loaded
 * from a common text asset.
 */
using System;
using System.Text;

public static class StringUtils
{
    /// <summary>
    /// ThreadStatic gives each thread its own builder, so it is created lazily in
    /// CheckCachedStringBuilder rather than by an initializer that would run on only one thread.
    /// </summary>
    [ThreadStatic]
    private static StringBuilder s_CachedStringBuilder;

    public static string Format(string format, object arg0)
    {
        if (format == null)
            throw new NullReferenceException("string format is invalid");

        CheckCachedStringBuilder();
        // Clearing first discards the previous call's text; ToString returns a new string, so
        // later reuse of the builder does not alter it.
        s_CachedStringBuilder.Length = 0;
        s_CachedStringBuilder.AppendFormat(format, arg0);
        return s_CachedStringBuilder.ToString();
    }

    public static string Format(string format, object arg0, object arg1)
    {
        if (format == null)
            throw new NullReferenceException("string format is invalid");

        CheckCachedStringBuilder();
        s_CachedStringBuilder.Length = 0;
        s_CachedStringBuilder.AppendFormat(format, arg0, arg1);
        return s_CachedStringBuilder.ToString();
    }

    public static string Format(string format, object arg0, object arg1, object arg2)
    {
        if (format == null)
            throw new NullReferenceException("string format is invalid");

        CheckCachedStringBuilder();
        s_CachedStringBuilder.Length = 0;
        s_CachedStringBuilder.AppendFormat(format, arg0, arg1, arg2);
        return s_CachedStringBuilder.ToString();
    }

    public static string Format(string format, params object[] args)
    {
        if (format == null)
        {
            throw new NullReferenceException("string format is invalid");
        }

        // Unlike the fixed-argument overloads, this one also rejects a null args array.
        if (args == null)
        {
            throw new NullReferenceException("string format args is invalid");
        }

        CheckCachedStringBuilder();
        s_CachedStringBuilder.Length = 0;
        s_CachedStringBuilder.AppendFormat(format, args);
        return s_CachedStringBuilder.ToString();
    }

    private static void CheckCachedStringBuilder()
    {
        if (s_CachedStringBuilder == null)
        {
            s_CachedStringBuilder = new StringBuilder(1024);
        }
    }

    public static int GetStringLength(string str)
    {
        return 0;
    }

    #region IsIlligal
    public static bool IsIlligal(string str)
    {
        // Each '|' separates one word, so "a|b|c" yields three; the result is true as soon as
        // FindSensitiveWords reports at least one match.
        string words = Managers.AssetManager.Instance.GetCommonTextByPath(ConstantUtils.IllegalConfigName);
        return new CtentCheck(new WordsLib(words.Split('|')), str).FindSensitiveWords().Count > 0;
    }
    #endregion
}
