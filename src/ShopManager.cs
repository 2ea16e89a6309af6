using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class ShopItem {
    public int id;
    public Material saleMat;
    public bool isOwned;
}

/// <summary>
/// Holds the skins on sale; the selected ball, trail and platform are looked up here by id.
/// </summary>
public class ShopManager : MonoBehaviour {
    public static ShopManager instance;
    [SerializeField] List<ShopItem> items;

    private void Awake () {
        if (!instance) {
            instance = this;
        }
    }

    public ShopItem GetItemByID (int id) {
        return items.Find (item => item.id == id);
    }

    /// <summary>
    /// Marks the items whose ids the player owns.
    /// </summary>
    public void SetupItems () {
        foreach (ShopItem item in items) {
            item.isOwned = GameManager.instance.playerData.ownedItems.Contains (item.id);
        }
    }
}
