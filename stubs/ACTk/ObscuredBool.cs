// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.ObscuredTypes.ObscuredBool).
using System;
using CodeStage.AntiCheat.Detectors;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>A bool kept as an int XOR-ed with a per-instance random key, beside a plain decoy copy (checked on read); the default struct reads false.</summary>
    [Serializable]
    public struct ObscuredBool : IEquatable<ObscuredBool>
    {
        [SerializeField] private int currentCryptoKey;
        [SerializeField] private int hiddenValue;
        [SerializeField] private bool fakeValue;

        private ObscuredBool(bool value)
        {
            currentCryptoKey = System.Random.Shared.Next(1, int.MaxValue);
            hiddenValue = (value ? 1 : 0) ^ currentCryptoKey;
            fakeValue = value;
        }

        private bool Value => ObscuredCheatingDetector.Checked((hiddenValue ^ currentCryptoKey) != 0, fakeValue);

        public static implicit operator ObscuredBool(bool value) => new ObscuredBool(value);
        public static implicit operator bool(ObscuredBool value) => value.Value;

        public static bool operator ==(ObscuredBool a, ObscuredBool b) => a.Value == b.Value;
        public static bool operator !=(ObscuredBool a, ObscuredBool b) => a.Value != b.Value;

        public override bool Equals(object obj) => obj is ObscuredBool o ? Equals(o) : obj is bool b && Value == b;
        public bool Equals(ObscuredBool obj) => Value == obj.Value;
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
    }
}
