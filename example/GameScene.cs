// The host's part: the scene that Unity would load from its scene file, built in edit mode, and the
// player that feeds it frames, the Space key and button clicks.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Holds the handles that Program and Status read after loading: the eagle, the end menu,
/// Prometheus, the nest and pumpkin transforms, the camera's FollowTarget, the meter, its pointer
/// and the music source. Build sets every one of them.
/// </summary>
public class GameScene
{
    /// <summary>
    /// Every frame run from here lasts a sixtieth of a second, and Wait turns seconds into a count
    /// of frames of this length.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Prometheus's resting place, and Status reports how far he has moved from it.
    /// </summary>
    static readonly Vector3 PrometheusPlace = new Vector3(81, 8, 0);
    /// <summary>
    /// Printed at start and after any line that matches no command, so these words must agree with
    /// the tests in Program.Main.
    /// </summary>
    public const string Commands = "commands: wait S | press space | click play | click quit | click who";

    public GameObject eagle, endMenu, prometheus;
    public Transform nest, pumpkin;
    public FollowTarget cameraFollow;
    public RectTransform meter, pointer;
    public AudioSource music;

    /// <summary>Builds the scene in edit mode, sends OnValidate to every behaviour once as the editor
    /// does on load, then enters play mode, where the first frame wakes and starts the behaviours.</summary>
    public static GameScene Load()
    {
        // Destroys the earlier scene, its coroutines, pending destructions and contacts, and sets
        // time back to zero, so a second Load starts a fresh run.
        MonoBehaviour.UnloadScene();
        // Building and OnValidate run with isPlaying false, as in the editor; no Awake or Start
        // runs yet, because only RunFrame wakes behaviours.
        Application.isPlaying = false;
        var scene = Build();
        // Walking Transforms visits objects rather than components: each object holds a single
        // Transform, since a RectTransform replaces the plain one, so this loop sends OnValidate
        // to an object at most once.
        foreach (Transform t in Object.FindObjectsOfType(typeof(Transform))) t.gameObject.SendMessage("OnValidate");
        Application.isPlaying = true;
        // This first frame runs Awake, then Start, then the first Update of every live behaviour,
        // so the scene comes back with Time.time at one FrameTime.
        MonoBehaviour.RunFrame(FrameTime);
        return scene;
    }

