using System;
using System.Collections.Generic;
using System.Linq;
using LorroZo.Models;
using SharpDX;
using Key = System.Windows.Input.Key;
using Xunit;

/// <summary>
/// The rules the sonar pictures rest on that need no GPU: the tile grid's blocks of 512 slices, and the
/// meshes the builders make of ping blocks (corners given as the sonar plot gives them: left top, right
/// top, right bottom, left bottom).
/// </summary>
public class RenderingTests
{
    /// <summary>
    /// A unit quad at x, with its texture slice (Texture.Z) and time.
    /// </summary>
    private static SonarPingBlock Block(int slice, float x, ePortStarboard side = ePortStarboard.Port)
    {
        PositionFrame Corner(float cx, float cy) => new PositionFrame(cx, cy, 0, cx - x, cy, slice, x, 0, 1);
        return new SonarPingBlock(slice, x, side, Corner(x, 1), Corner(x + 1, 1), Corner(x + 1, 0), Corner(x, 0));
    }

    /// <summary>
    /// The area the triangles cover, each counted once, in the order the indices give them.
    /// </summary>
    private static double CoveredArea(List<PositionFrame> vertices, List<uint> indices)
    {
        double area = 0;
        for (int i = 0; i < indices.Count; i += 3)
        {
            var a = vertices[(int)indices[i]].Position;
            var b = vertices[(int)indices[i + 1]].Position;
            var c = vertices[(int)indices[i + 2]].Position;
            area += Math.Abs((b.X - a.X) * (c.Y - a.Y) - (c.X - a.X) * (b.Y - a.Y)) / 2;
        }
        return area;
    }

    [Fact]
    public void TileGridCutsSlicesIntoBlocksOf512()
    {
        var grid = new TileGrid(1300);

        Assert.Equal(3, grid.GetBlockCount());
        Assert.Equal(2, new TileGrid(1024).GetBlockCount());
        Assert.Equal(0, new TileGrid(0).GetBlockCount());
        Assert.Equal(0, grid.GetBlockIndex(511));
        Assert.Equal(1, grid.GetBlockIndex(512));
        Assert.Equal(2, grid.GetBlockIndex(1030));
        Assert.Equal(6, grid.GetOffsetInBlock(1030));
    }

    private sealed class HeldKeysCamera : CameraBase
    {
        public void Hold(Key key) => PressedKeys[key] = true;
    }

    [Fact]
    public void CameraRollsAboutTheWayItLooks()
    {
        var camera = new HeldKeysCamera();
        camera.SetView(Vector3.Zero, Vector3.UnitX, Vector3.UnitY);
        camera.Hold(Key.E);

        camera.Update(System.TimeSpan.FromSeconds(0.1));

        // the up vector turns about +X, staying square to the view
        Assert.Equal(0, camera.GetUp().X, 5);
        Assert.True(camera.GetUp().Z != 0);
    }

    [Fact]
    public void QuadMeshBuilderMakesTwoTrianglesThatCoverEachQuad()
    {
        QuadMeshBuilder.BuildQuads(new[] { Block(0, 0), Block(1, 1) }, out List<PositionFrame> vertices, out List<uint> indices);

        Assert.Equal(8, vertices.Count);
        Assert.Equal(new uint[] { 0, 1, 2, 0, 2, 3, 4, 5, 6, 4, 6, 7 }, indices);
        Assert.Equal(2.0, CoveredArea(vertices, indices), 5);
    }

    [Fact]
    public void SegmentMeshBuilderCoversEachCellAndKeepsTheSliceInItsBlock()
    {
        var grid = new TileGrid(1100);
        var blocks = new List<SonarPingBlock> { Block(1030, 2), Block(3, 1, ePortStarboard.Starboard), Block(0, 0) };

        SegmentMeshBuilder.BuildMesh(blocks, out List<PositionFrame> vertices, out List<uint> indices, grid);

        Assert.Equal(21, vertices.Count);
        Assert.Equal(45, indices.Count);
        Assert.Equal(3.0, CoveredArea(vertices, indices), 5);
        // Sorted by slice: cell 0 is slice 0, cell 1 slice 3, cell 2 slice 1030 (offset 6 in block 2).
        Assert.Equal(new float[] { 0, 3, 6 }, new[] { 0, 7, 14 }.Select(v => vertices[v].Texture.Z));
        Assert.True(indices.Skip(15).Take(15).All(i => i >= 7 && i < 14));
        // Every vertex, the ones between corners too, samples the texture where it lies in its cell.
        Assert.All(vertices, v => Assert.Equal(v.Position.X - v.Time, v.Texture.X, 5));
        Assert.All(vertices, v => Assert.Equal(v.Position.Y, v.Texture.Y, 5));
    }

    [Fact]
    public void SegmentMeshBuilderGivesEveryGridBlockItsRangeOfIndices()
    {
        var grid = new TileGrid(1300);
        var blocks = new List<SonarPingBlock> { Block(0, 0), Block(5, 1), Block(1030, 2) };

        SegmentMeshBuilder.BuildMesh(blocks, out _, out List<uint> indices, grid);

        // Block 1 has no cells: an empty range, so block 2 still draws its own cell.
        Assert.Equal(new[] { 0, 30, 30, 45 }, grid.GetBlockOffsets());
        Assert.Equal(45, indices.Count);

        SegmentMeshBuilder.BuildMesh(new List<SonarPingBlock> { Block(600, 0) }, out _, out _, grid);
        Assert.Equal(new[] { 0, 0, 15, 15 }, grid.GetBlockOffsets());
    }
}
