// Stands in for the game's server: its reward tables, read from the config files the game ships
// (Assets/BundleResources/Config/*.json), and the files it serves (configs, pages, pictures, the update).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public sealed partial class StandInServer
    {
        private readonly Dictionary<string, JsonArray> _tables = new Dictionary<string, JsonArray>(StringComparer.OrdinalIgnoreCase);

        // A 1x1 PNG for every picture URL the server hands out (avatars, share images, icons).
        private static readonly byte[] _png = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        private string ConfigDir => Path.Combine(DataPath, "BundleResources", "Config");

        private string[] ConfigFiles()
        {
            return Directory.Exists(ConfigDir)
                ? Directory.GetFiles(ConfigDir, "*.json").OrderBy(f => f, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        /// <summary>The rows of a config table (empty when the file is missing).</summary>
        private JsonArray Table(string name)
        {
            if (!_tables.TryGetValue(name, out var rows))
            {
                string file = ConfigFiles().FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase));
                rows = file == null ? new JsonArray() : JsonNode.Parse(File.ReadAllText(file).TrimStart('\uFEFF')) as JsonArray ?? new JsonArray();
                _tables[name] = rows;
            }
            return rows;
        }

        private JsonNode Row(string table, string key, int value)
        {
            return Table(table).FirstOrDefault(r => I(r, key) == value);
        }

        private static string S(JsonNode row, string key)
        {
            return row?[key]?.ToString() ?? "";
        }

        private static int I(JsonNode row, string key)
        {
            return (int)D(row, key);
        }

        private static double D(JsonNode row, string key)
        {
            return double.TryParse(S(row, key), out double v) ? v : 0;
        }

        private static BigInteger Big(JsonNode row, string key)
        {
            return BigInteger.TryParse(S(row, key).Split('.')[0], out var v) ? v : BigInteger.Zero;
        }

        /// <summary>The config version: a hash of the config files, so it changes when they change.</summary>
        private string ConfigVersion()
        {
            using var sha = SHA1.Create();
            foreach (string f in ConfigFiles())
            {
                byte[] b = File.ReadAllBytes(f);
                sha.TransformBlock(b, 0, b.Length, null, 0);
            }
            sha.TransformFinalBlock(new byte[0], 0, 0);
            return Convert.ToHexString(sha.Hash).Substring(0, 8).ToLowerInvariant();
        }

        /// <summary>GET files: configs (with a BOM, which the game drops), pictures, pages, the update package.</summary>
        private byte[] ServeFile(string path, Dictionary<string, string> form, ref string type, ref int status)
        {
            if (path.StartsWith("/config/"))
            {
                string file = ConfigFiles().FirstOrDefault(f => Path.GetFileName(f) == path.Substring(8));
                if (file != null)
                {
                    return Encoding.UTF8.GetPreamble().Concat(File.ReadAllBytes(file).SkipWhile((b, i) => i < 3 && b == Encoding.UTF8.GetPreamble()[i])).ToArray();
                }
            }
            else if (path.StartsWith("/img/"))
            {
                type = "image/png";
                return _png;
            }
            else if (path == "/download/game.apk")
            {
                type = "application/vnd.android.package-archive";
                // The update package served here is only a short UTF-8 text line naming
                // NewestVersion, not an installable Android package, even though it is sent with
                // the Android package content type.
                return Encoding.UTF8.GetBytes("update package " + NewestVersion);
            }
            else if (path == "/invite")
            {
                type = "text/html; charset=utf-8";
                return Encoding.UTF8.GetBytes(Html("邀请", Invited(form)));
            }
            else if (path.StartsWith("/page/") || path.EndsWith(".html") || path == "/api/user/revenue")
            {
                type = "text/html; charset=utf-8";
                return Encoding.UTF8.GetBytes(Html(path.Substring(path.LastIndexOf('/') + 1), "<a href=\"closeschema://close\">关闭</a>"));
            }
            status = 404;
            type = "text/plain";
            return Encoding.UTF8.GetBytes("not found: " + path);
        }

        private static string Html(string title, string body)
        {
            return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body>" + body + "</body></html>";
        }
    }
}
