using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Seed that is dragged between islands and linked by edges to nearby seeds of the structure.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(AudioSource))]
public class Node : MonoBehaviour {
    public enum StateEnum {
        Asleep,
        Ready,
        Active,
        Pointed,
        Dragged,
        Attached,
        Destroyed
    }

    /// <summary>
    /// Set on the seeds of the fixed starting structure.
    /// </summary>
    [SerializeField]
    private bool isRooted;
    [SerializeField]
    private StateEnum currentState = StateEnum.Ready;

    public Island island;

    private readonly List<Edge> edgeList = new List<Edge>();
    private Vector3 startPosition;

    public bool IsRooted {
        get { return this.isRooted; }
    }

    public GraphHandler GraphHandler { get; set; }

    /// <summary>
    /// This seed's links; a link destroyed anywhere no longer counts.
    /// </summary>
    public List<Edge> edges {
        get {
            this.edgeList.RemoveAll(edge => edge == null);
            return this.edgeList;
        }
    }

    public StateEnum CurrentState {
        get { return this.currentState; }
        set {
            StateEnum previous = this.currentState;
            this.currentState = value;
            // Out of the physics while dragged or destroyed, so the seed follows the cursor and its touches
            // are reported anew when it comes back.
            this.GetComponent<Rigidbody2D>().simulated = value != StateEnum.Dragged && value != StateEnum.Destroyed;
            if (previous == StateEnum.Destroyed && value == StateEnum.Ready) {
                this.transform.position = this.startPosition;
            }
            if (previous != value && this.GraphHandler != null) {
                if (value == StateEnum.Dragged) {
                    this.Play(this.GraphHandler.AudioHandler.SampleSeedSelectSound());
                }
                else if (value == StateEnum.Attached) {
                    this.Play(this.GraphHandler.AudioHandler.SampleSeedAttachSound());
                }
                else if (value == StateEnum.Destroyed) {
                    this.Play(this.GraphHandler.AudioHandler.SampleSeedDeathSound());
                }
            }
        }
    }

    protected virtual void Start() {
        this.startPosition = this.transform.position;
    }

    protected virtual void Update() {
        // A seed that falls off stays in the graph, so that its island can revive it.
        if (this.GraphHandler != null && this.currentState != StateEnum.Destroyed && this.transform.position.y < this.GraphHandler.lowBound) {
            this.CurrentState = StateEnum.Destroyed;
        }
    }

    /// <summary>
    /// Links this seed to each rooted or Attached seed closer than minDist, in the order of the preview
    /// lines; a seed that got a link is Attached.
    /// </summary>
    public void CreateEdges() {
        bool linked = false;
        foreach (Node other in this.GraphHandler.graph) {
            if (other != this && (other.IsRooted || other.CurrentState == StateEnum.Attached)
                && (other.transform.position - this.transform.position).magnitude < this.GraphHandler.minDist) {
                Edge edge = Instantiate(this.GraphHandler.edgePrefab);
                edge.Init(other, this, true);
                this.edges.Add(edge);
                other.edges.Add(edge);
                linked = true;
            }
        }
        if (linked) {
            this.CurrentState = StateEnum.Attached;
        }
    }

    public void RemoveEdges() {
        foreach (Edge edge in this.edges.ToArray()) {
            edge.node1.edges.Remove(edge);
            edge.node2.edges.Remove(edge);
            Destroy(edge);
        }
    }

    public void MoveNode(Vector2 position) {
        this.transform.position = position;
    }

    private void Play(AudioClip clip) {
        AudioSource source = this.GetComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }

    private void OnCollisionEnter2D(Collision2D collision) {
        if (this.GraphHandler != null) {
            this.Play(this.GraphHandler.AudioHandler.SampleSeedCollideSound());
        }
    }

    /// <summary>
    /// The links go with the seed, so none goes on reading it; a seed destroyed in play explodes.
    /// </summary>
    protected virtual void OnDestroy() {
        this.RemoveEdges();
        if (this.currentState == StateEnum.Destroyed && this.GraphHandler != null) {
            this.Play(this.GraphHandler.AudioHandler.SampleSeedExplodeSound());
        }
    }
}
