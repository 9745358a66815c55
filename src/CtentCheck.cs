using System;
using System.Collections.Generic;

/// <summary>Checks a text (a nickname, a signature) against the sensitive words.</summary>
public class CtentCheck
{
    private readonly WordsLib _lib;
    private readonly string _content;

    public CtentCheck(WordsLib lib, string content)
    {
        _lib = lib;
        _content = content;
    }

    /// <summary>The words found in the text, ignoring case; empty when it is clean.</summary>
    public List<string> FindSensitiveWords()
    {
        var found = new List<string>();
        foreach (string word in _lib.Words)
        {
            if (_content.IndexOf(word, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                found.Add(word);
            }
        }
        return found;
    }
}