    static GameScene Build()
    {
        var s = new GameScene();
        LayerMask.NameLayer(8, "Rocks");
        var rock = Make("Rock", new Vector3(0, 4.4f, 0), null, typeof(SphereCollider));
        rock.layer = 8;
        rock.GetComponent<SphereCollider>().radius = 0.8f;
        var stick = new GameObject("Stick");
        stick.SetActive(false); // the prefab: an asset, not a part of the scene
        s.nest = Make("Nest", new Vector3(0, 5, 0), null, typeof(NestGenerator)).transform;
        Set(s.nest.GetComponent<NestGenerator>(), ("enableGeneration", true), ("sticksCount", 40), ("stickPrefab", stick));

        var pumpkin = Make("Pumpkin", new Vector3(-3, 5, 3), null, typeof(MeshFilter), typeof(SplitMesh), typeof(ParticleSystem), typeof(Pumpkin));
        s.pumpkin = pumpkin.transform;
        pumpkin.GetComponent<MeshFilter>().sharedMesh = Cube(); // placeholder for the pumpkin's model
        Set(pumpkin.GetComponent<SplitMesh>(), ("split", true));
        Set(pumpkin.GetComponent<Pumpkin>(), ("addMeatParticles", pumpkin.GetComponent<ParticleSystem>()));
        var meatToPumpkin = Make("MeatToPumpkinParticles", new Vector3(-2, 6, 2), null, typeof(ParticleSystem));

        var sounds = new GameObject("Sounds", typeof(AudioSource), typeof(SoundPlayerScript), typeof(SoundsScript));
        sounds.GetComponent<SoundPlayerScript>().mySource = sounds.GetComponent<AudioSource>();
        var effects = sounds.GetComponent<SoundsScript>();
        // Each Sound gets a clip with no samples, named as itself, so playback shows only as a
        // printed line carrying that name.
        foreach (var n in new[] { "uh3", "building", "uh0", "uh5", "buttonClick", "uh1", "uh6", "uh2", "uh4" })
            effects.sounds.Add(new Sound { Clip = Clip(n), Name = n, Volume = 0.8f });
        effects.sortAlphabetically = true;

        var music = new GameObject("Music", typeof(AudioSource), typeof(SoundtrackScript));
        var soundtrack = music.GetComponent<SoundtrackScript>();
        // The chained assignment makes the soundtrack's source and the scene's music handle the
        // same AudioSource, so Status shows whatever clip that source holds.
        soundtrack.soundtrackAudioSource = s.music = music.GetComponent<AudioSource>();
        foreach (var n in new[] { "menu", "flying", "observing" })
            soundtrack.stages.Add(new SoundtrackScript.StageSoundtracks { name = n, soundtracks = { new SoundtrackScript.Sound { Clip = Clip(n), Name = n, Volume = 0.7f } } });

        var observer = Make("Observer", new Vector3(72, 10, 0)).transform;
        var toObserver = Make("ToObserver", Vector3.zero, null, typeof(Waypoints)).GetComponent<Waypoints>();
        var toNest = Make("ToNest", Vector3.zero, null, typeof(Waypoints)).GetComponent<Waypoints>();
        // Both paths are built from identical points added in the same order, and they differ only
        // in the reversed flag set here.
        Set(toNest, ("reversed", true));
        // The points run from near the nest at x = 10 out to the observer at x = 72, and that last
        // point is also the trigger's centre.
        foreach (var p in new[] { new Vector3(10, 10, 0), new Vector3(35, 14, 6), new Vector3(60, 12, 0), observer.position })
        {
            // Make sets the parent before the position, so each point keeps the world position
            // given here whatever the path object's place.
            Make("Waypoint", p, toObserver.transform);
            Make("Waypoint", p, toNest.transform);
        }

        // The Player tag is what the observer trigger matches.
        s.eagle = new GameObject("Eagle", typeof(Rigidbody), typeof(SphereCollider), typeof(FollowWaypoints), typeof(FollowTarget), typeof(FollowTargetSwitcher), typeof(Eagle)) { tag = "Player" };
        // The meat and the blood drops are children of the eagle, so they move with it.
        var meat = Make("Meat", new Vector3(0, -0.3f, 0.4f), s.eagle.transform);
        var blood = Make("BloodDrops", new Vector3(0, 0, 0.5f), s.eagle.transform, typeof(ParticleSystem));
        // The eagle's follower can switch among three ids: the nest, the observer and the eagle
        // itself.
        Switcher(s.eagle, ("nest", s.nest), ("observer", observer), ("eagle", s.eagle.transform));

        var camera = new GameObject("Camera", typeof(FollowTarget), typeof(FollowTargetSwitcher));
        s.cameraFollow = camera.GetComponent<FollowTarget>();
        Switcher(camera, ("menu", Make("MenuView", new Vector3(-20, 20, -30)).transform), ("eagle", s.eagle.transform),
            ("nest", Make("NestView", new Vector3(-4, 8, -6)).transform));

        var trigger = Make("ObserverTrigger", observer.position, null, typeof(SphereCollider), typeof(TriggerActionWithTriggerCollider));
        trigger.GetComponent<SphereCollider>().isTrigger = true;
        // The attack point at (78, 9, 0) lies sqrt(36 + 1), about 6.08, from the centre at (72,
        // 10, 0), which is inside radius 7.
        trigger.GetComponent<SphereCollider>().radius = 7; // holds the observer and the attack point
        var action = trigger.GetComponent<TriggerActionWithTriggerCollider>();
        action.tagToMatch = "Player";
        // Entering this trigger with a Player-tagged object calls Eagle.GotToObserver.
        action.actionOnEnter.AddListener(s.eagle.GetComponent<Eagle>().GotToObserver);

        var prometheus = s.prometheus = Make("Prometheus", PrometheusPlace, null, typeof(PrometheusShake));
        Set(prometheus.GetComponent<PrometheusShake>(), ("maxPosChange", new Vector3(0.6f, 0.6f, 0.6f)), ("maxRotChange", new Vector3(4, 4, 4)));
        var wrist = Make("Wrist", new Vector3(81.5f, 9.5f, 0), prometheus.transform, typeof(LineRenderer), typeof(Chain));
        Set(wrist.GetComponent<Chain>(), ("lr", wrist.GetComponent<LineRenderer>()), ("elongateGeneratedSticks", 1.2f), ("points", new List<Chain.Point>
        {
            new Chain.Point(new Vector3(84, 12, 0)),
            new Chain.Point(Vector3.zero) { positionType = Chain.Point.PositionType.LocalZero },
        }));

        var canvas = new GameObject("Canvas", typeof(AccuracyMeter));
        s.meter = Rect("Meter", canvas.transform);
        s.meter.sizeDelta = new Vector2(400, 40);
        s.pointer = Rect("Pointer", s.meter);
        Set(canvas.GetComponent<AccuracyMeter>(), ("meter", s.meter), ("pointer", s.pointer));
        // A new object starts active, so Status reports the end menu as on until some code calls
        // SetActive(false) on it.
        s.endMenu = new GameObject("EndMenu");

        // Wired last, once every object the eagle refers to exists.
        Set(s.eagle.GetComponent<Eagle>(), ("followWaypoints", s.eagle.GetComponent<FollowWaypoints>()), ("toObserverWaypoints", toObserver),
            ("toNestWaypoints", toNest), ("followTarget", s.eagle.GetComponent<FollowTarget>()), ("followTargetSwitcher", s.eagle.GetComponent<FollowTargetSwitcher>()),
            ("cameraFollowTargetSwitcher", camera.GetComponent<FollowTargetSwitcher>()), ("attackPos", Make("AttackPos", new Vector3(78, 9, 0)).transform),
            ("observerPosition", observer), ("accuracyMeter", canvas.GetComponent<AccuracyMeter>()), ("meatObject", meat),
            ("bloodDropsParticles", blood.GetComponent<ParticleSystem>()), ("prometheusShake", prometheus.GetComponent<PrometheusShake>()),
            ("nestPosition", s.nest), ("meatToPumpkinParticles", meatToPumpkin.GetComponent<ParticleSystem>()),
            ("pumpkin", pumpkin.GetComponent<Pumpkin>()), ("endGameMenu", s.endMenu));
        return s;
    }

