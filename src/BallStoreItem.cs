/*
 * Base store ball asset that holds the ball's visuals and an unlock state; subclasses decide what
 * a click does while the ball is locked.
 */
using UnityEngine;

public abstract class BallStoreItem : ScriptableObject
{
    [SerializeField] Sprite image;
    [SerializeField] protected bool isUnlocked;
    [SerializeField] Mesh mesh;
    [SerializeField] protected Material material;

    public abstract void HandleLockedClick(BallStoreManager store);

    public Sprite Image => image;
    public Mesh Mesh => mesh;
    public Material Material => material;

    public virtual bool IsUnlocked
    {
        // Setting false clears only the PlayerPrefs flag stored under the asset name, so a ticked
        // serialized isUnlocked still reads true.
        get => isUnlocked || PlayerPrefs.GetInt(name, 0) == 1;
        set => PlayerPrefs.SetInt(name, value ? 1 : 0);
    }
}
