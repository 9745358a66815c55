/*
 * Adds tolerant readers to LitJson's JsonData. Each reader goes through TryGetString, which
 * returns the default for a null object, a missing key, a null value or empty text, and then
 * parses the resulting string into the wanted type. Several readers also treat the text "false",
 * in any case, as absent.
 */
using LitJson;
using Utils;

public static class JsonExtension {
    public static string TryGetString(this JsonData self, string key, string defaultValue = "") {
        if (self == null || !self.ContainsKey(key))
            return defaultValue;

        if (self[key] != null && self[key].ToString() != "")
            return self[key].ToString();

        return defaultValue;
    }

    public static int TryGetInt(this JsonData self, string key, int defaultValue = 0) {
        // There is no "false" guard here, so a stored false or any other non-integer text makes
        // int.Parse throw.
        return int.Parse(self.TryGetString(key, defaultValue.ToString()));
    }

    public static long TryGetLong(this JsonData self, string key, int defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        if (value.ToLower() == "false") {
            return defaultValue;
        }
        return long.Parse(value);
    }

    /// <summary>
    /// Unlike TryGetLong, this returns 0 for "false" whatever default was passed.
    /// </summary>
    public static int TryGetIntInFalse(this JsonData self, string key, int defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        if (value.ToLower() == "false") {
            return 0;
        }
        return int.Parse(value);
    }

    public static double TryGetDouble(this JsonData self, string key, int defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        // Text containing an uppercase E, such as "1.5E+20", goes to
        // MiscUtils.GetDoubleFromDecimal instead of double.Parse.
        if (value.Contains("E")) {
            return MiscUtils.GetDoubleFromDecimal(value);
        }
        return double.Parse(value);
    }

    public static ComputeStringInt TryGetBigNumber(this JsonData self, string key, int defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        if (value.Contains("E")) {
            return MiscUtils.GetBigNumberFromDecimal(value);
        }
        // Plain text is returned as is and converted implicitly to ComputeStringInt.
        return value;
    }

    public static double TryGetDoubleWithFalse(this JsonData self, string key, int defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        if (value.ToLower() == "false") {
            return 0;
        }
        return double.Parse(value);
    }

    public static float TryGetFloat(this JsonData self, string key, float defaultValue = 0) {
        string value = self.TryGetString(key, defaultValue.ToString());
        if (value.ToLower() == "false") {
            return defaultValue;
        }
        return float.Parse(value);
    }

    public static bool TryGetBool(this JsonData self, string key) {
        // Only the exact text "1" counts as true; "true", "0", a missing key or any other value
        // gives false.
        return self.TryGetString(key, "0").Equals("1");
    }

    public static JsonData MatchJsonDataByKey(this JsonData self, string value, string key) {
        return JsonUtils.MatchJsonDataByKey(self, value, key);
    }
}
