/*
 * Swaps each space in the attached Text for a non-breaking one whenever its vertices are dirtied,
 * so lines do not break at spaces.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

[RequireComponent(typeof(Text))]
public class TextNonBreakingSpace : MonoBehaviour
{
    static readonly string no_breaking_space = "\u00A0";

    void Awake()
    {
        var txt = GetComponent<Text>();
        txt.RegisterDirtyVerticesCallback(() =>
        {
            // Assigning text dirties the vertices again, and on that call this check finds no
            // spaces and does nothing.
            if (txt.text.Contains(" "))
                txt.text = txt.text.Replace(" ", no_breaking_space);
        });
    }
}
