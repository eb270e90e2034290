/*
 * Plays the configured sound at full volume when the object's collider is clicked.
 */
using UnityEngine;

public class ClickPlaySound : MonoBehaviour
{
    public string sound;
    
    void OnMouseDown()
    {
        Facades<AudioFacade>.Instance.PlaySound(sound, 1.0f);
    }
}
