// Stands in for NGUI 2.x's UIGrid and UITable, which arrange their children. Reposition lays the active children
// out in child order: UIGrid in cells of cellWidth x cellHeight, left to right, starting a new row below after
// maxPerLine cells (0: one row); UITable stacks them downwards, each as tall as its tallest widget (a widget's
// height is its local y scale, as in NGUI 2.x, times its number of text lines for a label). There is no sorting,
// padding, pivot, vertical arrangement or automatic repositioning.
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public int maxPerLine = 0;

    public void Reposition()
    {
        int x = 0;
        int y = 0;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
            {
                continue;
            }
            child.localPosition = new Vector3(cellWidth * x, -cellHeight * y, child.localPosition.z);
            x++;
            if (maxPerLine > 0 && x >= maxPerLine)
            {
                x = 0;
                y++;
            }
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
