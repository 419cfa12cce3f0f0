/*
 * Checks the Prometheus shake and chain, the effect and music players, and the tools that fill the
 * nest with sticks and split the pumpkin mesh into pieces. Most tests load the full scene and
 * advance it with GameScene.Wait. The rest unload it and build only the objects they need, passing
 * field names and values to GameScene.Set. The mesh tests compare triangles as index strings from
 * Triangles, so triangle order is ignored but each triangle's corner order counts.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PrometheusTests
{
    [Fact]
    public void ShakeJittersThenReturnsToTheStartPose()
    {
        GameScene.Load();
        var shake = Object.FindObjectOfType<PrometheusShake>();
        Vector3 position = shake.transform.position, forward = shake.transform.forward;
        shake.Shake();
        GameScene.Wait(0.3f);
        // After 0.3 seconds the object must have moved more than 0.005. Three seconds later it
        // must be back within 0.001 of its start position and its start facing.
        Assert.True(Vector3.Distance(shake.transform.position, position) > 0.005f);
        GameScene.Wait(3);
        Assert.True(Vector3.Distance(shake.transform.position, position) < 0.001f);
        Assert.True(Vector3.Distance(shake.transform.forward, forward) < 0.001f);
    }

    [Fact]
    public void ChainPinsItsEndsAfterATenthOfASecondAndSagsBetween()
    {
        GameScene.Load();
        var chain = Object.FindObjectOfType<Chain>();
        var line = chain.GetComponent<LineRenderer>();
        // Before a tenth of a second has passed, the line has just two points, the second at the
        // chain's own position.
        Assert.Equal(2, line.positionCount);
        Assert.True(line.GetPosition(1) == chain.transform.position);

        GameScene.Wait(2);
        Assert.Equal(7, line.positionCount);
        Vector3 fixedEnd = new Vector3(84, 12, 0), wrist = chain.transform.position;
        Assert.True(line.GetPosition(0) == fixedEnd);
        Assert.True(line.GetPosition(6) == wrist);
        // The middle of the seven points, index 3, must hang more than 0.5 below the midpoint of
        // the straight line between the pinned ends.
        Assert.True(line.GetPosition(3).y < (fixedEnd.y + wrist.y) / 2 - 0.5f);

        // Moving the wrist one unit down and running one frame shows that the last point is
        // refreshed each frame, not only when the ends are pinned.
        chain.transform.localPosition += new Vector3(0, -1, 0);
        MonoBehaviour.RunFrame(GameScene.FrameTime);
        Assert.True(line.GetPosition(6) == chain.transform.position);
    }
}

public class SoundTests
{
    [Fact]
    public void EffectsPlayByNameAtTheirVolumeTimesTheMultiplier()
    {
        GameScene.Load();
        var sounds = SoundsScript.Instance;
        Assert.Equal(new[] { "building", "buttonClick", "uh0", "uh1", "uh2", "uh3", "uh4", "uh5", "uh6" }, sounds.sounds.Select(s => s.Name));
        Assert.False(sounds.sortAlphabetically);
        Assert.Equal("Sounds plays uh3 once at volume 0.8", Play.Output(() => sounds.PlaySound("uh3")).Trim());
        sounds.SetVolumeMultiplier(0.5f);
        // 0.4 at a multiplier of 0.5 means buttonClick's own volume is 0.8, as uh3's 0.8 above was
        // reported at the starting multiplier.
        Assert.Equal("Sounds plays buttonClick once at volume 0.4", Play.Output(SoundsScript.Button).Trim());
    }

    [Fact]
    public void UnknownNameLogsAnErrorAndTheMissIsCached()
    {
        GameScene.Load();
        var sounds = SoundsScript.Instance;
        Assert.Equal("Sound roar is not defined!", Play.Output(() => sounds.PlaySound("roar"), errors: true).Trim());
        sounds.sounds.Add(new Sound { Clip = new AudioClip { name = "roar" }, Name = "roar" });
        // The outer capture must stay empty and the inner error capture must name roar again: the
        // earlier miss is remembered, so the entry added afterwards is still not found.
        Assert.Equal("", Play.Output(() => Assert.Contains("roar", Play.Output(() => sounds.PlaySound("roar"), errors: true))));
    }

    [Fact]
    public void StageFadesTheTrackOutThenItsOwnInAtTheStageVolume()
    {
        var scene = GameScene.Load();
        var soundtrack = SoundtrackScript.Instance;
        GameScene.Wait(1.5f);
        Assert.Equal(("menu", 0.7f), (scene.music.clip.name, scene.music.volume));
        soundtrack.SetStage("flying");
        GameScene.Wait(0.25f);
        Assert.Equal("menu", scene.music.clip.name);
        Assert.InRange(scene.music.volume, 0.05f, 0.45f);
        GameScene.Wait(1.5f);
        Assert.Equal(("flying", 0.7f), (scene.music.clip.name, scene.music.volume));
        soundtrack.SetVolumeMultiplier(0.5f);
        Assert.Equal(0.35f, scene.music.volume, 4);
    }

    [Fact]
    public void UnknownOrEmptyStageKeepsTheTrack()
    {
        MonoBehaviour.UnloadScene();
        var music = new GameObject("Music", typeof(AudioSource), typeof(SoundtrackScript));
        var soundtrack = music.GetComponent<SoundtrackScript>();
        soundtrack.soundtrackAudioSource = music.GetComponent<AudioSource>();
        soundtrack.stages.Add(new SoundtrackScript.StageSoundtracks { name = "calm", soundtracks = { new SoundtrackScript.Sound { Clip = new AudioClip { name = "calm" } } } });
        soundtrack.stages.Add(new SoundtrackScript.StageSoundtracks { name = "silence" });
        MonoBehaviour.RunFrame(GameScene.FrameTime);
        soundtrack.SetStage("calm");
        // silence is a stage with no soundtracks and nowhere is no stage at all; two seconds after
        // either one, calm must still be playing.
        foreach (var stage in new[] { "silence", "nowhere" })
        {
            soundtrack.SetStage(stage);
            GameScene.Wait(2);
            Assert.Equal("calm", music.GetComponent<AudioSource>().clip.name);
        }
    }
}

public class EditorToolTests
{
    [Fact]
    public void NestGetsItsSticksAndThoseOverTheRockAreRaised()
    {
        var nest = GameScene.Load().nest;
        var sticks = nest.Cast<Transform>().ToList();
        Assert.Equal(40, sticks.Count(s => s.gameObject.activeSelf));
        foreach (var stick in sticks)
        {
            Vector3 offset = stick.position - nest.position;
            float across = Mathf.Sqrt(offset.x * offset.x + offset.z * offset.z);
            // The rock: radius 0.8, its centre 0.6 under the nest's.
            if (across < 0.4f) Assert.True(offset.y >= -0.6f + Mathf.Sqrt(0.64f - across * across) + 0.1f - 1e-4f);
        }
    }

    [Fact]
    public void NestHidesExtraSticksAndIsLeftAloneInPlayMode()
    {
        MonoBehaviour.UnloadScene();
        var nest = new GameObject("Nest", typeof(NestGenerator));
        GameScene.Set(nest.GetComponent<NestGenerator>(), ("enableGeneration", true), ("sticksCount", 5), ("stickPrefab", new GameObject("Stick")));
        Application.isPlaying = true;
        nest.SendMessage("OnValidate");
        Assert.Equal(0, nest.transform.childCount);

        Application.isPlaying = false;
        nest.SendMessage("OnValidate");
        GameScene.Set(nest.GetComponent<NestGenerator>(), ("sticksCount", 3));
        nest.SendMessage("OnValidate");
        // Lowering the count from 5 to 3 hides the last two sticks rather than removing them, so
        // all five children remain.
        Assert.Equal(new[] { true, true, true, false, false }, nest.transform.Cast<Transform>().Select(s => s.gameObject.activeSelf));
    }

    [Fact]
    public void SplitPiecesHoldTheMeshsTrianglesEachJoined()
    {
        var pumpkin = GameScene.Load().pumpkin;
        Mesh whole = pumpkin.GetComponent<MeshFilter>().sharedMesh;
        var pieces = pumpkin.Cast<Transform>().Select(t => t.GetComponent<MeshFilter>().sharedMesh.triangles).ToList();
        Assert.Equal(5, pieces.Count);
        Assert.Equal(Triangles(whole.triangles).OrderBy(t => t), pieces.SelectMany(Triangles).OrderBy(t => t));

        foreach (var piece in pieces)
        {
            // Each piece's triangles as lists of corner positions looked up in the whole mesh's
            // vertex array, so corners are shared by position.
            var corners = Enumerable.Range(0, piece.Length / 3).Select(i => piece.Skip(i * 3).Take(3).Select(v => whole.vertices[v]).ToList()).ToList();
            var joined = new List<int> { 0 };
            // This is a flood fill. The list grows while it is walked, and each pass adds every
            // triangle that shares at least two corners, an edge, with a joined one; reaching all
            // triangles means the piece is one connected patch.
            for (int i = 0; i < joined.Count; i++)
                joined.AddRange(Enumerable.Range(0, corners.Count).Where(j => !joined.Contains(j) && corners[j].Count(c => corners[joined[i]].Contains(c)) >= 2).ToList());
            Assert.Equal(corners.Count, joined.Count);
        }
    }

    [Fact]
    public void SplitFillsPlainChildrenAndKeepsAMeshOver65535Vertices()
    {
        MonoBehaviour.UnloadScene();
        var model = new GameObject("Model", typeof(MeshFilter), typeof(SplitMesh));
        new GameObject("Plain").transform.parent = model.transform;
        model.GetComponent<MeshFilter>().sharedMesh = new Mesh
        {
            indexFormat = UnityEngine.Rendering.IndexFormat.UInt32,
            vertices = Enumerable.Range(0, 70000).Select(i => new Vector3(i, 0, 0)).ToArray(),
            triangles = new[] { 0, 1, 69999 },
        };
        model.GetComponent<SplitMesh>().Split();
        foreach (Transform piece in model.transform)
        {
            // A 32-bit index mesh of 70000 vertices, above the 65535 a 16-bit index holds, must
            // reach each piece with every vertex, and the plain child must have gained a renderer.
            Assert.Equal(70000, piece.GetComponent<MeshFilter>().sharedMesh.vertices.Length);
            Assert.NotNull(piece.GetComponent<MeshRenderer>());
        }
    }

    static IEnumerable<string> Triangles(int[] t) => Enumerable.Range(0, t.Length / 3).Select(i => $"{t[i * 3]} {t[i * 3 + 1]} {t[i * 3 + 2]}");
}
