/*
 * Places and collects rubies. Animated gaps in each new cylinder get a pooled ruby, while the top
 * cylinder gets a full ring spaced padding of a turn apart. Once the ball heads to that cylinder,
 * Update matches the ball's turn fraction to the nearest ring slot and collects that ruby, firing
 * EventOnAllItemsJustCollected when the active count reaches zero. Every collected ruby raises
 * EventOnRubyJustCollected, and theme changes recolour the shared ruby material.
 */
using MyColors;
using UnityEngine;

public class RubyManager : ItemManager<Ruby, RubyManager>
{
    [Header("Settings")]
    [Range(0, 1)] [SerializeField] float rubyRadius = 0.05f;
    [SerializeField] float padding = 0.1f;
    int activeTopRubies;
    BallMovement ball;
    Helix helix;
    bool isBallOnTopCylinder;
    /// <summary>
    /// Holds the prefab's shared material, so recolouring it changes every ruby that uses it.
    /// </summary>
    Material rubyMaterial;

    public Color RubyColor
    {
        get => rubyMaterial.color;
        set => rubyMaterial.color = value;
    }

    #region Events
    public event System.Action EventOnRubyJustCollected;
    public event System.Action EventOnAllItemsJustCollected;
    #endregion

    #region Init
    protected override void Awake()
    {
        base.Awake();
        helix = Helix.Instance;
        helix.EventOnBuiltTopCylinder += OnBuiltTopCylinder;
        helix.EventOnLastCylinder += OnLastCylinderPassed;
        ball = Ball.Instance.BallMovement;
        ball.EventOnStartJump += DecideItsLastCylinder;
        ball.EventOnSuperJump += DecideItsLastCylinder;
        ball.EventOnCurrentCylinderPassed += DecideItsLastCylinder;
        InputHandler.Instance.EventOnGoToMenu += OnRestart;
        InputHandler.Instance.EventOnContinueGame += OnRestart;
        SecondChanceView.Instance.EventOnSecondChanceYes += () => isBallOnTopCylinder = false;
        ThemeManager.Instance.EventOnThemeChanged += (t) => RubyColor = t.ruby;
    }

    void OnRestart()
    {
        isBallOnTopCylinder = false;
    }

    protected override void Initialize()
    {
        base.Initialize();
        rubyMaterial = itemPrefab.GetComponent<MeshRenderer>().sharedMaterial;
    }
    #endregion

    protected override void OnBuiltNextCylinder(GapInfo[] gapInfo, int index)
    {
        if (gapInfo != null)
            foreach (var g in gapInfo)
                if (g.Gap.Item == null && g.IsAnimated)
                    g.Gap.SetItem(pool.Get(), spawnPosition);
    }

    void OnBuiltTopCylinder(Cylinder cylinder)
    {
        // Each step turns by padding of a full circle; padding 0.1 gives 36 degrees and ten rubies
        // at f = 0, 0.1 … 0.9.
        Quaternion rot = Quaternion.Euler(0, 360 * padding, 0);
        Vector3 pos = new Vector3(0, 0.5f, spawnPosition);
        // Lifts the ring by half the prefab height, converted into the cylinder's local space.
        pos.y += cylinder.transform.InverseTransformVector(itemPrefab.transform.localScale).y / 2;
        int topRubiesIndex = 0;
        for (float f = 0; f < 1; f += padding)
        {
            Ruby ruby = pool.Get();
            ruby.transform.SetParent(cylinder.transform);
            ruby.transform.localPosition = pos;
            pos = rot * pos;
            // List slots are reused and extras trimmed, so topRubies holds exactly this ring in
            // angle order.
            if (topRubies.Count > topRubiesIndex)
                topRubies[topRubiesIndex] = ruby;
            else
                topRubies.Add(ruby);
            topRubiesIndex++;
        }
        if (topRubiesIndex < topRubies.Count)
            topRubies.RemoveRange(topRubiesIndex, topRubies.Count - topRubiesIndex);
        activeTopRubies = topRubies.Count;
    }

    void OnLastCylinderPassed()
    {
        // Unparents the ring so it no longer follows the cylinder's transform.
        foreach (Ruby item in topRubies)
            item.transform.parent = null;
    }

    void Update()
    {
        if (topRubies != null)
            foreach (var r in topRubies)
                r.Upd();
        if (isBallOnTopCylinder)
            if (Mathf.Abs(topRubies[0].transform.position.y - ball.transform.position.y) <= itemPrefab.transform.localScale.y / 2)
            {
                // The fractional turn is snapped to the nearest slot: with padding 0.1, a position
                // of 3.97 gives 0.97, which rounds to 1.0 and wraps to slot 0.
                float ballPos = ball.CurrentPos % 1;
                float nearestRubySpwnPoint = Mathf.Round(ballPos / padding) * padding;
                if (nearestRubySpwnPoint == 1)
                    nearestRubySpwnPoint = 0;
                // Only positions within rubyRadius of the slot count: with radius 0.05, ballPos
                // 0.93 lies 0.03 from slot 0.9 and collects.
                if (Mathf.Abs(nearestRubySpwnPoint - ballPos) < rubyRadius)
                {
                    // The slot fraction times the ring size gives the index, e.g. 0.9 × 10 = 9;
                    // the modulo keeps the index in range.
                    int rubyIndex = (int)(topRubies.Count * nearestRubySpwnPoint) % topRubies.Count;
                    if (topRubies[rubyIndex].gameObject.activeSelf)
                    {
                        topRubies[rubyIndex].OnCollect();
                        // activeTopRubies starts at the ring size, so the all-collected event
                        // fires when the last active ruby of the ring is taken.
                        activeTopRubies--;
                        if (activeTopRubies == 0)
                            EventOnAllItemsJustCollected?.Invoke();
                    }
                }
            }
    }

    void DecideItsLastCylinder()
    {
        // Marks the ball as on the top cylinder when CurrentIndex is exactly two below Height,
        // e.g. 18 of 20; menu, continue or a second chance clears the mark.
        if (helix.Height - helix.CurrentIndex == 2)
        {
            isBallOnTopCylinder = true;
        }
    }

    protected override void OnItemCollected()
    {
        EventOnRubyJustCollected?.Invoke();
        base.OnItemCollected();
    }

}
