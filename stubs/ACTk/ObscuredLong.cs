// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredLong).
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>A long kept XOR-ed with a per-instance random key, beside a plain decoy copy (checked on read); reads, converts and compares as the plain value.</summary>
    [Serializable]
    public struct ObscuredLong : IEquatable<ObscuredLong>, IComparable<ObscuredLong>, IComparable, IFormattable
    {
        [SerializeField] private long currentCryptoKey;
        [SerializeField] private long hiddenValue;
        /// <summary>
        /// As with ObscuredInt here, the decoy is always kept and checked on each read; the toolkit
        /// keeps one only for values set while its detector runs, so older values are not checked.
        /// </summary>
        [SerializeField] private long fakeValue;

        private ObscuredLong(long value)
        {
            currentCryptoKey = System.Random.Shared.NextInt64(1, long.MaxValue);
            hiddenValue = value ^ currentCryptoKey;
            fakeValue = value;
        }

        private long Value => ObscuredCheatingDetector.Checked(hiddenValue ^ currentCryptoKey, fakeValue);

        public static implicit operator ObscuredLong(long value) => new ObscuredLong(value);
        public static implicit operator long(ObscuredLong value) => value.Value;

        public static ObscuredLong operator ++(ObscuredLong input) => new ObscuredLong(input.Value + 1);
        public static ObscuredLong operator --(ObscuredLong input) => new ObscuredLong(input.Value - 1);
        public static bool operator ==(ObscuredLong a, ObscuredLong b) => a.Value == b.Value;
        public static bool operator !=(ObscuredLong a, ObscuredLong b) => a.Value != b.Value;

        public override bool Equals(object obj) => obj is ObscuredLong o ? Equals(o) : obj is long i && Value == i;
        public bool Equals(ObscuredLong obj) => Value == obj.Value;
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ObscuredLong other) => Value.CompareTo(other.Value);
        public int CompareTo(object obj) => obj is ObscuredLong o ? CompareTo(o) : Value.CompareTo(obj);

        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(IFormatProvider provider) => Value.ToString(provider);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }
}
