/*
 * Draws a connection between two nodes and can optionally link them physically. Init stores the
 * pair and, with physics on, adds a spring joint on node1 that pulls toward node2's rigidbody.
 * Every frame the sprite is then re-stretched and re-aimed from node1 to node2, and its collider
 * follows.
 */
using UnityEngine;

public class Edge : MonoBehaviour {
    public Node node1, node2;
    public SpriteRenderer mySpriteRenderer;
    public EdgeCollider2D ec;
    public SpringJoint2D springJoint = null;
    public Transform tip = null;

    public Transform[] details = null;

    /// <summary>
    /// Destroying only this component, as Obstacle does, still removes the joint and the whole edge
    /// object.
    /// </summary>
    protected virtual void OnDestroy() {
        if (this.springJoint != null) {
            Destroy(this.springJoint);
        }
        Destroy(this.gameObject);
    }

    public void Init(Node node1, Node node2, bool enablePhysics) {

        this.mySpriteRenderer = GetComponent<SpriteRenderer>();
        this.ec = GetComponent<EdgeCollider2D>();

        this.node1 = node1;
        this.node2 = node2;

        if (enablePhysics) {
            this.springJoint = this.node1.gameObject.AddComponent<SpringJoint2D>();
            this.springJoint.connectedBody = this.node2.GetComponent<Rigidbody2D>();
            this.springJoint.dampingRatio = 10f;
            this.springJoint.frequency = 10f;

            if (this.details.Length > 0) {
                int newIndex = UnityEngine.Random.Range(0, this.details.Length);
                this.details[newIndex].gameObject.SetActive(true);
            }
        }

        this.UpdatePosition();
    }

    public void Update() {
        this.UpdatePosition();
    }
    private void UpdatePosition() {

        transform.position = node1.transform.position;

        var tipDistance = tip.localPosition.x;

        var length = (node1.transform.position - node2.transform.position).magnitude;
        // Scale relies on tip.localPosition.x being nonzero; with the tip at x 2 and the nodes 6
        // apart, scale is 3, so the tip lands on node2.
        var scaleFactor = length / tipDistance;
        transform.localScale = new Vector3(scaleFactor, 1, 1);

        Vector3 dir = (node2.transform.position - node1.transform.position).normalized;
        transform.rotation = Quaternion.FromToRotation(Vector3.right, dir);

        // Collider points are converted to local space because EdgeCollider2D points are relative
        // to the scaled, rotated transform.
        ec.points = new Vector2[] { transform.InverseTransformPoint(node1.transform.position), transform.InverseTransformPoint(node2.transform.position) };
    }
}
