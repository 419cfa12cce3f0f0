/*
 * Checks how score reveals the pumpkin's pieces, how a follower walks a waypoint path, how the
 * camera follows and switches targets, and which trigger entries and exits run actions. Each test
 * either loads the full scene or unloads it and builds a few objects with GameScene.Make. Time
 * moves only through single RunFrame calls, Wait and Play.Until, so each assertion follows a known
 * stretch of frames.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PumpkinTests
{
    [Fact]
    public void ScoreIsAddedOverFixedStepsUntilTheWholePumpkinShows()
    {
        var scene = GameScene.Load();
        var pumpkin = scene.pumpkin.GetComponent<Pumpkin>();
        pumpkin.AddScore(100);
        MonoBehaviour.RunFrame(GameScene.FrameTime);
        // One frame after adding the full 100, nothing shows yet, since the score is taken in over
        // fixed steps.
        Assert.Equal(0, scene.PiecesShown);
        Assert.False(pumpkin.IsFinished());
        GameScene.Wait(5);
        Assert.Equal(5, scene.PiecesShown);
        Assert.True(pumpkin.IsFinished());
    }

    [Fact]
    public void PieceIShowsAtIPlusOneFifthsOfTheScoreAndFinishesAt100()
    {
        var scene = GameScene.Load();
        var pumpkin = scene.pumpkin.GetComponent<Pumpkin>();
        // Piece i shows once the running total reaches (i + 1) × 20. A total of 19.5 shows none,
        // 20 shows one and 99.5 shows four; only 100 shows the fifth and finishes.
        foreach (var (score, shown) in new[] { (19.5f, 0), (0.5f, 1), (79.5f, 4), (0.5f, 5) })
        {
            pumpkin.AddScore(score);
            GameScene.Wait(2);
            Assert.Equal(shown, scene.PiecesShown);
            Assert.Equal(shown == 5, pumpkin.IsFinished());
        }
    }

    [Fact]
    public void PiecesAreOrderedByHeight()
    {
        MonoBehaviour.UnloadScene();
        var pumpkin = GameScene.Make("Pumpkin", Vector3.zero, null, typeof(ParticleSystem));
        foreach (var y in new[] { 3f, 1f, 2f })
        {
            var piece = GameScene.Make("Piece" + y, Vector3.zero, pumpkin.transform, typeof(MeshFilter));
            piece.GetComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(0, y, 0), new Vector3(1, y, 0), new Vector3(0, y + 1, 1) }, triangles = new[] { 0, 1, 2 } };
        }
        GameScene.Set(pumpkin.AddComponent<Pumpkin>(), ("addMeatParticles", pumpkin.GetComponent<ParticleSystem>()));
        MonoBehaviour.RunFrame(GameScene.FrameTime);
        // The pieces were made at heights 3, 1 and 2, and one frame after the component is added
        // they must be reordered lowest first.
        Assert.Equal(new[] { "Piece1", "Piece2", "Piece3" }, pumpkin.transform.Cast<Transform>().Select(t => t.name));
    }
}

public class WaypointsTests
{
    [Fact]
    public void FollowerReachesEachPointReportsFinishedOnceAndStops()
    {
        MonoBehaviour.UnloadScene();
        var path = GameScene.Make("Path", Vector3.zero, null, typeof(Waypoints));
        var points = new[] { new Vector3(0, 1, 20), new Vector3(20, 1, 20) };
        foreach (var p in points) GameScene.Make("Point", p, path.transform);
        var follower = GameScene.Make("Follower", new Vector3(0, 1, 0), null, typeof(FollowWaypoints));
        var follow = follower.GetComponent<FollowWaypoints>();
        int finished = 0;
        follow.onWaypointsFinished.AddListener(() => finished++);
        follow.SetWaypointsAndGo(path.GetComponent<Waypoints>());
        var reached = new List<int>();
        Play.Until(() =>
        {
            // Records each point the first time the follower comes within 5 of it, so the list
            // shows the order in which they were reached.
            int near = System.Array.FindIndex(points, p => Vector3.Distance(p, follower.transform.position) < 5);
            if (near >= 0 && !reached.Contains(near)) reached.Add(near);
            return finished > 0;
        }, 30);
        Vector3 stop = follower.transform.position;
        // Three more seconds after the finished event must leave the follower exactly where it
        // stopped, and the event must not fire again.
        GameScene.Wait(3);

        Assert.Equal(new[] { 0, 1 }, reached);
        Assert.Equal(1, finished);
        Assert.True(follower.transform.position == stop);
    }

    [Fact]
    public void HomePathIsThePathToTheObserverReversed()
    {
        GameScene.Load();
        var paths = Object.FindObjectsOfType(typeof(Waypoints)).Cast<Waypoints>().ToDictionary(w => w.name, w => w.GetPoints());
        Assert.Equal(new Vector3(10, 10, 0), paths["ToObserver"][0]);
        Assert.Equal(new Vector3(72, 10, 0), paths["ToObserver"][3]);
        Assert.Equal(Enumerable.Reverse(paths["ToObserver"]), paths["ToNest"]);
    }
}

public class FollowTests
{
    [Fact]
    public void CameraEasesTowardItsTargetAndSnapsOnLongFrames()
    {
        var scene = GameScene.Load();
        Transform camera = scene.cameraFollow.transform;
        Vector3 target = scene.cameraFollow.target.position, before = camera.position;
        MonoBehaviour.RunFrame(GameScene.FrameTime);
        // One normal frame must move the camera a fraction of 10 × frame time of the way to the
        // target.
        Assert.True(Vector3.Lerp(before, target, 10 * GameScene.FrameTime) == camera.position);
        MonoBehaviour.RunFrame(0.2f);
        // A 0.2-second frame gives 10 × 0.2 = 2, and Vector3.Lerp clamps its fraction to 1, so the
        // camera must land exactly on the target.
        Assert.True(camera.position == target);
    }

    [Fact]
    public void UnknownIdKeepsTheTargetAndTheFirstOfDuplicatesWins()
    {
        MonoBehaviour.UnloadScene();
        var g = new GameObject("Camera", typeof(FollowTarget), typeof(FollowTargetSwitcher));
        Transform first = new GameObject("First").transform, second = new GameObject("Second").transform;
        GameScene.Set(g.GetComponent<FollowTargetSwitcher>(), ("followTarget", g.GetComponent<FollowTarget>()), ("targets", new List<FollowTargetSwitcher.TargetId>
        {
            new FollowTargetSwitcher.TargetId { id = "a", target = first },
            new FollowTargetSwitcher.TargetId { id = "a", target = second },
        }));
        g.GetComponent<FollowTargetSwitcher>().ChangeTarget("a");
        // Both entries use id a, and the first one's target must be chosen.
        Assert.Same(first, g.GetComponent<FollowTarget>().target);
        g.GetComponent<FollowTargetSwitcher>().ChangeTarget("b");
        // An id with no entry must leave the current target in place.
        Assert.Same(first, g.GetComponent<FollowTarget>().target);
    }
}

public class TriggerTests
{
    [Fact]
    public void EnterAndExitActionsRunForTheMatchingTagOrAnyWhenTheTagIsEmpty()
    {
        MonoBehaviour.UnloadScene();
        var trigger = GameScene.Make("Trigger", new Vector3(0, 1, 0), null, typeof(SphereCollider), typeof(TriggerActionWithTriggerCollider));
        trigger.GetComponent<SphereCollider>().isTrigger = true;
        var action = trigger.GetComponent<TriggerActionWithTriggerCollider>();
        action.tagToMatch = "Player";
        int enters = 0, exits = 0;
        action.actionOnEnter.AddListener(() => enters++);
        action.actionOnExit.AddListener(() => exits++);
        var body = GameScene.Make("Body", new Vector3(5, 1, 0), null, typeof(Rigidbody), typeof(SphereCollider));
        void Pass()
        {
            // Both spheres have the default 0.5 radius. At 0.5 apart they are inside their 1.0 sum
            // and overlap, and at 5 apart they do not, so each pass is one enter and one exit.
            body.transform.position = new Vector3(0.5f, 1, 0);
            MonoBehaviour.RunFrame(GameScene.FrameTime);
            body.transform.position = new Vector3(5, 1, 0);
            MonoBehaviour.RunFrame(GameScene.FrameTime);
        }

        Pass();
        // The body is untagged, so with Player as the tag no action runs.
        Assert.Equal((0, 0), (enters, exits));
        body.tag = "Player";
        Pass();
        Assert.Equal((1, 1), (enters, exits));
        body.tag = "Untagged";
        action.tagToMatch = "";
        Pass();
        // An empty tag must match any object.
        Assert.Equal((2, 2), (enters, exits));

        // A trigger with a rigidbody of its own, entered by a tagged sphere with none.
        action.tagToMatch = "Player";
        // Physics reports a pair only when either sphere has a rigidbody; here only the trigger
        // has one, and the loose tagged sphere must still count.
        trigger.AddComponent<Rigidbody>();
        body = GameScene.Make("Loose", new Vector3(5, 1, 0), null, typeof(SphereCollider));
        body.tag = "Player";
        Pass();
        Assert.Equal((3, 3), (enters, exits));
    }
}
