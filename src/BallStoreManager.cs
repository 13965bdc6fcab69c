/*
 * Runs the ball shop: each slot shows the item at the same index, and the chosen ball's index is
 * kept in PlayerPrefs. A click on an unlocked ball makes it active; a click on a locked ball lets
 * the item open either the achievement panel or the price panel. Buying through the price panel
 * spends rubies, then unlocks and activates the stored selection. After each level completion,
 * slots whose items have become unlocked lose their lock, and an indicator stays on until the shop
 * is next opened.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallStoreManager : View<BallStoreManager>
{
    [Header("References")]
    [SerializeField] BallStoreSlot[] slots;
    [SerializeField] BallStoreItem[] items;
    [SerializeField] GameObject ballUlockedIndicator;
    [SerializeField] GameObject achievementInfoView;
    [SerializeField] GameObject priceInfoView;
    [SerializeField] GameObject priceInfoViewButton;
    [SerializeField] Text txtAchieventInfo;
    [SerializeField] Text txtPrice;
    int selectedPrice;
    /// <summary>
    /// Set when a locked slot is clicked; BuyBtn buys this index at selectedPrice.
    /// </summary>
    int selectedItem = -1;

    public event System.Action<BallStoreItem> EventOnActiveItemChanged;

    public const string ACTIVE_ITEM = "activeItem";
    public int ActiveItem
    {
        get => PlayerPrefs.GetInt(ACTIVE_ITEM, 0);
        private set
        {
            // The old index is read before the new one is saved, so the previous slot is switched
            // off first; listeners then receive the new item.
            slots[ActiveItem].Active = false;
            PlayerPrefs.SetInt(ACTIVE_ITEM, value);
            slots[value].Active = true;
            EventOnActiveItemChanged?.Invoke(items[value]);
        }
    }

    public BallStoreItem ActiveBall => items[ActiveItem];

    protected override void Awake()
    {
        base.Awake();
        RubyManager.Instance.EventOnAllItemsJustCollected += OnLevelCompleted;
    }

    protected override void Initialize()
    {
        // Slots and items are paired by index up to the shorter array; any extras are left
        // untouched.
        for (int i = 0; i < slots.Length && i < items.Length; i++)
        {
            slots[i].Item = items[i];
            slots[i].Active = ActiveItem == i;
        }
    }

    public void OnSlotClick(int index)
    {
        if (index == ActiveItem) return;
        BallStoreItem item = items[index];
        if (item.IsUnlocked)
        {
            ActiveItem = index;
            DisableViews();
        }
        else
        {
            selectedItem = index;
            item.HandleLockedClick(this);
        }
    }

    public void SetUpAchieveableInfo(string info)
    {
        priceInfoView.SetActive(false);
        achievementInfoView.SetActive(true);
        txtAchieventInfo.text = info;
    }

    public void SetUpPriceInfo(int price)
    {
        priceInfoView.SetActive(true);
        achievementInfoView.SetActive(false);
        // The buy button appears only when the stored rubies cover the price, e.g. 50 rubies with
        // a price of 60 hides it.
        priceInfoViewButton.SetActive(GameUIController.Instance.RubyCount >= price);
        selectedPrice = price;
        txtPrice.text = price.ToString();
    }

    public void BuyBtn()
    {
        BallStoreItem item = items[selectedItem];
        // Assigning RubyCount also refreshes the ruby text in GameUIController.
        GameUIController.Instance.RubyCount -= selectedPrice;
        ActiveItem = selectedItem;
        item.IsUnlocked = true;
        DisableViews();
    }

    void DisableViews()
    {
        priceInfoView.SetActive(false);
        achievementInfoView.SetActive(false);
    }

    protected override void OnOpened()
    {
        base.OnOpened();
        DisableViews();
        if (ballUlockedIndicator.activeSelf)
            ballUlockedIndicator.SetActive(false);
    }

    void OnLevelCompleted()
    {
        for (int i = 0; i < slots.Length && i < items.Length; i++)
        {
            // Only slots still showing the lock change, so the indicator turns on just for
            // conditions newly met.
            if (slots[i].Locked && items[i].IsUnlocked)
            {
                if (!ballUlockedIndicator.activeSelf)
                    ballUlockedIndicator.SetActive(true);
                slots[i].Locked = false;
            }
        }
    }

}
