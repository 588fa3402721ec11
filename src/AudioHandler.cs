/*
 * Holds designer-assigned clip pools for seed and island events and hands out a random clip from a
 * pool on request. Separately, it loops a creaking sound whenever the linked GraphHandler reports
 * that any edge exists. Start fills in missing references from the same GameObject, and Update
 * then polls HasEdge every frame to start or stop the creaking source.
 */
using System;
using UnityEngine;

public class AudioHandler : MonoBehaviour {

    [SerializeField]
    private AudioClip[] death = null;
    [SerializeField]
    private AudioClip[] select = null;
    [SerializeField]
    private AudioClip[] collide = null;
    [SerializeField]
    private AudioClip[] flourish = null;
    [SerializeField]
    private AudioClip[] attach = null;
    [SerializeField]
    private AudioClip[] explode = null;

    [SerializeField]
    private GraphHandler graphHandler = null;
    [SerializeField]
    private AudioSource creakingSource = null;

    private bool isCreaking;
    private System.Random random;

    void Start() {
        this.random = new System.Random();
        // Starting as true makes the first Update with no edges call Stop once, even if nothing is
        // playing.
        this.isCreaking = true;

        this.graphHandler = this.graphHandler ? this.graphHandler : this.GetComponent<GraphHandler>();
        if (!this.graphHandler) {
            Debug.LogError("Missing graph handler. This script will not work.");
        }

        this.creakingSource = this.creakingSource ? this.creakingSource : this.GetComponent<AudioSource>();
        if (!this.creakingSource) {
            Debug.LogError("Missing audio source to emit creaking sounds. These will not work.");
        }
    }

    public AudioClip SampleSeedDeathSound() {
        return this.SampleItem(this.death);
    }

    public AudioClip SampleSeedExplodeSound() {
        return this.SampleItem(this.explode);
    }

    public AudioClip SampleSeedSelectSound() {
        return this.SampleItem(this.select);
    }

    public AudioClip SampleSeedCollideSound() {
        return this.SampleItem(this.collide);
    }

    public AudioClip SampleIslandFlourishSound() {
        return this.SampleItem(this.flourish);
    }

    public AudioClip SampleSeedAttachSound() {
        return this.SampleItem(this.attach);
    }

    /// <summary>
    /// Picks a uniform index with System.Random.Next(Length), for example 0 to 2 for three clips; a
    /// null or empty pool logs a warning and yields null.
    /// </summary>
    private T SampleItem<T>(T[] sources) {
        if (sources != null && sources.Length != 0) {
            return sources[this.random.Next(sources.Length)];
        }
        else {
            Debug.LogWarning("Cannot sample an item from a null or empty set.");
            return default(T);
        }
    }

    protected virtual void Update() {
        
        if (this.creakingSource != null) {
            if (this.graphHandler.HasEdge) {
                if (!this.isCreaking || !this.creakingSource.isPlaying) {
                    this.isCreaking = true;
                    // Restarts after a random delay of 0 to 15 seconds whenever the source has
                    // stopped, so creaks recur at irregular intervals while edges remain.
                    this.creakingSource.PlayDelayed((float)(this.random.NextDouble() * 15));
                }
            }
            if (!this.graphHandler.HasEdge && this.isCreaking) {
                this.isCreaking = false;
                this.creakingSource.Stop();
            }
        }
    }
}
