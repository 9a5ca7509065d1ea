// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredInt).
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>An int kept XOR-ed with a per-instance random key, beside a plain decoy copy (checked on read); reads, converts and compares as the plain value.</summary>
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable, IFormattable
    {
        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int hiddenValue;
        /// <summary>
        /// This stub keeps the decoy for every value and compares it on every read, even for values
        /// set before the detector started; the toolkit keeps a decoy only for values set while its
        /// detector is running.
        /// </summary>
        [SerializeField] private int fakeValue;

        private ObscuredInt(int value)
        {
            currentCryptoKey = System.Random.Shared.Next(1, int.MaxValue);
            hiddenValue = value ^ currentCryptoKey;
            fakeValue = value;
        }

        private int Value => ObscuredCheatingDetector.Checked(hiddenValue ^ currentCryptoKey, fakeValue);

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.Value;

        public static ObscuredInt operator ++(ObscuredInt input) => new ObscuredInt(input.Value + 1);
        public static ObscuredInt operator --(ObscuredInt input) => new ObscuredInt(input.Value - 1);
        public static bool operator ==(ObscuredInt a, ObscuredInt b) => a.Value == b.Value;
        public static bool operator !=(ObscuredInt a, ObscuredInt b) => a.Value != b.Value;

        public override bool Equals(object obj) => obj is ObscuredInt o ? Equals(o) : obj is int i && Value == i;
        public bool Equals(ObscuredInt obj) => Value == obj.Value;
        public override int GetHashCode() => Value.GetHashCode();
        public int CompareTo(ObscuredInt other) => Value.CompareTo(other.Value);
        public int CompareTo(object obj) => obj is ObscuredInt o ? CompareTo(o) : Value.CompareTo(obj);

        public override string ToString() => Value.ToString();
        public string ToString(string format) => Value.ToString(format);
        public string ToString(IFormatProvider provider) => Value.ToString(provider);
        public string ToString(string format, IFormatProvider provider) => Value.ToString(format, provider);
    }
}
