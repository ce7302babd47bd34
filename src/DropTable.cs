/*
 * Picks an item by weight: Init sums the weights, and GetItem draws r below that sum and walks the
 * list, subtracting each weight until r falls under one; with weights 3 and 1, r = 3.2 leaves 0.2
 * and picks the second.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class DropItem<T>
{
    public T item;
    public float weight;
}

[System.Serializable]
public class DropTable<T>
{
    public List<DropItem<T>> items = new();
    [DisplayWithoutEdit] public float totalWeight;

    public void Init() => totalWeight = items.Sum(x => x.weight);

    public T GetItem()
    {
        float r = Random.Range(0f, totalWeight);
        foreach (var i in items)
        {
            if (r < i.weight) return i.item;
            r -= i.weight;
        }
        return default;
    }
}

[System.Serializable]
public class BiomeTiles
{
    public DropTable<UnityEngine.Tilemaps.Tile> table;
}
