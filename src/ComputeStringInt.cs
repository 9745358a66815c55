/// <summary>
/// A coin amount of any size, read from and written as decimal text. A price grown by a
/// ComputeStringFloat product keeps its decimals until TrimFloat cuts them; a quotient is whole.
/// </summary>
public struct ComputeStringInt
{
    /// <summary>
    /// May carry decimals from products or from text such as "2.5"; only TrimFloat and / give whole
    /// values.
    /// </summary>
    private readonly ComputeStringFloat _value;

    public ComputeStringInt(ComputeStringFloat value)
    {
        _value = value;
    }

    public ComputeStringInt(string text)
    {
        _value = ComputeStringFloat.Parse(text);
    }

    public static implicit operator ComputeStringInt(string text)
    {
        return new ComputeStringInt(text);
    }

    /// <summary>
    /// The long reaches the ComputeStringFloat constructor through the built-in long-to-decimal
    /// conversion and the decimal conversion, so it is parsed from its invariant text.
    /// </summary>
    public static implicit operator ComputeStringInt(long value)
    {
        return new ComputeStringInt(value);
    }

    public static implicit operator string(ComputeStringInt value)
    {
        return value.ToString();
    }

    public ComputeStringFloat ToComputeStringFloat()
    {
        return _value;
    }

    public ComputeStringInt TrimFloat()
    {
        return _value.TrimFloat();
    }

    /// <summary>
    /// Decimals are kept, so "1.5" + "2" gives 3.5; the float result is turned back by its implicit
    /// conversion, and - and * work the same way.
    /// </summary>
    public static ComputeStringInt operator +(ComputeStringInt a, ComputeStringInt b)
    {
        return a._value + b._value;
    }

    public static string operator +(string a, ComputeStringInt b)
    {
        return a + b.ToString();
    }

    public static ComputeStringInt operator -(ComputeStringInt a, ComputeStringInt b)
    {
        return a._value - b._value;
    }

    public static ComputeStringInt operator *(ComputeStringInt a, ComputeStringInt b)
    {
        return a._value * b._value;
    }

    /// <summary>
    /// The quotient is cut to a whole number toward zero: 7 / 2 is 3 and -7 / 2 is -3. A zero
    /// divisor throws DivideByZeroException.
    /// </summary>
    public static ComputeStringInt operator /(ComputeStringInt a, ComputeStringInt b)
    {
        return ComputeStringFloat.Divide(a._value, b._value, 0);
    }

    /// <summary>
    /// Comparisons include the decimals, so 1.5 &gt; 1 is true.
    /// </summary>
    public static bool operator >(ComputeStringInt a, ComputeStringInt b)
    {
        return ComputeStringFloat.Compare(a._value, b._value) > 0;
    }

    public static bool operator <(ComputeStringInt a, ComputeStringInt b)
    {
        return ComputeStringFloat.Compare(a._value, b._value) < 0;
    }

    public static bool operator >=(ComputeStringInt a, ComputeStringInt b)
    {
        return ComputeStringFloat.Compare(a._value, b._value) >= 0;
    }

    public static bool operator <=(ComputeStringInt a, ComputeStringInt b)
    {
        return ComputeStringFloat.Compare(a._value, b._value) <= 0;
    }

    public override string ToString()
    {
        return _value.ToString();
    }
}
