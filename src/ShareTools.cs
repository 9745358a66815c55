/*
 * Declares ShareTools, an empty class with only a public parameterless constructor.
 */
using UnityEngine;

public class ShareTools
{
    public ShareTools() { }
}
