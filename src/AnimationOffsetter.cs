using UnityEngine;

public class AnimationOffsetter : MonoBehaviour {

	public float delay;
	public float offset;
	public float timescale = 1;
	
	private float startTime;
	
	// Use this for initialization
	void Start () {
		// Stopped so every looping clip waits for the delay, then starts together from the offset
		// point instead of from zero.
		animation.Stop();
		startTime = Time.time;
	}
	
	// Update is called once per frame
	void Update () {
		if (Time.time < (startTime + delay)) return;
		
		foreach (AnimationState anim in animation) {
			anim.normalizedTime = offset;
			anim.speed = timescale;
		}
		
		animation.Play();
		// The component removes itself once playback starts, so the offset is applied a single
		// time.
		DestroyImmediate(this);
	}
}
