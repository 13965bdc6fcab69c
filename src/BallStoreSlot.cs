/*
 * One shop button whose Locked state is the visibility of its lock overlay; assigning an item sets
 * the sprite and the lock, and activating the slot also removes the lock.
 */
using UnityEngine;
using UnityEngine.UI;

public class BallStoreSlot : MonoBehaviour
{
    [Header("Reference")]
    [SerializeField] Image image;
    [SerializeField] GameObject active, locked;

    public BallStoreItem Item
    {
        set
        {
            image.sprite = value.Image;
            Locked = !value.IsUnlocked;
        }
    }

    public bool Locked
    {
        get => locked.activeSelf;
        set => locked.SetActive(value);
    }

    public bool Active
    {
        set
        {
            active.SetActive(value);
            if (value && Locked)
                Locked = false;
        }
    }
}
