/*
 * Builds the start item list from names and counts set in the inspector, loading each prefab by
 * name from one bundle through DLC.Load. The list is rebuilt on every read of
 * StartItemsDescription, so every read loads the prefabs again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PoolStartItemsDescriptionFromBundles : PoolStartItemsDescriptionAbstract
{
    [SerializeField]
    string _bundleName;

    [System.Serializable]
    public class ItemNameCountPair
    {
        public string Name;
        public int Count;
    }

    public List<ItemNameCountPair> startItemsDescription;

    public override List<Pool.ItemCountPair> StartItemsDescription
    {
        get
        {
            List <Pool.ItemCountPair> description = new List<Pool.ItemCountPair>();
            foreach (ItemNameCountPair nameCountDescription in startItemsDescription)
            {
                var go = DLC.Load(nameCountDescription.Name, _bundleName) as GameObject;
                // Missing assets, and assets that are not GameObjects, are logged and skipped, so
                // the result can be shorter than the inspector list.
                if (go == null)
                {
                    Debug.LogError(
                        string.Format(
                            "Pool prefab not found at path {0} in bundle {1}. Skipping",
                            nameCountDescription.Name,
                            _bundleName
                            )
                        );
                    continue;
                }

                Pool.ItemCountPair itemCountDescription = new Pool.ItemCountPair();
                // itemPrefab is null if the prefab has no PoolItem component, but the pair is
                // still added.
                itemCountDescription.itemPrefab = go.GetComponent<PoolItem>();
                itemCountDescription.count = nameCountDescription.Count;
                description.Add(itemCountDescription);
            }
            return description;
        }
    }
}
