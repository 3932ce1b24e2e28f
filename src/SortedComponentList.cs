using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Components kept sorted by their position on one axis (0 x, 1 y, 2 z) as it was when added, for
/// range queries along that axis.
/// </summary>
public class SortedComponentList<T> where T : Component
{
    private int axis;
    private List<float> keys = new List<float>();
    private List<T> items = new List<T>();

    public SortedComponentList(int axis)
    {
        this.axis = axis;
    }

    public T this[int index]
    {
        get { return items[index]; }
    }

    public void Add(T item)
    {
        float key = item.transform.position[axis];
        int index = LowerBound(key);
        keys.Insert(index, key);
        items.Insert(index, item);
    }

    public void Remove(T item)
    {
        int index = items.IndexOf(item);
        if (index >= 0) {
            keys.RemoveAt(index);
            items.RemoveAt(index);
        }
    }

    // Those whose position lies in min..max, in order along the axis.
    public List<T> RangeQuery(float min, float max)
    {
        List<T> result = new List<T>();
        for (int i = LowerBound(min); i < keys.Count && keys[i] <= max; i++) {
            result.Add(items[i]);
        }
        return result;
    }

    // The first index whose key is not below key.
    private int LowerBound(float key)
    {
        int low = 0;
        int high = keys.Count;
        while (low < high) {
            int mid = (low + high) / 2;
            if (keys[mid] < key) {
                low = mid + 1;
            }
            else {
                high = mid;
            }
        }
        return low;
    }
}
