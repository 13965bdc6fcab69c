/*
 * A store ball unlocked by purchase; a click while it is locked opens the store's price panel with
 * its price.
 */
using UnityEngine;

[CreateAssetMenuAttribute(fileName = nameof(BuyStoreItem), menuName = "BallStoreItems/" + nameof(BuyStoreItem))]
public class BuyStoreItem : BallStoreItem
{
    [SerializeField] int price;

    public override void HandleLockedClick(BallStoreManager store) => store.SetUpPriceInfo(price);

}
