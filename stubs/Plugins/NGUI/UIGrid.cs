// Stands in for NGUI 2.x's UIGrid and UITable, which arrange their children. Reposition lays the active children
// out in child order: UIGrid in one row of cells 200 units wide, left to right; UITable stacks them downwards, each
// as tall as its tallest widget (a widget's height is its local y scale, as in NGUI 2.x, times its number of text
// lines for a label). There are no cell sizes or line lengths to set, no sorting, padding, pivot or automatic
// repositioning.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    private const float cCellWidth = 200f;

    public void Reposition()
    {
        float x = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(x, 0f, child.localPosition.z);
            x += cCellWidth;
        }
    }
}

public class UITable : MonoBehaviour
{
    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(child.localPosition.x, -y, child.localPosition.z);
            y += Height(child);
        }
    }

    private static float Height(Transform item)
    {
        float height = 0f;
        foreach (UIWidget widget in item.GetComponentsInChildren<UIWidget>())
        {
            float h = Mathf.Abs(widget.transform.localScale.y);
            UILabel label = widget as UILabel;
            if (label != null && label.text != null)
            {
                h *= label.text.Split('\n').Length;
            }
            height = Mathf.Max(height, h);
        }
        return height;
    }
}
