/*
 * Mine that, when exploded, spawns an explosion at its spot and returns itself to the pool.
 */
using UnityEngine;

public class MineView : PoolItemByName {
    public void Explode()
    {
        var explosion = BattleResourceContainer.Instance.GetMineExplosionGameObject();
        explosion.transform.position = transform.position;
        Pool.Instance.Push(this);
    }
}
