using UnityEngine;

/// <summary>
/// The player's script: fills the rage bar as the player's hits land and removes the player on death.
/// </summary>
public class ThirdPersonUserControl : MonoBehaviour
{
    public float rageStep = 0.1f;

    float rage;

    void Awake()
    {
        // Before HealthHandler.Start, so that the player's hits reach PlayerHp.
        GetComponent<HealthHandler>().Spawned();
    }

    public void OnEnemyHit()
    {
        rage = Mathf.Min(1, rage + rageStep);
        RageBarHandler rageBar = GameObject.Find("RageBar").GetComponent<RageBarHandler>();
        rageBar.OnNewRagePercent(rage);
        rageBar.SetRageEnabled(rage >= 1);
    }

    void OnDie()
    {
        // Half a second lets the death sound, invoked up to 0.1 s later, still play.
        Destroy(gameObject, 0.5f);
    }
}
