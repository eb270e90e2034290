/*
 * Moves and turns one transform from a start pose to an end pose over duration seconds with cosine
 * easing, then calls onComplete.
 */
using UnityEngine;

public class TransformLerp : MonoBehaviour
{
    public delegate void OnComplete();

    Transform dst;
    Vector3 vsrc, vdst;
    Quaternion qsrc, qdst;
    float duration, time;
    OnComplete onComplete;

    void Awake()
    {
        duration = 0.0f;
        time = 0.0f;
    }

    public void Init(Transform _dst, Transform tsrc, Transform tdst, float _duration = 1.0f, OnComplete _onComplete = null)
    {
        dst = _dst;
        // Poses are copied now, so later moves of tsrc or tdst have no effect on the animation.
        vsrc = tsrc.position;
        vdst = tdst.position;
        qsrc = tsrc.rotation;
        qdst = tdst.rotation;
        duration = _duration;
        onComplete = _onComplete;
        time = 0.0f;
    }

    void Update()
    {
        if(time >= duration) return;

        time += Time.deltaTime;
        // t runs from 0 to 1, slow at both ends, e.g. half the duration gives 0.5.
        float t = (1.0f - Mathf.Cos(time / duration * Mathf.PI)) * 0.5f;
        // Overshoot is clamped to the end pose, and the callback fires once because the next
        // Update returns early; a duration of 0 moves nothing and never calls it.
        if (time >= duration)
        {
            t = 1.0f;
            if(onComplete != null)
                onComplete();
        }

        dst.position = Vector3.Lerp(vsrc, vdst, t);
        dst.rotation = Quaternion.Lerp(qsrc, qdst, t);
    }
}
