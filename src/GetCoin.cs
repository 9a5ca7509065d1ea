/*
 * Spawns pooled coins at a world position that fly to Target, plays a coin sound, and 0.6 seconds
 * later plays the gold UI effect and adds the gold.
 */
using EZObjectPools;
using System.Collections;
using UnityEngine;
using UnityEngine.Purchasing;

public class GetCoin : MonoBehaviour
{
    public EZObjectPool pool;
    public Transform Target;
    GameManager GM;
    public UIManager UM;
    public PlayerManager PM;
    WaitForSeconds sec = new WaitForSeconds(0.6f);
    void Awake()
    {
        GM = GameManager.Instance;
    }
    // Start is called before the first frame update
    void Start()
    {
    }

    public void GenCoin(Vector3 worldPos, int Num, long value)
    {
        GM.CoinSound(3);
        for (int i =0; i<Num;i++)
        {
            // Stops spawning when the pool has no free object, but the full value is still added.
            if (!pool.TryGetNextObject(worldPos, Quaternion.identity, out var g)) break;
            g.SetActive(true);
            g.GetComponent<CoinMove>().Init(Target);
        }
        StartCoroutine(addMoney(value));
    }
    IEnumerator addMoney(long value)
    {
        yield return sec;
        UM.GoldFX();
        GM.AddGold(value);
    }
}
