/*
 * On a physical collision, removes an edge or a node that touches the obstacle.
 */
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class Obstacle : MonoBehaviour
{
    public GraphHandler GraphHandler;

    // Start is called before the first frame update
    void Start() {

    }

    private void OnCollisionEnter2D(Collision2D collision) {

        Edge edge = collision.collider.gameObject.GetComponent<Edge>();
        if (edge != null) {
            // Destroying the Edge component triggers its OnDestroy, which removes the joint and
            // the edge object.
            Destroy(edge);
            return;
        }

        Node node = collision.collider.gameObject.GetComponent<Node>();
        if (node != null) {
            GraphHandler.RemoveNode(node);
            Destroy(node);
        }        
    }
}
