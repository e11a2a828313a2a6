/*
 * Activates itself and shows a boss reward's icon and amount from an entity container holding one
 * entity type.
 */
using AstroLords.Domain;
using UnityEngine;

public class RewardsForBossInArena : MonoBehaviour
{
	[SerializeField]
	private UILabel _rewardsCount;

	[SerializeField]
	private UISprite _bossRewards;

	private void Start()
	{
	}

	public void SetReward(EntityContainer container)
	{
		base.gameObject.SetActive(true);
		this._rewardsCount.text = container.ReturnQuantityIfOneKey().ToString();
		// The atlas and the sprite name both come from the container's single type.
		this._bossRewards.atlas = AtlasManager.GetEntityAtlas(container.ReturnQuantityTypeIfOneKey());
		this._bossRewards.spriteName = AtlasManager.GetEntityPicName(container.ReturnQuantityTypeIfOneKey(), false);
	}

	private void Update()
	{
	}
}
