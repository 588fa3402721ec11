/*
 * Draws every SpringJoint2D on this object as a line to its connected body and rebuilds all the
 * lines each frame. Each frame the previous line objects are destroyed and one edgePrefab instance
 * is made per spring. Its EdgeCollider2D points are then set to match the line.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpringRenderer : MonoBehaviour {

	public GameObject edgePrefab;
	private List<LineRenderer> renderers;

	void Start () {
		this.renderers = new List<LineRenderer>();
	}
	
	void Update () {
		foreach(LineRenderer renderer in this.renderers){
			// DestroyImmediate removes the old lines within this frame, before the replacements
			// are created below.
			DestroyImmediate(renderer.gameObject);
		}
		this.renderers.Clear();
		foreach(SpringJoint2D spring in this.gameObject.GetComponents<SpringJoint2D>()){


			// Each spring needs a connectedBody, or this dereference throws.
			GameObject connectedBody = spring.connectedBody.gameObject;
			LineRenderer lr = Instantiate(this.edgePrefab).GetComponent<LineRenderer>();
			// Z is flattened to 0 so the line lies in the 2D plane.
			lr.SetPosition(0, new Vector3(this.transform.position.x, this.transform.position.y, 0));
			lr.SetPosition(1, new Vector3(connectedBody.transform.position.x, connectedBody.transform.position.y, 0));
			this.renderers.Add(lr);
			// edgePrefab must carry both a LineRenderer and an EdgeCollider2D.
			EdgeCollider2D col = lr.gameObject.GetComponent<EdgeCollider2D>();
			col.points = new Vector2[]{lr.GetPosition(0), lr.GetPosition(1)};
			Debug.Log(lr.GetPosition(0).ToString("F4"));
			Debug.Log(col.points[0].ToString("F4"));
		}
	}

	void OnDestroy() {
		foreach(LineRenderer renderer in this.renderers){
			Destroy(renderer.gameObject);
		}
		this.renderers.Clear();
	}
}
