/*
 * Spins each direct child of this object about its own up axis every frame, while the parent stays
 * still.
 */
using UnityEngine;

public class CoinRotate : MonoBehaviour {
    public bool canSoundPitch;
    public float rotationSpeed = 100;
    private Transform cachedTransform;

    void Awake()
    {
        this.cachedTransform = this.transform;
    }

	// Update is called once per frame
	void Update () {
	    foreach(Transform childTransform in this.cachedTransform){
          // Scaling by deltaTime makes rotationSpeed degrees per second: 100 at 50 fps turns each
          // child 2 degrees per frame.
          childTransform.Rotate(Vector3.up, rotationSpeed * Time.deltaTime);
        }
	}
}
