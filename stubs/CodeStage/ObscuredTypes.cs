// Stand-in for CodeStage Anti-Cheat's obscured types (plain stand-in: each holds its value as is;
// FromEncrypted keeps the given encrypted value as the value and decrypts nothing).
using System;
using System.Collections.Generic;
using System.Linq;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>
    {
        /// <summary>
        /// Held in plain form here, where Anti-Cheat's ObscuredInt keeps it encrypted in memory.
        /// </summary>
        private int value;

        private ObscuredInt(int value) => this.value = value;

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt obscured) => obscured.value;
        public static ObscuredInt operator ++(ObscuredInt a) => a.value + 1;
        public static ObscuredInt operator --(ObscuredInt a) => a.value - 1;
        public bool Equals(ObscuredInt other) => value == other.value;
        public int CompareTo(ObscuredInt other) => value.CompareTo(other.value);
        public override bool Equals(object obj) => obj is ObscuredInt other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
        /// <summary>
        /// Does nothing here, where the library re-encrypts the value with a new random key.
        /// </summary>
        public void RandomizeCryptoKey()
        {
        }
    }

    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>
    {
        private float value;

        private ObscuredFloat(float value) => this.value = value;

        public static implicit operator ObscuredFloat(float value) => new ObscuredFloat(value);
        public static implicit operator float(ObscuredFloat obscured) => obscured.value;
        public bool Equals(ObscuredFloat other) => value.Equals(other.value);
        public override bool Equals(object obj) => obj is ObscuredFloat other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        private bool value;

        private ObscuredBool(bool value) => this.value = value;

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool obscured) => obscured.value;
        public bool Equals(ObscuredBool other) => value == other.value;
        public override bool Equals(object obj) => obj is ObscuredBool other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public struct ObscuredEnum<T> : IEquatable<ObscuredEnum<T>> where T : struct, Enum
    {
        private T value;

        private ObscuredEnum(T value) => this.value = value;

        public static implicit operator ObscuredEnum<T>(T value) => new ObscuredEnum<T>(value);
        public static implicit operator T(ObscuredEnum<T> obscured) => obscured.value;
        public static bool operator ==(ObscuredEnum<T> a, ObscuredEnum<T> b) => a.Equals(b);
        public static bool operator !=(ObscuredEnum<T> a, ObscuredEnum<T> b) => !a.Equals(b);
        public bool Equals(ObscuredEnum<T> other) => EqualityComparer<T>.Default.Equals(value, other.value);
        public override bool Equals(object obj) => obj is ObscuredEnum<T> other && Equals(other);
        public override int GetHashCode() => value.GetHashCode();
        public override string ToString() => value.ToString();
    }

    [Serializable]
    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value) => this.value = value;

        /// <summary>
        /// Keeps the encrypted chars as the value and ignores the key, where the library decrypts
        /// them with it.
        /// </summary>
        public static ObscuredString FromEncrypted(char[] encrypted, char[] key) => new ObscuredString(new string(encrypted));

        public void RandomizeCryptoKey()
        {
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString obscured) => obscured?.value;
        public override bool Equals(object obj) => obj is ObscuredString other ? other.value == value : obj is string s && s == value;
        public override int GetHashCode() => value?.GetHashCode() ?? 0;
        public override string ToString() => value;
    }

    [Serializable]
    public sealed class ObscuredByteArray
    {
        private readonly byte[] value;

        private ObscuredByteArray(byte[] value) => this.value = value;

        /// <summary>
        /// Copies the encrypted bytes as the value and ignores the key, where the library decrypts
        /// them.
        /// </summary>
        public static ObscuredByteArray FromEncrypted(byte[] encrypted, byte[] key) => new ObscuredByteArray(encrypted.ToArray());

        public void RandomizeCryptoKey()
        {
        }

        public static implicit operator ObscuredByteArray(byte[] value) => value == null ? null : new ObscuredByteArray(value.ToArray());
        public static implicit operator byte[](ObscuredByteArray obscured) => obscured?.value.ToArray();
    }
}
