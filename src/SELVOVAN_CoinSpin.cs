/*
 * Spins the object about its local z axis at 50 degrees per second, every frame.
 */
using UnityEngine;

public class SELVOVAN_CoinSpin : MonoBehaviour
{
	public virtual void spin()
	{ 
		transform.Rotate(0, 0, 50 * Time.deltaTime);
	}
 
	public virtual void Update()
	{ 
		 spin();
	}
 
}
