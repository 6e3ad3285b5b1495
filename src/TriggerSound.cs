/*
 * Plays the door sound once, when the first collider enters the trigger; later entries do nothing.
 */
using UnityEngine;

public class TriggerSound : MonoBehaviour
{
	 
	public AudioClip Celldooropensound;
	public GameObject door;
	private bool closed = true;
	 
	
	public virtual void OnTriggerEnter()
	{ if (closed == true)
		{ closed = false;
			audio.PlayOneShot(Celldooropensound);
		}
	}
}
