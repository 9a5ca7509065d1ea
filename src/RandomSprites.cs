/*
 * Scatters the renderers horizontally in even steps and gives each a random sprite whenever the
 * object is enabled.
 */
using UnityEngine;

public class RandomSprites : MonoBehaviour
{
    public Sprite[] Images;
    public SpriteRenderer[] Sprites;

    private void OnEnable()
    {
        Init();
    }
    [ContextMenu("테스트")]
    public void Init()
    {
        // For 10 renderers the step is 23, so renderer i lands at 23*i - 3, shifted by up to 1.5
        // either way.
        float offset = 230f / Sprites.Length;

        for(int i =0; i < Sprites.Length; i++)
        {
            var Pos = Sprites[i].transform.localPosition;
            Pos.x = offset * i - 3f + Random.Range(-1.5f, 1.5f);
            Sprites[i].transform.localPosition = Pos;

            Sprites[i].sprite = Images[Random.Range(0, Images.Length)];
        }

    }

    
}
