/*
 * Keeps an integer span from a to b that shifts or stretches when items are inserted or removed at
 * an index, and reports each change through an event.
 */
using System;
using UnityEngine;

[Serializable]
public class Range {
    int min;

    public int a;
    public int b;

    public event Action<int> EventOnRangeHasChanged;

    public Range(int a = 0, int b = 0) {
        Set(a, b);
    }

    public void Set(int a, int b) {
        this.a = min = a;
        this.b = b;
    }

    public void MoveMin(int value) {
        min += value;
        a += value;
        b += value;
    }

    public void Update(int index, int range) {
        // An empty span still at min ignores removals and zero shifts.
        if (a == b && a == min && range < 1) {
            return;
        }

        bool isUpdate = false;
        if (index <= a) {
            a += range;
            b += range;
            isUpdate = true;
        } else if (index < b) {
            b += range;
            isUpdate = true;
        }

        if (isUpdate && EventOnRangeHasChanged != null) {
            EventOnRangeHasChanged(range);
        }
    }
}
