/*
 * Eases the TiltShift blur spread toward 0 or 3 as chosen by Blur and Unblur, and publishes the
 * last started instance through Instance.
 */
using UnityEngine;

public class GameCam : MonoBehaviour
{
    public static GameCam Instance;
    const float UNBLURRED = 0, BLURRED = 3, BLUR_TIME = 0.2f;

    float desiredBlur;
    TiltShift ts;
    float vel;

    void Start()
    {
        Instance = this;
        ts = this.GetComponent<TiltShift>();
    }

    public void Blur()
    {
        desiredBlur = BLURRED;
    }

    public void Unblur()
    {
        desiredBlur = UNBLURRED;
    }

    public void Update()
    {
        // No easing happens during the Intro location or once the spread is within 0.01 of the
        // target.
        if (Facades<FlowFacade>.Instance.CurrentLocation == "Intro" || Mathf.Abs(ts.maxBlurSpread - desiredBlur) < 0.01f)
            return;

        // vel carries the easing speed across frames; 0.2 s is the smoothing time.
        ts.maxBlurSpread = Mathf.SmoothDamp(ts.maxBlurSpread, desiredBlur, ref vel, BLUR_TIME, 999f, Time.deltaTime);
    }
}
