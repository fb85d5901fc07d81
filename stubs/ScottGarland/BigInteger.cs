// Stand-in for ScottGarland.BigInteger (arbitrary-size integer class), backed by System.Numerics.BigInteger.
using System;
using N = System.Numerics.BigInteger;

namespace ScottGarland
{
    public class BigInteger
    {
        private readonly N value;

        private BigInteger(N v)
        {
            value = v;
        }

        public BigInteger(int v) : this((N)v)
        {
        }

        public BigInteger(long v) : this((N)v)
        {
        }

        public BigInteger(ulong v) : this((N)v)
        {
        }

        public BigInteger(string digits) : this(N.Parse(digits, System.Globalization.CultureInfo.InvariantCulture))
        {
        }

        public static implicit operator BigInteger(int v)
        {
            return new BigInteger(v);
        }

        public static BigInteger operator +(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value + b.value);
        }

        public static BigInteger operator -(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value - b.value);
        }

        public static BigInteger operator *(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value * b.value);
        }

        public static BigInteger operator /(BigInteger a, BigInteger b)
        {
            return new BigInteger(a.value / b.value);
        }

        public static BigInteger operator -(BigInteger a)
        {
            return new BigInteger(-a.value);
        }

        public static bool operator ==(BigInteger a, BigInteger b)
        {
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
                return ReferenceEquals(a, b);
            return a.value == b.value;
        }

        public static bool operator !=(BigInteger a, BigInteger b)
        {
            return !(a == b);
        }

        public static bool operator <(BigInteger a, BigInteger b)
        {
            return a.value < b.value;
        }

        public static bool operator >(BigInteger a, BigInteger b)
        {
            return a.value > b.value;
        }

        public static bool operator <=(BigInteger a, BigInteger b)
        {
            return a.value <= b.value;
        }

        public static bool operator >=(BigInteger a, BigInteger b)
        {
            return a.value >= b.value;
        }

        public override bool Equals(object obj)
        {
            return obj is BigInteger b && b.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        public static BigInteger Multiply(BigInteger a, BigInteger b)
        {
            return a * b;
        }

        // Exact product with the float's true binary value, truncated toward zero.
        public static BigInteger Multiply(BigInteger a, float f)
        {
            return new BigInteger(MultiplyExact(a.value, f));
        }

        public static BigInteger Divide(BigInteger a, BigInteger b)
        {
            return a / b;
        }

        // base^exp truncated: the integer part of exp exactly, the fractional part as a double factor.
        public static BigInteger Pow(BigInteger b, float exp)
        {
            double e = exp;
            if (e < 0)
                return new BigInteger(new N(Math.Truncate(Math.Pow((double)b.value, e))));
            double whole = Math.Floor(e);
            N result = N.Pow(b.value, (int)whole);
            double frac = e - whole;
            if (frac == 0)
                return new BigInteger(result);
            return new BigInteger(MultiplyExact(result, Math.Pow((double)b.value, frac)));
        }

        public static float FloatDivde(BigInteger a, BigInteger b)
        {
            if (b.value.IsZero)
                return a.value.Sign / 0f;
            N q = N.DivRem(a.value, b.value, out N r);
            // Shift remainder and divisor down together so both fit in a double.
            long shift = Math.Max(0, (long)b.value.GetBitLength() - 1000);
            double fraction = (double)(r >> (int)shift) / (double)(N.Abs(b.value) >> (int)shift) * b.value.Sign;
            return (float)((double)q + fraction);
        }

        public string ChangeMoney()
        {
            return ChangeMoney(this);
        }

        // Plain digits under 1,000; above, two decimals (truncated) and one unit per power of 1,000:
        // K, M, B, T, then aa, ab, ... az, ba, ...
        public static string ChangeMoney(BigInteger money)
        {
            N v = N.Abs(money.value);
            string sign = money.value.Sign < 0 ? "-" : "";
            if (v < 1000)
                return sign + v.ToString();
            int power = 0;
            N scaled = v;
            while (scaled >= 1000)
            {
                scaled /= 1000;
                power++;
            }
            N hundredths = v * 100 / N.Pow(1000, power);
            return sign + (hundredths / 100) + "." + (hundredths % 100).ToString("D2") + Unit(power);
        }

        private static string Unit(int power)
        {
            if (power <= 4)
                return new[] { "", "K", "M", "B", "T" }[power];
            int i = power - 5;
            return ((char)('a' + i / 26)).ToString() + (char)('a' + i % 26);
        }

        private static N MultiplyExact(N a, double d)
        {
            if (d == 0)
                return N.Zero;
            long bits = BitConverter.DoubleToInt64Bits(d);
            int exp = (int)((bits >> 52) & 0x7FF);
            long mant = bits & 0xFFFFFFFFFFFFFL;
            if (exp == 0)
                exp = 1;
            else
                mant |= 1L << 52;
            exp -= 1075;
            N product = a * (bits < 0 ? -mant : mant);
            return exp >= 0 ? product << exp : N.Divide(product, N.One << -exp);
        }
    }
}
