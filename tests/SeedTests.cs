/*
 * Exercises seeds, links, islands and obstacles on the built level by moving the host's mouse,
 * dragging seeds and running frames, then reading states, edges, colours and audio clips. Start
 * builds the level and runs 0.1 s. Near compares positions within 1e-3. PlaceObstacle drops a tiny
 * obstacle and runs long enough for contact. Several cases drag the free seed to (3, 0), where it
 * links to the rooted seed at (1.5, 0) and makes the final island bloom.
 */
using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

// The player loop is one static host, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SeedTests {
    private static Level Start() {
        Level level = Level.Build();
        Host.Run(0.1f);
        return level;
    }

    private static void Near(Vector3 expected, Vector3 actual) {
        // The tolerance of 1e-3 absorbs float error from physics steps and transform math.
        Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + ", got " + actual);
    }

    [Fact]
    public void DraggedSeedIsPointedFollowsTheCursorPreviewsAndLinksOnDrop() {
        Level level = Start();
        Node seed = level.freeSeed;
        // Hovering gives Pointed and moving away gives Ready. The mouse press must come on a later
        // frame than the hover to reach Dragged.
        Host.MoveMouse(seed.transform.position);
        Host.Frame();
        Assert.Equal(Node.StateEnum.Pointed, seed.CurrentState);
        Host.MoveMouse(new Vector2(6, 4));
        Host.Frame();
        Assert.Equal(Node.StateEnum.Ready, seed.CurrentState);

        Host.MoveMouse(seed.transform.position);
        Host.Frame();
        Host.SetMouseButton(0, true);
        Host.Frame();
        Assert.Equal(Node.StateEnum.Dragged, seed.CurrentState);
        Host.MoveMouse(new Vector2(3, 0));
        Host.Frame();
        Near(new Vector3(3, 0, 0), seed.transform.position);
        // While dragging, a preview link to the rooted seed is shown at alpha 0.3. It is the only
        // Edge in the scene.
        Edge preview = Object.FindObjectsOfType<Edge>().Single();
        Assert.Same(level.rootedSeed, preview.node1);
        Assert.Equal(0.3f, preview.GetComponent<SpriteRenderer>().color.a);

        Host.SetMouseButton(0, false);
        Host.Frame();
        // The drop needs two frames before the seed reads Attached. The preview is replaced by a
        // single link at full alpha, and the seed lists that link.
        Host.Frame();
        Assert.Equal(Node.StateEnum.Attached, seed.CurrentState);
        Edge link = Object.FindObjectsOfType<Edge>().Single();
        Assert.Same(link, seed.edges.Single());
        Assert.Equal(1f, link.GetComponent<SpriteRenderer>().color.a);
    }

    [Fact]
    public void LooseSeedStaysActiveAndGrabbableAndStructureSeedsCannotBeGrabbed() {
        Level level = Start();
        // At (5, 0) the seed is too far to link. It goes back to Active with no edges, and the
        // final island stays dead.
        Level.Drag(level.freeSeed, new Vector2(5, 0));
        Host.Frame();
        Assert.Equal(Node.StateEnum.Active, level.freeSeed.CurrentState);
        Assert.Empty(level.freeSeed.edges);
        Assert.False(level.finalIsland.IsAlive);

        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Assert.Equal(Node.StateEnum.Attached, level.freeSeed.CurrentState);
        // Once attached, neither the free seed nor the rooted seed moves when dragged. Their
        // positions stay at (3, 0) and (1.5, 0).
        Level.Drag(level.freeSeed, new Vector2(-4, 3));
        Level.Drag(level.rootedSeed, new Vector2(-4, 3));
        Near(new Vector3(3, 0, 0), level.freeSeed.transform.position);
        Near(new Vector3(1.5f, 0, 0), level.rootedSeed.transform.position);
        Assert.Equal(Node.StateEnum.Attached, level.freeSeed.CurrentState);
    }

    [Fact]
    public void LinkIsStretchedBetweenItsSeedsWithASpringAndOneDetailUntilDestroyed() {
        Level level = Start();
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Edge link = level.freeSeed.edges.Single();
        Assert.Same(link, level.rootedSeed.edges.Single());
        // The spring joint sits on the rooted seed and pulls on the free seed's body.
        SpringJoint2D spring = level.rootedSeed.GetComponent<SpringJoint2D>();
        Assert.Same(level.freeSeed.GetComponent<Rigidbody2D>(), spring.connectedBody);
        Assert.Single(link.details, detail => detail.gameObject.activeSelf);

        // With the seeds 2 apart vertically, the link stays anchored at the rooted seed (1.5, 0)
        // and turns to 90 degrees with x scale 1. Its collider's second local point is (2, 0), the
        // seed distance.
        level.freeSeed.transform.position = new Vector3(1.5f, 2, 0);
        Host.Frame();
        Near(new Vector3(1.5f, 0, 0), link.transform.position);
        Assert.Equal(1f, link.transform.localScale.x, 3);
        Assert.Equal(90f, link.transform.rotation.eulerAngles.z, 3);
        Near(new Vector3(2, 0, 0), link.ec.points[1]);

        // Destroying only the Edge component must unlink both seeds and remove the spring joint.
        Object.Destroy(link);
        Host.Frame();
        Assert.Empty(level.rootedSeed.edges);
        Assert.Empty(level.freeSeed.edges);
        Assert.Null(level.rootedSeed.GetComponent<SpringJoint2D>());
        Assert.Empty(Object.FindObjectsOfType<Edge>());
    }

    [Fact]
    public void StructureSeedBloomsIslandWhichEndsTheLevelAndRevivesItsLostSeeds() {
        Level level = Level.Build();
        // The lost seed starts at (5, -2). Moving it to y = -11 destroys it with the death clip,
        // and the bloom later revives it at its start position as Ready.
        Node lost = level.MakeSeed(new Vector2(5, -2));
        Host.Run(2.5f);
        // After the start delay only the start island is counted, and it shows green.
        Assert.Equal(1, level.graphHandler.islandCount);
        Assert.Equal(Color.green, level.startIsland.GetComponent<SpriteRenderer>().color);
        lost.transform.position = new Vector3(5, -11, 0);
        Host.Frame();
        Assert.Equal(Node.StateEnum.Destroyed, lost.CurrentState);
        Assert.Equal("death", lost.GetComponent<AudioSource>().clip.name);
        bool raised = false;
        level.finalIsland.StateChanged.AddListener((island, alive) => raised = alive);

        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Host.Frame();
        Assert.True(level.finalIsland.IsAlive && raised);
        Assert.Equal(Color.green, level.finalIsland.GetComponent<SpriteRenderer>().color);
        Assert.True(level.vegetation.activeSelf);
        // The bloomed island's vegetation becomes active with sorting order 6.
        Assert.Equal(6, level.vegetation.GetComponent<SpriteRenderer>().sortingOrder);
        AudioSource jingle = level.finalIsland.GetComponent<AudioSource>();
        Assert.True(jingle.isPlaying && jingle.clip.name == "flourish");
        Assert.Equal(2, level.graphHandler.islandCount);
        Assert.True(level.endPanel.activeSelf);
        Assert.Equal(Node.StateEnum.Ready, lost.CurrentState);
        Near(new Vector3(5, -2, 0), lost.transform.position);

        // Blooming within the two-second start delay counts and offsets once.
        level = Level.Build();
        // The second part drops the seed before the 2 s start delay has run. The island is still
        // counted once, giving 2, and the sorting order is not raised twice.
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Host.Run(2.5f);
        Assert.Equal(2, level.graphHandler.islandCount);
        Assert.Equal(6, level.vegetation.GetComponent<SpriteRenderer>().sortingOrder);
    }

    [Fact]
    public void SeedEventsPlayTheirClipsAndCreakingFollowsTheLinks() {
        Level level = Start();
        AudioSource seedAudio = level.freeSeed.GetComponent<AudioSource>();
        AudioSource creaking = level.graphHandler.GetComponent<AudioSource>();
        Host.MoveMouse(level.freeSeed.transform.position);
        Host.Frame();
        Host.SetMouseButton(0, true);
        Host.Frame();
        // Select plays on the press. After the drop, attach plays, then collide on the next frame.
        // The graph's creaking keeps playing while any link exists, even 20 s later.
        Assert.True(seedAudio.isPlaying && seedAudio.clip.name == "select");
        Host.MoveMouse(new Vector2(3, 0));
        Host.Frame();
        Host.SetMouseButton(0, false);
        Host.Frame();
        Assert.Equal("attach", seedAudio.clip.name);
        Host.Frame();
        Assert.Equal("collide", seedAudio.clip.name);
        Assert.True(creaking.isPlaying);
        Host.Run(20f);
        Assert.True(creaking.isPlaying);

        // Removing the seed's edges stops the creaking within 0.1 s.
        level.freeSeed.RemoveEdges();
        Host.Run(0.1f);
        Assert.False(creaking.isPlaying);
    }

    [Fact]
    public void EmptyClipSetWarnsAndGivesNoClip() {
        Level level = Start();
        AudioHandler audio = level.graphHandler.AudioHandler;
        Level.Set(audio, "select", new AudioClip[0]);
        System.IO.StringWriter log = new System.IO.StringWriter();
        System.IO.TextWriter console = System.Console.Out;
        // Console output is captured to read the warning. It is restored in finally so that later
        // cases print normally even if the assert throws.
        System.Console.SetOut(log);
        try {
            Assert.Null(audio.SampleSeedSelectSound());
        }
        finally {
            System.Console.SetOut(console);
        }
        Assert.Contains("Warning: Cannot sample an item from a null or empty set.", log.ToString());
    }

    private static GameObject PlaceObstacle(Level level, Vector2 position) {
        GameObject obstacle = new GameObject("Obstacle");
        obstacle.transform.position = position;
        // A 0.1-unit box is small enough to touch only what lies at its exact position. The 0.05 s
        // run then gives physics time to report the contact.
        obstacle.AddComponent<BoxCollider2D>().size = new Vector2(0.1f, 0.1f);
        obstacle.AddComponent<Obstacle>().GraphHandler = level.graphHandler;
        Host.Run(0.05f);
        return obstacle;
    }

    [Fact]
    public void ObstacleDestroysALinkItTouches() {
        Level level = Start();
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        // (2.25, 0) lies on the link between (1.5, 0) and (3, 0) but away from both seeds. Only
        // the link goes, and the seed stays Attached with no edges.
        PlaceObstacle(level, new Vector2(2.25f, 0));
        Assert.Empty(level.freeSeed.edges);
        Assert.Empty(level.rootedSeed.edges);
        Assert.Null(level.rootedSeed.GetComponent<SpringJoint2D>());
        Assert.Equal(Node.StateEnum.Attached, level.freeSeed.CurrentState);
    }

    [Fact]
    public void ObstacleRemovesASeedItTouchesWithItsLinks() {
        Level level = Start();
        Level.Drag(level.freeSeed, new Vector2(3, 0));
        Node seed = level.freeSeed;
        GameObject seedObject = seed.gameObject;
        // At (3.2, 0) the box touches the seed itself. The seed leaves the graph and its links go
        // with it. Its Node component is removed, but the object stays and plays the explode clip.
        PlaceObstacle(level, new Vector2(3.2f, 0));
        Assert.DoesNotContain(seed, level.graphHandler.graph);
        Assert.Equal(Node.StateEnum.Destroyed, seed.CurrentState);
        Assert.Null(seedObject.GetComponent<Node>());
        Assert.Equal("explode", seedObject.GetComponent<AudioSource>().clip.name);
        Assert.Empty(level.rootedSeed.edges);
        Assert.Empty(Object.FindObjectsOfType<Edge>());
    }
}
