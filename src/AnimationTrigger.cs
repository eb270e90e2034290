/*
 * Holds inspector-set animation and particle objects, a trigger collider and two runtime flags; it
 * has no behaviour.
 */
using UnityEngine;


public class AnimationTrigger : MonoBehaviour
{
	public GameObject[] triggerAnims;
	public GameObject[] triggerParticles;
	public BoxCollider boxCollider;

	[HideInInspector]
	public bool bActive;

	[HideInInspector]
	public bool bParticlesActive;
}
