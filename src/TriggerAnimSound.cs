/*
 * Plays the default animation and door sound once, when the first collider enters the trigger;
 * later entries do nothing.
 */
using UnityEngine;

public class TriggerAnimSound : MonoBehaviour
{
	public AnimationClip dooropenandclose;
	public AudioClip Celldooropensound;
	public GameObject door;
	private bool closed = true;
	 
	
	public virtual void OnTriggerEnter()
	{ if (closed == true)
		{ closed = false;
			animation.Play();
			audio.PlayOneShot(Celldooropensound);
		}
	}
}
