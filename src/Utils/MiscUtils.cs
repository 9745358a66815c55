using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Utils
{
    public static class MiscUtils
    {
        private static readonly string[] _units = { "", "K", "M", "B", "T" };

        /// <summary>
        /// The short text a coin label shows: below 1000 the whole number, else three digits'
        /// steps with two decimals (cut) and a unit: K, M, B, T, then aa, ab, ... az, ba, ...
        /// For example 1234 gives 1.23K and 1.5E+30 gives 1.50af.
        /// </summary>
        public static string GetDataUnit(this ComputeStringInt value)
        {
            string digits = value.TrimFloat().ToString();
            string sign = digits.StartsWith("-") ? "-" : "";
            digits = digits.TrimStart('-');
            if (digits.Length <= 3)
            {
                return sign + digits;
            }
            int group = (digits.Length - 1) / 3;
            int wholeLength = digits.Length - group * 3;
            string unit = group < _units.Length ? _units[group]
                : string.Concat((char)('a' + (group - _units.Length) / 26), (char)('a' + (group - _units.Length) % 26));
            return sign + digits.Substring(0, wholeLength) + "." + digits.Substring(wholeLength, 2) + unit;
        }

        public static void LogDictionary(Dictionary<string, string> dict)
        {
            LogUtils.Log(string.Join("&", dict.Select(pair => pair.Key + "=" + pair.Value)));
        }

        public static Sprite TextureToSprite(Texture2D texture)
        {
            return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
        }

        /// <summary>A QR code of the text, black on white, at least width x height pixels.</summary>
        public static Texture2D EncodeString2QRCode(string text, int width, int height)
        {
            var hints = new Dictionary<EncodeHintType, object> { { EncodeHintType.CHARACTER_SET, "UTF-8" }, { EncodeHintType.MARGIN, 1 } };
            BitMatrix matrix = new QRCodeWriter().encode(text, BarcodeFormat.QR_CODE, width, height, hints);
            var pixels = new Color32[matrix.Width * matrix.Height];
            for (int y = 0; y < matrix.Height; y++)
            {
                for (int x = 0; x < matrix.Width; x++)
                {
                    // Texture rows run bottom-up, the matrix's top-down.
                    byte c = matrix[x, y] ? (byte)0 : (byte)255;
                    pixels[(matrix.Height - 1 - y) * matrix.Width + x] = new Color32(c, c, c, 255);
                }
            }
            var texture = new Texture2D(matrix.Width, matrix.Height);
            texture.SetPixels32(pixels);
            texture.Apply();
            return texture;
        }

        /// <summary>The first length characters followed by "...", or the text itself when it fits.</summary>
        public static string ReduceStringToLength(string text, int length)
        {
            return text.Length > length ? text.Substring(0, length) + "..." : text;
        }

        public static string GetDeviceSerialNumber()
        {
            return SystemInfo.deviceUniqueIdentifier;
        }

        /// <summary>Reads decimal text, E-notation too ("1.5E+30").</summary>
        public static double GetDoubleFromDecimal(string value)
        {
            return double.Parse(value, NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>Reads decimal text, E-notation too, into an exact amount of any size.</summary>
        public static ComputeStringInt GetBigNumberFromDecimal(string value)
        {
            return new ComputeStringInt(value);
        }
    }
}
