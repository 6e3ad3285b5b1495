/*
 * Plays the attached audio source each time a collider enters this trigger.
 */
using UnityEngine;

public class SoundTrigger : MonoBehaviour
{
    public AudioClip Trigger;
 
	public virtual void OnTriggerEnter()
	{ 
		audio.Play();
	}
}
