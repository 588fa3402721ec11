/*
 * Creates a new named GameObject holding a two-point LineRenderer of one width, from initPos to
 * finalPos, and returns the renderer.
 */
using UnityEngine;

public class Utility {

	public static LineRenderer createLineRendererObject(string name, float lineWidth, Vector3 initPos, Vector3 finalPos){
		LineRenderer lr = new GameObject(name).AddComponent<LineRenderer>();
		lr.positionCount = 2;
		lr.startWidth = lineWidth; 
		lr.endWidth = lineWidth;
		lr.SetPosition(0, initPos);
 		lr.SetPosition(1, finalPos);
		return lr;
	}
}
