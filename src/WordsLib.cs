using System.Collections.Generic;

/// <summary>The sensitive words (the illicittxtconfig text split at '|'), blanks left out.</summary>
public class WordsLib
{
    public readonly List<string> Words = new List<string>();

    public WordsLib(string[] words)
    {
        foreach (string word in words)
        {
            if (word.Trim().Length > 0)
            {
                Words.Add(word.Trim());
            }
        }
    }
}
