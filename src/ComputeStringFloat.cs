/*
 * Arithmetic works on the unscaled integers. Addition, subtraction and Compare first raise both
 * sides to the larger count of decimals through Scaled. Multiplication adds the counts, and
 * division moves powers of ten before one BigInteger division. Text and decimal values both enter
 * through Parse, and ComputeStringInt wraps a value of this type and sends its operators here.
 */
using System;
using System.Globalization;
using System.Numerics;

/// <summary>
/// A decimal number of any size, kept exactly as an unscaled integer and its count of decimals.
/// Products keep every decimal; a quotient keeps DividResaultPrecision decimals (cut, not rounded).
/// Reads plain and E-notation text ("1.5E+30"); writes plain text without trailing zeros.
/// </summary>
public struct ComputeStringFloat
{
    /// <summary>
    /// This one static setting is shared by every / on this type, and as a static int it is 0 until
    /// set, so / gives whole quotients by default.
    /// </summary>
    public static int DividResaultPrecision;

    /// <summary>
    /// The number is _value / 10^_scale, so 2.25 is 225 with scale 2; trailing zeros stay, as 1.50
    /// is 150 with scale 2.
    /// </summary>
    private readonly BigInteger _value;
    private readonly int _scale;

    private ComputeStringFloat(BigInteger value, int scale)
    {
        _value = value;
        _scale = scale;
    }

    public static ComputeStringFloat Parse(string text)
    {
        string s = text.Trim();
        int exponent = 0;
        // For "1.5E+30" the exponent 30 is split off and the point gives digits 15 with scale 1.
        // The scale becomes 1 - 30 = -29, so the value is stored as 15 * 10^29 with scale 0.
        int e = s.IndexOfAny(new[] { 'E', 'e' });
        if (e >= 0)
        {
            exponent = int.Parse(s.Substring(e + 1), NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
            s = s.Substring(0, e);
        }
        int point = s.IndexOf('.');
        int scale = 0;
        if (point >= 0)
        {
            scale = s.Length - point - 1;
            s = s.Remove(point, 1);
        }
        BigInteger value = BigInteger.Parse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture);
        scale -= exponent;
        if (scale < 0)
        {
            return new ComputeStringFloat(value * BigInteger.Pow(10, -scale), 0);
        }
        return new ComputeStringFloat(value, scale);
    }

    public static explicit operator ComputeStringFloat(string text)
    {
        return Parse(text);
    }

    /// <summary>
    /// Goes through the decimal's invariant text, so the decimal's own trailing zeros carry over:
    /// 1.50m keeps scale 2.
    /// </summary>
    public static implicit operator ComputeStringFloat(decimal value)
    {
        return Parse(value.ToString(CultureInfo.InvariantCulture));
    }

    public static implicit operator ComputeStringInt(ComputeStringFloat value)
    {
        return new ComputeStringInt(value);
    }

    public static ComputeStringFloat operator +(ComputeStringFloat a, ComputeStringFloat b)
    {
        int scale = Math.Max(a._scale, b._scale);
        return new ComputeStringFloat(a.Scaled(scale) + b.Scaled(scale), scale);
    }

    public static ComputeStringFloat operator -(ComputeStringFloat a, ComputeStringFloat b)
    {
        int scale = Math.Max(a._scale, b._scale);
        return new ComputeStringFloat(a.Scaled(scale) - b.Scaled(scale), scale);
    }

    public static ComputeStringFloat operator *(ComputeStringFloat a, ComputeStringFloat b)
    {
        return new ComputeStringFloat(a._value * b._value, a._scale + b._scale);
    }

    public static ComputeStringFloat operator /(ComputeStringFloat a, ComputeStringFloat b)
    {
        return Divide(a, b, DividResaultPrecision);
    }

    /// <summary>The quotient cut to the given count of decimals.</summary>
    public static ComputeStringFloat Divide(ComputeStringFloat a, ComputeStringFloat b, int decimals)
    {
        // The result's unscaled value is a * 10^(decimals + b's scale - a's scale) / b, with the
        // power moved to the divisor when it is negative. For example, 1.5 / 0.25 with 0 decimals
        // has shift 1, and 150 / 25 = 6. BigInteger.Divide cuts toward zero and throws
        // DivideByZeroException when the divisor is zero.
        int shift = decimals + b._scale - a._scale;
        BigInteger numerator = shift >= 0 ? a._value * BigInteger.Pow(10, shift) : a._value;
        BigInteger denominator = shift >= 0 ? b._value : b._value * BigInteger.Pow(10, -shift);
        return new ComputeStringFloat(BigInteger.Divide(numerator, denominator), decimals);
    }

    public static int Compare(ComputeStringFloat a, ComputeStringFloat b)
    {
        int scale = Math.Max(a._scale, b._scale);
        return a.Scaled(scale).CompareTo(b.Scaled(scale));
    }

    /// <summary>The whole part, the decimals cut off.</summary>
    public ComputeStringInt TrimFloat()
    {
        return new ComputeStringInt(new ComputeStringFloat(BigInteger.Divide(_value, BigInteger.Pow(10, _scale)), 0));
    }

    private BigInteger Scaled(int scale)
    {
        // Only called with scale at least _scale, so the power of ten is never negative.
        return _value * BigInteger.Pow(10, scale - _scale);
    }

    public override string ToString()
    {
        // Padding keeps a leading zero: -5 with scale 3 pads to 0005, splits into 0 and 005, and
        // prints -0.005.
        string digits = BigInteger.Abs(_value).ToString(CultureInfo.InvariantCulture).PadLeft(_scale + 1, '0');
        string whole = digits.Substring(0, digits.Length - _scale);
        string fraction = digits.Substring(digits.Length - _scale).TrimEnd('0');
        return (_value.Sign < 0 ? "-" : "") + whole + (fraction.Length > 0 ? "." + fraction : "");
    }
}
