// Stands in for Anti-Cheat Toolkit (CodeStage.AntiCheat.Detectors.ObscuredCheatingDetector).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CodeStage.AntiCheat.Detectors
{
    /// <summary>
    /// Watches the obscured values from its Start on: when one is read and its plain decoy no longer
    /// matches its hidden value (a memory editor changed the decoy), detectionEvent is invoked once,
    /// on the detector's next Update, and the detector stops.
    /// </summary>
    public class ObscuredCheatingDetector : MonoBehaviour
    {
        public UnityEvent detectionEvent = new UnityEvent();
        static ObscuredCheatingDetector running;
        bool detected;

        void Start() => running = this;

        void Update()
        {
            if (!detected || running != this) return;
            running = null;
            detectionEvent.Invoke();
        }

        /// <summary>The value read, after reporting to the running detector when its decoy differs.</summary>
        internal static T Checked<T>(T value, T decoy)
        {
            if (!EqualityComparer<T>.Default.Equals(value, decoy) && running) running.detected = true;
            return value;
        }
    }
}
