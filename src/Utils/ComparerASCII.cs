/*
 * Orders strings by raw UTF-16 code unit values, ignoring culture and locale.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Utils
{
    public class ComparerASCII : IComparer<string>
    {
        public int Compare(string x, string y)
        {
            return string.CompareOrdinal(x, y);
        }
    }
}
