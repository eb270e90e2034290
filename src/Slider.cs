/*
 * Slides the object's local position toward a target with SmoothDamp; Init sets the target and the
 * starting point.
 */
using UnityEngine;

public class Slider : MonoBehaviour
{
    public enum SlideMode
    {
        From,
        To
    };

    Vector3 vel;
    Vector3 targetPos;
    float time;

    /// <summary>
    /// -1 means leave that axis alone. From offsets the object by (x, y) and slides it back, e.g.
    /// at (10, 5) with x = 200 and y = -1 it jumps to (210, 5) and returns to (10, 5). To slides it
    /// to (x, y) and keeps z. Until Init runs, targetPos is zero.
    /// </summary>
    public void Init(SlideMode slideMode, float x, float y, float time)
    {
        this.time = time;
        switch (slideMode)
        {
            case SlideMode.From:
                targetPos = transform.localPosition;
                transform.localPosition += Vector3.right * (x == -1 ? 0 : x);
                transform.localPosition += Vector3.up * (y == -1 ? 0 : y);
                break;
            case SlideMode.To:
                targetPos = new Vector3(x == -1 ? transform.localPosition.x : x, y == -1 ? transform.localPosition.y : y, transform.localPosition.z);
                break;
        }
    }

    void Update()
    {
        // Motion stops once within 0.1 units of the target.
        if (Vector3.Distance(transform.localPosition, targetPos) < 0.1f)
            return;
        transform.localPosition = Vector3.SmoothDamp(transform.localPosition, targetPos, ref vel, time, 999f, Time.deltaTime);
    }

    public bool IsAnimating()
    {
        // Compares squared distance with 1, so it reports motion only beyond 1 unit, a looser
        // limit than Update's 0.1 stop.
        if ((transform.localPosition - targetPos).sqrMagnitude > 1)
        {
            return true;
        }
        return false;
    }
}
