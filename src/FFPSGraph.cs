/*
 * Draws a rolling graph of recent frame times using a LineRenderer added to the same object. Start
 * sets up the line and records a baseline time. Each Update measures the real time since the
 * previous frame, which Time.timeScale does not affect, and puts it into mFrameTimes. It then
 * rebuilds the line with one vertex per stored sample.
 */
using UnityEngine;

public class FFPSGraph : MonoBehaviour
{
    protected CircularBuffer<float> mFrameTimes = new CircularBuffer<float>(100, true);
    protected LineRenderer mGraph;
    private Color cColor = new Color(1f, 1f, 1f, 0.5f);
    private const float cLineWidth = 0.008f;
    protected float mLastTime;

    private void Start()
    {
        this.mGraph = base.gameObject.AddComponent<LineRenderer>();
        this.mGraph.transform.localPosition = new Vector3(0f, 0f, 1f);
        this.mGraph.useWorldSpace = false;
        this.mGraph.SetWidth(cLineWidth, cLineWidth);
        this.mGraph.SetColors(this.cColor, this.cColor);
        this.mGraph.material = Resources.Load("White", typeof(Material)) as Material;
        this.mLastTime = Time.realtimeSinceStartup;
    }

    private void Update()
    {
        float frameTime = Time.realtimeSinceStartup - this.mLastTime;
        this.mLastTime = Time.realtimeSinceStartup;
        this.mFrameTimes.Put(frameTime);
        float maxTime = 0f;
        this.mGraph.SetVertexCount(this.mFrameTimes.Size);
        int index = 0;
        foreach (float time in this.mFrameTimes)
        {
            if (time > maxTime)
            {
                maxTime = time;
            }
            // X spaces samples 3 units apart, and Y scales seconds by 5000, so a 16 ms frame sits
            // at a height of 80.
            this.mGraph.SetPosition(index, new Vector3(index * 3f, time * 5000f, -1999f));
            index++;
        }
    }
}
