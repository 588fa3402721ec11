/*
 * Switches the active Cinemachine virtual camera when islands come alive. Each association pairs
 * one Island with one camera. Start replaces a missing list, logs incomplete entries, and
 * subscribes to each complete entry's Island.StateChanged. It then activates the camera of the
 * first complete entry whose island is already alive. When an island reports a true state, the
 * camera of the first association for that island is re-enabled. Associations can be added and
 * removed at runtime, and removal also unsubscribes.
 */
using Cinemachine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// MonoBehaviour responsible for activating Cinemachine Virtual Cameras according to Island activation state.
/// </summary>
public class VirtualCameraChooser : MonoBehaviour {

    [Serializable]
    public class IslandToCameraAssociation {

        [SerializeField]
        private Island island;
        public Island Island { get { return island; } }

        [SerializeField]
        private CinemachineVirtualCamera camera;
        public CinemachineVirtualCamera Camera { get { return camera; } }

        public IslandToCameraAssociation(Island island, CinemachineVirtualCamera camera) {
            this.island = island ?? throw new ArgumentNullException("island");
            this.camera = camera ?? throw new ArgumentNullException("camera");
        }

        public override string ToString() {
            return string.Format("Island {0} (IsAlive: {1}) => Camera {2}", island.name, island.IsAlive, camera.name);
        }
    }

    [SerializeField]
    private List<IslandToCameraAssociation> islandToCameraActivations;
    public IEnumerable<IslandToCameraAssociation> IslandToCameraActivations { get { return islandToCameraActivations; } }

    // Use this for initialization
    protected virtual void Start() {
        // The serialized list may be null, so it is replaced with an empty one before use.
        islandToCameraActivations = islandToCameraActivations ?? new List<IslandToCameraAssociation>();
        foreach(var association in islandToCameraActivations) {
            // Unity's object truthiness fails for unassigned or destroyed references. Such entries
            // stay in the list but are never subscribed.
            if (!association.Island || !association.Camera) {
                Debug.LogError("Invalid association detected! This component is not properly conigured.");
                continue;
            }
            StartObservingAssociation(association);
        }
        // The first complete association whose island is already alive picks the starting camera.
        var defaultCamera = islandToCameraActivations.Where(i2c => i2c.Island && i2c.Camera && i2c.Island.IsAlive).Select(i2c => i2c.Camera).FirstOrDefault();    
        if (defaultCamera)
            ActivateCamera(defaultCamera);
    }

    /// <summary>
    /// Adds a new Island to Camera association.
    /// </summary>
    public void AddIslandActivation(Island island, CinemachineVirtualCamera camera) {
        var association = new IslandToCameraAssociation(island, camera);
        islandToCameraActivations.Add(association);
        StartObservingAssociation(association);
    }

    /// <summary>
    /// Removes an Island to Camera association.
    /// </summary>
    public void RemoveIslandActivation(Island island) {
        // ToList copies the matches first, so removing from islandToCameraActivations does not
        // break the enumeration.
        foreach(var association in islandToCameraActivations.Where(i2c => i2c.Island == island).ToList()) {
            islandToCameraActivations.Remove(association);
            association.Island.StateChanged.RemoveListener(OnIslandActivationChanged);
        }
    }

    private void StartObservingAssociation(IslandToCameraAssociation association) {
        // An island used in several associations gets the handler once per association, so it runs
        // that many times per state change.
        association.Island.StateChanged.AddListener(OnIslandActivationChanged);
    }

    private void OnIslandActivationChanged(Island island, bool newState) {
        // A false state is ignored, so the current camera stays active until another island comes
        // alive.
        if (newState) {
            // If no association names this island, the null-conditional yields null and nothing is
            // activated.
            var newCamera = islandToCameraActivations.FirstOrDefault(i2c => i2c.Island == island)?.Camera;
            if (newCamera)
                ActivateCamera(newCamera);
        }
    }

    private static void ActivateCamera(CinemachineVirtualCamera newCamera) {
        var newCameraGo = newCamera.gameObject;
        // Switching off and then on re-enables even an already active camera, making it the most
        // recently activated among cameras of equal priority.
        newCameraGo.SetActive(false);
        newCameraGo.SetActive(true);
        Debug.Log("Activated virtual camera '" + newCameraGo.name + "'");
    }
}
