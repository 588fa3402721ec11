/*
 * Runs the seed-dragging gameplay: Start collects every Island and Node in the scene, then each
 * Update checks for level completion, finds the seed under the cursor, updates hover state and
 * processes press, drag and release. While a seed is dragged, semi-transparent preview edges are
 * shown to nearby rooted or attached nodes, and releasing turns the seed Active and calls its
 * CreateEdges. Island and Obstacle share the node list in graph, reading it or removing from it,
 * and islands raise islandCount as they come alive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioHandler))]
public class GraphHandler : MonoBehaviour {
    private AudioHandler audioHandler;

    public GameObject nodePrefab;
    public Edge edgePrefab;
    public float minDist = 2f;
    public float lowBound = -10f;

    public GameObject endScreen;

    public List<Node> graph;
    public Island[] islands;
    
    /// <summary>
    /// Preview edges keyed by the node they reach, rebuilt each frame against the current collision
    /// set.
    /// </summary>
    private List<KeyValuePair<Node, Edge>> tempLines;

    private Node hoveredSeed;
    /// <summary>
    /// The state the hovered seed had before it was switched to Pointed, restored when the cursor
    /// leaves it.
    /// </summary>
    private Node.StateEnum hoveredSeedPreviousState;

    private Node grabbedSeed;

    private int seedsLayerIndex;

    public int islandCount;

    private bool winShow = true;

    public System.Random rand;

    /// <summary>
    /// True as soon as any node in graph has at least one edge; AudioHandler polls this every
    /// frame.
    /// </summary>
    public bool HasEdge {
        get {
            foreach (Node node in this.graph) {
                if (node.edges.Count != 0) {
                    return true;
                }
            }
            return false;
        }
    }

    public AudioHandler AudioHandler {
        get { return this.audioHandler; }
    }

    protected virtual void Awake() {
        // Cached in Awake so the AudioHandler property is ready before any Start runs.
        this.audioHandler = this.GetComponent<AudioHandler>();
        this.seedsLayerIndex = LayerMask.NameToLayer("Seed");
    }
    protected virtual void Start() {
        this.rand = new System.Random();

        graph = new List<Node>();

        islands = FindObjectsOfType<Island>();
        foreach (var island in islands) {
            island.SetGraphHandler(this);
        }

        foreach (var node in FindObjectsOfType<Node>()) {
            node.GraphHandler = this;
            graph.Add(node);
        }

        tempLines = new List<KeyValuePair<Node, Edge>>();

        // Looks up the button by the names GameCanvas and Skip, so the scene must contain both.
        GameObject.Find("GameCanvas").transform.Find("Skip").GetComponent<Button>().onClick.AddListener(Skip);

    }

    public void Skip() {
        SDKManager.GetInstance().videoState = "跳过";
        SDKManager.GetInstance().AdShowRequest_Unity(5, 3001);
    }
    public void Skip2() {
        SDKManager.GetInstance().winCount++;
        endScreen.SetActive(true);
    }

    public void CreateNode(Vector2 position, Node.StateEnum state, bool findEdges) {
        GameObject instance = GameObject.Instantiate(nodePrefab);
        // Putting the node on the Seed layer lets the hover raycast in Update find it.
        instance.layer = this.seedsLayerIndex;
        instance.transform.position = position;
        Node node = instance.GetComponent<Node>();
        node.GraphHandler = this;
        node.CurrentState = state;
        if (findEdges) {
            node.CreateEdges();
        }

        graph.Add(node);
    }

    public void RemoveNode(Node obj) {
        // Matches by reference; a node that is not in the list is left untouched.
        Node node = graph.Find(x => x == obj);
        if (node != null) {
            graph.Remove(node);
            node.CurrentState = Node.StateEnum.Destroyed;
        }
    }

    public Vector3 GetWorldPositionOnPlane(Vector3 screenPosition, float z) {
        Ray ray = Camera.main.ScreenPointToRay(screenPosition);
        // Intersects the camera ray through the screen point with the plane facing +z at depth z.
        Plane xy = new Plane(Vector3.forward, new Vector3(0, 0, z));
        float distance;
        xy.Raycast(ray, out distance);
        return ray.GetPoint(distance);
    }

    public void EndLevel() {
        Debug.Log("游戏结算");
        this.endScreen.SetActive(true);

        // EndLevel runs every frame once the island condition holds, so winShow limits the
        // winCount increment and the follow-up request to the first call.
        if (this.winShow) {
            SDKManager.GetInstance().winCount++;
            this.winShow = false;

            if (SDKManager.GetInstance().winCount > 1) {
                SDKManager.GetInstance().AdShowRequest_Unity(3, 5001);
            }
        }
    }

    void Update() {
        // Completion means islandCount has reached the number of islands currently in the scene.
        if (this.islandCount >= FindObjectsOfType<Island>().Length) {
            this.EndLevel();
        }

        var mouseWorldPos = (Vector2)GetWorldPositionOnPlane(Input.mousePosition, 0);
        // A zero direction makes this a point query restricted to the Seed layer.
        var hit = Physics2D.Raycast(mouseWorldPos, Vector2.zero, Mathf.Infinity, 1 << this.seedsLayerIndex);
        var hoveredObj = hit.collider?.gameObject.GetComponent<Node>();
        // If the user is holding a seed, it is likely that he will hit an edge. Instead, the seed should be the only hoveredObj.
        if (hoveredObj == null && grabbedSeed != null) {
            hoveredObj = grabbedSeed;
        }

        Node newHoveredSeed = null;
        if (hoveredObj != null && !hoveredObj.IsRooted
            && (hoveredObj.CurrentState == Node.StateEnum.Ready || hoveredObj.CurrentState == Node.StateEnum.Active || hoveredObj.CurrentState == Node.StateEnum.Pointed || hoveredObj.CurrentState == Node.StateEnum.Dragged)) {
            newHoveredSeed = hoveredObj;
        }

        this.PerformSeedHovering(newHoveredSeed);
        this.PerformDragAndDrop(mouseWorldPos);
    }

    private void PerformSeedHovering(Node newHoveredSeed) {
        // Example: a Ready seed is hovered, remembered as Ready and shown as Pointed; moving off
        // it restores Ready, while hovering it again after release remembers Active instead.
        bool hoveredSeedIsNew = newHoveredSeed != null && newHoveredSeed != this.hoveredSeed;

        // If we had a previous node hovered, revert it back where it was.
        if (this.hoveredSeed != null && newHoveredSeed != this.hoveredSeed) {
            this.hoveredSeed.CurrentState = this.hoveredSeedPreviousState;
            this.hoveredSeed = null;
        }

        // Then, set the new current hovered node.
        if (hoveredSeedIsNew) {
            this.hoveredSeedPreviousState = newHoveredSeed.CurrentState;
            newHoveredSeed.CurrentState = Node.StateEnum.Pointed;
        }

        this.hoveredSeed = newHoveredSeed;
    }

    private void PerformDragAndDrop(Vector2 mouseWorldPos) {

        List<Node> detectedCollisions = new List<Node>();
        // Pressing grabs only a seed still eligible at that moment, switching it to Dragged, which
        // the hover check in Update still accepts while it moves.
        if (Input.GetMouseButtonDown(0) && this.hoveredSeed != null) {
            if (!this.hoveredSeed.IsRooted && (this.hoveredSeed.CurrentState == Node.StateEnum.Ready || this.hoveredSeed.CurrentState == Node.StateEnum.Active || this.hoveredSeed.CurrentState == Node.StateEnum.Pointed)) {
                if (this.hoveredSeed.CurrentState == Node.StateEnum.Attached) {
                    this.hoveredSeed.RemoveEdges();
                }

                this.grabbedSeed = this.hoveredSeed;
                this.grabbedSeed.CurrentState = Node.StateEnum.Dragged;
            }

        }
        else if (Input.GetMouseButtonUp(0) && this.grabbedSeed != null) {
            // Releasing leaves hoveredSeed null without restoring its saved state, so the seed
            // keeps Active and its new edges.
            var node = this.grabbedSeed;
            node.CurrentState = Node.StateEnum.Active;
            node.CreateEdges();

            // Reset instance references.
            this.hoveredSeed = null;
            this.grabbedSeed = null;
        }
        else if (this.grabbedSeed != null) {
            // The seed follows the cursor, and nearby anchors become candidate connections for the
            // previews below.
            this.grabbedSeed.MoveNode(mouseWorldPos);

            // Compute collisions with other nodes.
            detectedCollisions.AddRange(from n in this.graph
                                        where (mouseWorldPos - (Vector2)n.transform.position).magnitude < this.minDist
                                        where n.IsRooted || n.CurrentState == Node.StateEnum.Attached
                                        where n.CurrentState != Node.StateEnum.Dragged
                                        select n);
        }

        // Check which collisions should be removed.
        for (int i = this.tempLines.Count - 1; i >= 0; i--) {
            // Iterating backwards keeps indices valid while removing; destroying the Edge
            // component lets its OnDestroy remove the object.
            if (!detectedCollisions.Contains(this.tempLines[i].Key)) {
                Destroy(this.tempLines[i].Value);
                this.tempLines.RemoveAt(i);
            }
        }

        // Previews are created without physics and drawn at 0.3 alpha; a node that already has a
        // preview is skipped, so each gets one line.
        foreach (var node in detectedCollisions) {
            if (!this.tempLines.Any(kvp => kvp.Key == node)) {
                var edge = Instantiate(this.edgePrefab);
                edge.Init(node, this.grabbedSeed, false);
                var color = edge.GetComponent<SpriteRenderer>().color;
                edge.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0.3f);
                this.tempLines.Add(new KeyValuePair<Node, Edge>(node, edge));
            }
        }
    }

    private void PerformDebugOperations(Vector2 mouseWorldPos) {
        // For debugging sake.
        if (Input.GetKeyDown(KeyCode.Space)) {
            this.CreateNode(mouseWorldPos, Node.StateEnum.Asleep, false);
        }
        if (Input.GetMouseButtonDown(2)) {
            this.CreateNode(mouseWorldPos, Node.StateEnum.Ready, false);
        }
        if (Input.GetMouseButtonDown(1) && this.hoveredSeed != null) {
            RemoveNode(this.hoveredSeed);
        }
    }
}
