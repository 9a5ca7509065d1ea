/*
 * Fades a Light on the same GameObject linearly to zero over life seconds, and optionally removes
 * that Light afterwards.
 */
using UnityEngine;

namespace EpicToonFX
{
    public class ETFXLightFade : MonoBehaviour
    {
        private Light li;
        private float initIntensity;

        //How long it takes to dim the light
        [Header("Seconds to dim the light")] public float life = 0.2f;
        public bool killAfterLife = true;

        // Use this for initialization
        void Start()
        {
            if (gameObject.GetComponent<Light>())
            {
                li = gameObject.GetComponent<Light>();
                initIntensity = li.intensity;
            }
            else
            {
                print("No light object found on " + gameObject.name);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (gameObject.GetComponent<Light>())
            {
                // A fixed share of the starting intensity is removed per second; for example,
                // intensity 2 with life 0.2 drops by 10 per second and reaches zero after 0.2
                // seconds at any frame rate.
                li.intensity -= initIntensity * (Time.deltaTime / life);

                if (killAfterLife && li.intensity <= 0)
                {
                    // Only the Light is destroyed, so the GetComponent check above then fails and
                    // the fading stops.
                    Destroy(gameObject.GetComponent<Light>());
                }
            }
        }
    }
}
