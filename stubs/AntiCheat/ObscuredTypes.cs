// Stand-in for CodeStage Anti-Cheat Toolkit's obscured types (ObscuredInt/Float/Bool/String): plain values, no encryption.
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [JsonConverter(typeof(ObscuredIntConverter))]
    public struct ObscuredInt : IEquatable<ObscuredInt>
    {
        private int value;

        public static implicit operator ObscuredInt(int v)
        {
            return new ObscuredInt { value = v };
        }

        /// <summary>
        /// Returns the stored int with no check, while the toolkit decrypts here and reports to its
        /// ObscuredCheatingDetector when the value was changed in memory.
        /// </summary>
        public static implicit operator int(ObscuredInt o)
        {
            return o.value;
        }

        public static ObscuredInt operator ++(ObscuredInt o)
        {
            return o.value + 1;
        }

        public bool Equals(ObscuredInt other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt o && o.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [JsonConverter(typeof(ObscuredFloatConverter))]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float value;

        public static implicit operator ObscuredFloat(float v)
        {
            return new ObscuredFloat { value = v };
        }

        public static implicit operator float(ObscuredFloat o)
        {
            return o.value;
        }

        public bool Equals(ObscuredFloat other)
        {
            return value.Equals(other.value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat o && Equals(o);
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [JsonConverter(typeof(ObscuredBoolConverter))]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool value;

        public static implicit operator ObscuredBool(bool v)
        {
            return new ObscuredBool { value = v };
        }

        public static implicit operator bool(ObscuredBool o)
        {
            return o.value;
        }

        public bool Equals(ObscuredBool other)
        {
            return value == other.value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredBool o && o.value == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value.ToString();
        }
    }

    [JsonConverter(typeof(ObscuredStringConverter))]
    public class ObscuredString : IEquatable<ObscuredString>
    {
        private readonly string value;

        private ObscuredString(string v)
        {
            value = v;
        }

        public static implicit operator ObscuredString(string v)
        {
            return v == null ? null : new ObscuredString(v);
        }

        public static implicit operator string(ObscuredString o)
        {
            return o?.value;
        }

        public static bool operator ==(ObscuredString a, ObscuredString b)
        {
            return (string)a == (string)b;
        }

        public static bool operator !=(ObscuredString a, ObscuredString b)
        {
            return (string)a != (string)b;
        }

        public bool Equals(ObscuredString other)
        {
            return this == other;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredString o ? this == o : obj is string s && s == value;
        }

        public override int GetHashCode()
        {
            return value.GetHashCode();
        }

        public override string ToString()
        {
            return value;
        }
    }

    // JSON round trip writes and reads the plain value.
    public class ObscuredIntConverter : JsonConverter<ObscuredInt>
    {
        public override ObscuredInt Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o)
        {
            return reader.GetInt32();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredInt v, JsonSerializerOptions o)
        {
            writer.WriteNumberValue((int)v);
        }
    }

    public class ObscuredFloatConverter : JsonConverter<ObscuredFloat>
    {
        public override ObscuredFloat Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o)
        {
            return reader.GetSingle();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredFloat v, JsonSerializerOptions o)
        {
            writer.WriteNumberValue((float)v);
        }
    }

    public class ObscuredBoolConverter : JsonConverter<ObscuredBool>
    {
        public override ObscuredBool Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o)
        {
            return reader.GetBoolean();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredBool v, JsonSerializerOptions o)
        {
            writer.WriteBooleanValue(v);
        }
    }

    public class ObscuredStringConverter : JsonConverter<ObscuredString>
    {
        public override ObscuredString Read(ref Utf8JsonReader reader, Type t, JsonSerializerOptions o)
        {
            return reader.GetString();
        }

        public override void Write(Utf8JsonWriter writer, ObscuredString v, JsonSerializerOptions o)
        {
            writer.WriteStringValue((string)v);
        }
    }
}
