/*
 * Drives single components through the shared host player loop, checking each by what it leaves in
 * the scene afterwards. The components covered are the virtual-camera chooser, the music keeper,
 * the wrapping cloud, the axial plant spring, the spring-line renderer and the delete popup. Make
 * and Cameras build the objects each case needs. Every case either resets the host or builds a
 * level before it creates objects, so objects from earlier cases do not leak in.
 */
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class ComponentTests {
    /// <summary>
    /// Creates a fresh GameObject at the given position and returns the component added to it. The
    /// caller then sets that component's fields before the first frame runs.
    /// </summary>
    private static T Make<T>(string name, Vector3 position) where T : Component {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Wires a chooser whose only association pairs the level's start island with a new start
    /// camera. It writes the private list through Level.Set, so the chooser begins with exactly
    /// that one entry.
    /// </summary>
    private static VirtualCameraChooser Cameras(Level level, out CinemachineVirtualCamera startCamera) {
        startCamera = Make<CinemachineVirtualCamera>("Start Camera", Vector3.zero);
        VirtualCameraChooser chooser = Make<VirtualCameraChooser>("Cameras", Vector3.zero);
        // "islandToCameraActivations" must match the private field name exactly, because Level.Set
        // looks the field up by that string.
        Level.Set(chooser, "islandToCameraActivations", new List<VirtualCameraChooser.IslandToCameraAssociation> {
            new VirtualCameraChooser.IslandToCameraAssociation(level.startIsland, startCamera)
        });
        return chooser;
    }

    [Fact]
    public void CameraOfTheAliveIslandIsActivatedAtStartAndWhenAnAddedIslandBlooms() {
        Level level = Level.Build();
        VirtualCameraChooser chooser = Cameras(level, out CinemachineVirtualCamera startCamera);
        CinemachineVirtualCamera finalCamera = Make<CinemachineVirtualCamera>("Final Camera", Vector3.zero);
        // Builds an association and then clears its island to null. Inserted at index 0, it must
        // be passed over without breaking the choice of the start camera.
        VirtualCameraChooser.IslandToCameraAssociation unassigned = new VirtualCameraChooser.IslandToCameraAssociation(level.finalIsland, finalCamera);
        Level.Set(unassigned, "island", null);
        ((List<VirtualCameraChooser.IslandToCameraAssociation>)chooser.IslandToCameraActivations).Insert(0, unassigned);
        Host.Run(0.1f);
        Assert.Same(startCamera, CinemachineVirtualCamera.Live);
        // Registers the final island only after start-up, so the switch to finalCamera has to come
        // from the island blooming later, not from the initial pick.
        chooser.AddIslandActivation(level.finalIsland, finalCamera);
        // Dropping the free seed at (3, 0) links it and makes the final island alive.
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Host.Frame();
        Assert.Same(finalCamera, CinemachineVirtualCamera.Live);
    }

    [Fact]
    public void RemovedIslandNoLongerSwitchesTheCamera() {
        Level level = Level.Build();
        CinemachineVirtualCamera finalCamera = Make<CinemachineVirtualCamera>("Final Camera", Vector3.zero);
        VirtualCameraChooser chooser = Cameras(level, out CinemachineVirtualCamera startCamera);
        Host.Run(0.1f);
        // Adding and then at once removing the final island must leave only the start entry. The
        // bloom then has no camera to switch to.
        chooser.AddIslandActivation(level.finalIsland, finalCamera);
        chooser.RemoveIslandActivation(level.finalIsland);
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Host.Frame();
        Assert.True(level.finalIsland.IsAlive);
        Assert.Same(startCamera, CinemachineVirtualCamera.Live);
        Assert.Single(chooser.IslandToCameraActivations);
    }

    [Fact]
    public void MusicSurvivesSceneLoadsAndASecondOneRemovesItself() {
        Host.Reset(Level.Scenes, 1);
        // The "music" tag is what ties the two objects together. The second DontDestroy finds the
        // first by that tag and destroys its own object.
        GameObject music = new GameObject("Music") { tag = "music" };
        music.AddComponent<DontDestroy>();
        SceneManager.LoadScene(2);
        Host.Frame();
        GameObject second = new GameObject("Music") { tag = "music" };
        second.AddComponent<DontDestroy>();
        Host.Frame();
        // A destroyed Unity object converts to false, so these two asserts check which object
        // survived.
        Assert.True(music);
        Assert.False(second);
    }

    [Fact]
    public void CloudsDriftRightAndWrapPastTheUpperLimit() {
        Host.Reset(Level.Scenes, 1);
        // Starting at x = 4 with limits (-5, 5), each 0.1 s frame moves the cloud 1 unit right.
        // Expected x values: 5, then 6, then -4 instead of 7, because 6 lies past the upper limit.
        WrappingMovement cloud = Make<WrappingMovement>("Cloud", new Vector3(4, 1, 0));
        cloud.limits = new Vector2(-5, 5);
        float[] xs = Enumerable.Range(0, 3).Select(i => { Host.Frame(0.1f); return cloud.transform.position.x; }).ToArray();
        Assert.Equal(new[] { 5f, 6f, -4f }, xs.Select(x => (float)System.Math.Round(x, 3)));
    }

    [Fact]
    public void PlantSpringTurnsTheShortWayDampedAndCapped() {
        Host.Reset(Level.Scenes, 1);
        AxialSpring2D plant = Make<AxialSpring2D>("Plant", Vector3.zero);
        // 350 degrees is 10 degrees short of upright. The expected force is stiffness times 10
        // degrees in radians, 100 × 10 × π/180 ≈ 17.453, pointing mostly along +x and slightly
        // down. That shows the spring turns the short way instead of back through 350 degrees.
        plant.transform.localEulerAngles = new Vector3(0, 0, 350);
        plant.localFulcrum = new Vector2(0, 1);
        plant.stiffness = 100;
        Rigidbody2D body = plant.GetComponent<Rigidbody2D>();
        Host.Frame();
        Vector2 force = body.totalForce;
        Assert.Equal(100 * 10 * Mathf.Deg2Rad, force.magnitude, 3);
        Assert.True(force.x > 0.98f * force.magnitude && force.y < 0, force.ToString());

        // An angular velocity of 5 lowers the force by exactly 15, to about 2.453.
        body.angularVelocity = 5;
        Host.Frame();
        Assert.Equal(100 * 10 * Mathf.Deg2Rad - 15, body.totalForce.magnitude, 3);
        // max_torque = 1 caps the result at magnitude 1 whatever the spring term is.
        plant.max_torque = 1;
        Host.Frame();
        Assert.Equal(1, body.totalForce.magnitude, 3);

        // One force a physics step, whatever the frame rate; none without a lever arm.
        Host.Frame(0.005f);
        Host.Frame(0.005f);
        Host.Frame(0.005f);
        Assert.Equal(1, body.totalForce.magnitude, 3);
        // With a zero fulcrum there is no lever arm, so no force is applied.
        plant.localFulcrum = Vector2.zero;
        Host.Frame(0.02f);
        Assert.Equal(Vector2.zero, body.totalForce);
    }

    [Fact]
    public void SpringLinesAreRedrawnEachFrameAndRemovedWithTheirObject() {
        Host.Reset(Level.Scenes, 1);
        // The line template carries both a LineRenderer and an EdgeCollider2D, and each drawn
        // spring line gets both.
        GameObject line = Host.Prefab("Line");
        line.AddComponent<LineRenderer>();
        line.AddComponent<EdgeCollider2D>();
        SpringRenderer springs = Make<SpringRenderer>("Seed", new Vector3(0, 0, 0));
        springs.edgePrefab = line;
        // The connected body sits at z = 5, yet the drawn point is (2, 1, 0), so the line is
        // flattened onto z = 0. The collider point is (2, 1) in 2D.
        springs.gameObject.AddComponent<SpringJoint2D>().connectedBody = Make<Rigidbody2D>("Other", new Vector3(2, 1, 5));
        // Two frames run before the line is checked.
        Host.Frame();
        Host.Frame();
        LineRenderer drawn = Object.FindObjectsOfType<LineRenderer>().Single();
        Assert.Equal(new Vector3(2, 1, 0), drawn.GetPosition(1));
        Assert.Equal(new Vector2(2, 1), drawn.GetComponent<EdgeCollider2D>().points[1]);
        // Destroying the seed object must also destroy the line that was spawned for it. After one
        // frame no LineRenderer is left.
        Object.Destroy(springs.gameObject);
        Host.Frame();
        Assert.Empty(Object.FindObjectsOfType<LineRenderer>());

        // The helper builds a two-point line with equal start and end widths of 0.2, ending at the
        // given end point.
        LineRenderer made = Utility.createLineRendererObject("Made", 0.2f, Vector3.zero, Vector3.one);
        Assert.Equal((2, 0.2f, 0.2f, Vector3.one), (made.positionCount, made.startWidth, made.endWidth, made.GetPosition(1)));
    }

    [Fact]
    public void DeleteUtilityRemovesItsObject() {
        Host.Reset(Level.Scenes, 1);
        DeleteUtility popup = Make<DeleteUtility>("Popup", Vector3.zero);
        GameObject go = popup.gameObject;
        popup.deleteObject();
        Host.Frame();
        Assert.False(go);
    }
}
