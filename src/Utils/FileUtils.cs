/*
 * File helpers: the MD5 of a text as lowercase hex (cache file names), and a picture read from a
 * local file.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace Utils
{
    public static class FileUtils
    {
        public static string GetMd5Hash(string input)
        {
            return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(input)));
        }

        /// <summary>
        /// The picture in the file at path, or null when it is not a picture.
        /// </summary>
        public static Texture2D ReadLocalImage(string path)
        {
            Texture2D texture = new Texture2D(2, 2);
            return texture.LoadImage(File.ReadAllBytes(path)) ? texture : null;
        }
    }
}
