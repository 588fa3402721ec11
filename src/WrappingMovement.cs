/*
 * Moves the object right at speed units per second and wraps it back to limits.x once x passes
 * limits.y.
 */
using UnityEngine;

public class WrappingMovement : MonoBehaviour {

	public float speed = 10.0f;
	public Vector2 limits = new Vector2(-200.0f, 200.0f);

	void Update () {
		Vector3 pos = this.transform.position;
		// With the default limits, x = 201 resets to -200 and then advances this frame.
		if(pos.x > this.limits.y){
			pos.x = this.limits.x;
		}
		pos += Vector3.right * this.speed * Time.deltaTime;
		this.transform.position = pos;

	}
}
