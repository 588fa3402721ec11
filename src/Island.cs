/*
 * Tracks whether an island has been reached: a rooted or attached node entering its trigger sets
 * IsAlive, whose setter runs OnIsActiveChanged only on a real change. That handler recolors the
 * island, plays a flourish clip from the GraphHandler's AudioHandler and raises StateChanged.
 * Applying the alive state also makes child renderings flourish, raises the handler's islandCount,
 * ends the level for a final island and revives Destroyed seeds bound to this island as Ready.
 * SetGraphHandler must run before any of this, which GraphHandler.Start does.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ActivatedChangedEvent : UnityEvent<Island, bool> {}

[RequireComponent(typeof(AudioSource))]
public class Island : MonoBehaviour {
    [SerializeField]
    private ActivatedChangedEvent stateChanged = null;
    [SerializeField]
    private bool isAlive;

    public bool isFinal;

    private GraphHandler graphHandler;

    public ActivatedChangedEvent StateChanged {
        get { return this.stateChanged; }
    }

    public bool IsAlive {
        get { return this.isAlive; }
        protected set {
            if (this.isAlive != value) {
                this.isAlive = value;
                this.OnIsActiveChanged();
            }
        }
    }

    protected virtual void Start() {
        if (this.stateChanged == null) {
            // Created here when absent, so Invoke in OnIsActiveChanged has a target.
            this.stateChanged = new ActivatedChangedEvent();
        }
        // The inspector-set state is applied after two seconds, so an island marked alive counts
        // toward islandCount only then.
        StartCoroutine(WaitBeforeStart(2.0f));
    }

    System.Collections.IEnumerator WaitBeforeStart(float seconds) {
        bool startState = this.isAlive;
        yield return new WaitForSeconds(seconds);
        // A change during the delay has already been applied by OnIsActiveChanged.
        if (this.isAlive == startState) {
            this.ApplyActivationState();
        }
    }

    protected virtual void OnIsActiveChanged() {
        this.ApplyActivationState();

        // Jingle.
        if (this.isAlive) {
            AudioSource source = this.GetComponent<AudioSource>();
            source.clip = this.graphHandler.AudioHandler.SampleIslandFlourishSound();
            source.Play();
        }

        // Finally call the events.
        this.stateChanged.Invoke(this, this.isAlive);
    }

    private void ApplyActivationState() {
        // Theming.
        SpriteRenderer renderer = this.GetComponent<SpriteRenderer>();
        if (renderer) {
            renderer.color = this.isAlive ? Color.green : Color.white;
        }

        // Enquiring renderings.
        if (this.isAlive) {
            IslandRenderings[] loadedRenderings = this.GetComponentsInChildren<IslandRenderings>();
            foreach (IslandRenderings rendering in loadedRenderings) {
                rendering.Florish();
            }

            // Transporting seeds is supported via this.
            this.graphHandler.islandCount++;

            if (this.isFinal) {
                this.graphHandler.EndLevel();
            }

            foreach (Node seed in this.graphHandler.graph) {
                // The seed's island field is kept by NodeIsland as its nearest island.
                if (seed.island == this && seed.CurrentState == Node.StateEnum.Destroyed) {
                    seed.CurrentState = Node.StateEnum.Ready;
                }
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        Node node = collision.gameObject.GetComponent<Node>();
        // Checking IsAlive first keeps repeated contacts from reapplying the state or counting the
        // island again.
        if (node != null && !this.IsAlive) {
            if (node.IsRooted || node.CurrentState == Node.StateEnum.Attached) {
                this.IsAlive = true;
            }
        }
    }

    public void SetGraphHandler(GraphHandler graphHandler) {
        this.graphHandler = graphHandler;
    }
}
