/*
 * Checks that Benchmark03 spawns twelve "@" labels after a 0.1 s wait. By default they are
 * TextMeshPro objects of size 96, centred, yellow and at the origin. With SpawnType set to 1 they
 * are TextMesh objects that use the benchmark's font, and each one's Renderer shares that font's
 * material.
 */
using System.Linq;
using TMPro;
using TMPro.Examples;
using UnityEngine;
using Xunit;

public class BenchmarkTests : Play
{
    /// <summary>
    /// Only root objects are searched, and roots without a T are dropped.
    /// </summary>
    static T[] Spawned<T>() => Engine.roots.Select(r => r.GetComponent<T>()).Where(c => c != null).ToArray();

    [Fact]
    public void Benchmark03_spawns_yellow_at_signs_as_TextMeshPro_objects_or_as_TextMesh_with_the_font()
    {
        Game.Start("Benchmark03");
        Do("wait 0.1");
        var texts = Spawned<TextMeshPro>();
        Assert.Equal(12, texts.Length);
        Assert.All(texts, t =>
        {
            Assert.Equal(("@", 96f, TextAlignmentOptions.Center), (t.text, t.fontSize, t.alignment));
            Assert.Equal((255, 255, 0, 255), (t.color.r, t.color.g, t.color.b, t.color.a));
            Assert.True(t.transform.position == Vector3.zero);
        });

        Game.Start("Benchmark03");
        var benchmark = Get<Benchmark03>("benchmark");
        // This is changed before the wait, so the spawn that follows makes TextMesh objects and no
        // TextMeshPro ones.
        benchmark.SpawnType = 1;
        Do("wait 0.1");
        var meshes = Spawned<TextMesh>();
        Assert.Equal(12, meshes.Length);
        Assert.Empty(Spawned<TextMeshPro>());
        Assert.All(meshes, m =>
        {
            Assert.Equal(("@", 96, TextAnchor.MiddleCenter), (m.text, m.fontSize, m.anchor));
            Assert.Same(benchmark.TheFont, m.font);
            Assert.Same(benchmark.TheFont.material, m.GetComponent<Renderer>().sharedMaterial);
        });
    }
}