    /// <summary>Sets serialized fields, private ones too, as the scene file does.</summary>
    public static void Set(object target, params (string field, object value)[] fields)
    {
        // Looks up each field by name on the target's runtime type, public or private. A private
        // field declared on a base class is not found, and a misspelt name gives null, so SetValue
        // throws; a value of the wrong type also makes SetValue throw.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    public static GameObject Make(string name, Vector3 position, Transform parent = null, params Type[] components)
    {
        // The constructor adds the Transform first, then the given components in order.
        var g = new GameObject(name, components);
        g.transform.parent = parent;
        g.transform.position = position;
        return g;
    }

    static RectTransform Rect(string name, Transform parent)
    {
        // Adding a RectTransform replaces the plain Transform, so the cast holds.
        var t = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        t.parent = parent;
        return t;
    }

    static AudioClip Clip(string name) => new AudioClip { name = name };

    /// <summary>
    /// Turns the (id, target) pairs into a new TargetId list in the given order, and points the
    /// switcher at its own object's FollowTarget.
    /// </summary>
    static void Switcher(GameObject g, params (string id, Transform target)[] targets) =>
        Set(g.GetComponent<FollowTargetSwitcher>(), ("followTarget", g.GetComponent<FollowTarget>()),
            ("targets", targets.Select(t => new FollowTargetSwitcher.TargetId { id = t.id, target = t.target }).ToList()));

    /// <summary>A unit cube, four corners a face, as Unity's: the placeholder for the pumpkin's model.</summary>
    public static Mesh Cube()
    {
        // Builds 24 vertices and 36 indices. For face f the axis f / 2 is fixed at +0.5 when f is
        // even and -0.5 when f is odd, and k's two bits set the next two axes. Face 0 with k = 0,
        // 1, 2, 3 gives (0.5, -0.5, -0.5), (0.5, 0.5, -0.5), (0.5, -0.5, 0.5) and (0.5, 0.5, 0.5).
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        for (int face = 0; face < 6; face++)
        {
            int b = vertices.Count;
            for (int k = 0; k < 4; k++)
            {
                var p = new float[3];
                p[face / 2] = face % 2 == 0 ? 0.5f : -0.5f;
                p[(face / 2 + 1) % 3] = (k & 1) - 0.5f;
                p[(face / 2 + 2) % 3] = (k >> 1) - 0.5f;
                vertices.Add(new Vector3(p[0], p[1], p[2]));
            }
            // Two triangles share the diagonal from b to b + 3 and cover the face's square.
            triangles.AddRange(new[] { b, b + 1, b + 3, b, b + 3, b + 2 });
        }
        // The uv array is zero-filled, with one entry per vertex, so its length matches the vertex
        // count.
        return new Mesh { name = "Cube", vertices = vertices.ToArray(), triangles = triangles.ToArray(), uv = new Vector2[vertices.Count] };
    }

    public static void Wait(float seconds)
    {
        // Runs round(seconds / FrameTime) frames: wait 0.5 gives 30 frames, 0.01 gives round(0.6)
        // = 1, and 0.005 or a negative time gives none.
        for (int i = 0; i < Math.Round(seconds / FrameTime); i++) MonoBehaviour.RunFrame(FrameTime);
    }

    public static void PressSpace()
    {
        // The key counts as down only in this frame's Update, because RunFrame clears keys after
        // Update.
        Input.PressKey(KeyCode.Space);
        MonoBehaviour.RunFrame(FrameTime);
    }

    /// <summary>What a button's onClick does: the click sound, then its action.</summary>
    public static void Click(Action onClick)
    {
        // No frame runs here: the action takes effect at once, and whatever it leaves for later
        // frames waits for the next wait or press.
        SoundsScript.Button();
        onClick();
    }

    /// <summary>
    /// Counts the pumpkin's direct children that are active themselves; a hidden pumpkin does not
    /// change the count.
    /// </summary>
    public int PiecesShown => pumpkin.Cast<Transform>().Count(p => p.gameObject.activeSelf);
    /// <summary>
    /// False when the meter or any of its parents is inactive.
    /// </summary>
    public bool MeterShown => meter.gameObject.activeInHierarchy;
    /// <summary>The pointer's place in the meter, from -1 at the left edge to 1 at the right.</summary>
    public float PointerPlace => pointer.anchoredPosition.x / (meter.rect.width / 2);

    /// <summary>
    /// Uses the invariant culture with fixed decimals, and the pointer always carries a sign, such
    /// as +0.50. A missing camera target or music clip prints as none.
    /// </summary>
    public string Status() => string.Format(CultureInfo.InvariantCulture,
        "t={0:F2}s eagle={1} camera->{2} meter={3} pumpkin={4}/{5} music={6} endmenu={7} prometheus moved {8:F2}",
        Time.time, eagle.transform.position, cameraFollow.target ? cameraFollow.target.name : "none",
        MeterShown ? $"on pointer {PointerPlace.ToString("+0.00;-0.00", CultureInfo.InvariantCulture)}" : "off",
        PiecesShown, pumpkin.childCount, music.clip ? music.clip.name : "none", endMenu.activeSelf ? "on" : "off",
        Vector3.Distance(prometheus.transform.position, PrometheusPlace));
}
