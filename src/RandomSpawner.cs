/*
 * Repeatedly clones obj at a random point inside this object's collider bounds and may play one
 * random sound from the list, waiting between minTime and maxTime seconds between spawns.
 */
using UnityEngine;

public class RandomSpawner : MonoBehaviour
{
	public GameObject obj;
	public float minTime, maxTime;
    public string[] sounds;

	void Start()
	{
		Invoke("Spawn", 0);
	}

	void Spawn()
	{
        if (gameObject.activeSelf)
        {
            // Collider bounds are a world-space box, so spawn points can fall outside the
            // collider's actual shape.
            Bounds bounds = collider.bounds;

            Vector3 randomPosInSpawnArea =
                    Random.Range(bounds.min.x, bounds.max.x) * Vector3.right
                    + Random.Range(bounds.min.y, bounds.max.y) * Vector3.up
                    + Random.Range(bounds.min.z, bounds.max.z) * Vector3.forward;

            Instantiate(obj, randomPosInSpawnArea, Quaternion.identity);

            if (sounds.Length > 0)
                Facades<AudioFacade>.Instance.PlaySound(sounds[Random.Range(0, sounds.Length)], 1.0f);
        }

		// Scheduled outside the check, so an inactive object keeps rescheduling without spawning.
		Invoke("Spawn", Random.Range(minTime, maxTime));
	}
}
