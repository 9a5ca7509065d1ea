using UnityEngine;

/// <summary>
/// Counts frames and gives the frame rate of the last half second.
/// </summary>
public class Fps : MonoBehaviour
{
    public int currentfps;
    int frames;
    float time;

    void Update()
    {
        frames++;
        time += Time.unscaledDeltaTime;
        if (time >= 0.5f)
        {
            currentfps = (int)(frames / time + 0.5f);
            frames = 0;
            time = 0f;
        }
    }
}
