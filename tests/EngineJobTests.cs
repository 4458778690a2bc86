using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scripts share the engine stand-in's static state (Application, Screen, the console).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class EngineJobTests
{
    [Fact]
    public void ChartLineDrawsOneQuadOfTheThicknessPerSegment()
    {
        var line = new GameObject().AddComponent<UILineRenderer>();
        line.thickness = 4f;
        var points = new List<Vector2> { new Vector2(0, 0), new Vector2(10, 0), new Vector2(10, 20) };

        line.UpdatePoints(points);

        VertexHelper mesh = line.mesh;
        // Three points make two segments, each a quad of four vertices and two triangles, so 2 × 4
        // = 8 vertices and 2 × 6 = 12 indices.
        Assert.Equal(8, mesh.currentVertCount);
        Assert.Equal(12, mesh.indices.Count);
        for (int segment = 0; segment < 2; segment++)
        {
            Vector2 along = points[segment + 1] - points[segment];
            // Vertices 0 and 1 of each quad sit on either side of the segment's start, so their
            // difference must be 4 long, the thickness, and at right angles to the segment (dot
            // product 0), for both the flat (10, 0) and the upright (0, 20) segment.
            Vector2 across = mesh.vertices[4 * segment].position - mesh.vertices[4 * segment + 1].position;
            Assert.Equal(4f, MathF.Sqrt(across.x * across.x + across.y * across.y), 3);
            Assert.Equal(0f, along.x * across.x + along.y * across.y, 3);
        }
    }

    [Fact]
    public void ButtonsQuitMinimizeAndOpenTheSite()
    {
        var manager = Scene.Build(null, default);
        var console = Harness.CaptureConsole();
        // Set first so that a windowed result can only come from MinimizeApplication.
        Screen.fullScreen = true;

        manager.MinimizeApplication();
        manager.OpenCryptoSite();
        manager.ExitApplication();

        Assert.Equal(FullScreenMode.Windowed, Screen.fullScreenMode);
        Assert.False(Screen.fullScreen);
        Assert.Contains("OpenURL https://free-rates.ru", console.ToString());
        // Exit leaves isPlaying false for later tests; Scene.Build sets it back to true.
        Assert.False(Application.isPlaying);
    }
}
