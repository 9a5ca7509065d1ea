// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredString).
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// A string kept as its chars XOR-ed with a per-instance random key, beside a plain decoy copy
    /// (checked on read). A new instance made without a value (as scene loading does) reads "".
    /// </summary>
    [Serializable]
    public sealed class ObscuredString : IEquatable<ObscuredString>, IComparable<ObscuredString>
    {
        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int[] hiddenChars;
        /// <summary>
        /// This stub always stores and checks the decoy string, whenever the value was set; the
        /// toolkit keeps a decoy only for values set while its cheating detector is running.
        /// </summary>
        [SerializeField] private string fakeValue;

        public ObscuredString() : this(string.Empty) { }

        private ObscuredString(string value)
        {
            currentCryptoKey = System.Random.Shared.Next(1, int.MaxValue);
            hiddenChars = new int[value.Length];
            for (int i = 0; i < value.Length; i++) hiddenChars[i] = value[i] ^ currentCryptoKey;
            fakeValue = value;
        }

        private string Value
        {
            get
            {
                if (hiddenChars == null) return string.Empty;
                var chars = new char[hiddenChars.Length];
                for (int i = 0; i < chars.Length; i++) chars[i] = (char)(hiddenChars[i] ^ currentCryptoKey);
                return ObscuredCheatingDetector.Checked(new string(chars), fakeValue);
            }
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.Value;

        public static bool operator ==(ObscuredString a, ObscuredString b) => (string)a == (string)b;
        public static bool operator !=(ObscuredString a, ObscuredString b) => (string)a != (string)b;
        public static bool operator ==(ObscuredString a, string b) => (string)a == b;
        public static bool operator !=(ObscuredString a, string b) => (string)a != b;
        public static bool operator ==(string a, ObscuredString b) => a == (string)b;
        public static bool operator !=(string a, ObscuredString b) => a != (string)b;

        public override bool Equals(object obj) => obj is ObscuredString o ? Equals(o) : obj is string s && Value == s;
        public bool Equals(ObscuredString other) => other is not null && Value == other.Value;
        public int CompareTo(ObscuredString other) => string.CompareOrdinal(Value, other?.Value);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value;
    }
}
