/*
 * Turns side-scan ping blocks into one triangle list for drawing. Blocks are sorted, and each
 * becomes a cell of 7 vertices and 5 triangles whose indices are shifted by the number of vertices
 * already emitted, so they point into the shared vertex list. Port and starboard each alternate
 * between two cell layouts. The index position where each grid block begins (one without cells
 * included) is recorded and handed to the grid.
 */
using System.Collections.Generic;
using LorroZo.Models;

internal sealed class SegmentMeshBuilder
{
  internal static void BuildMesh(List<SonarPingBlock> blocks, out List<PositionFrame> vertices, out List<uint> indices, TileGrid grid)
  {
    vertices = new List<PositionFrame>();
    indices = new List<uint>();
    bool portFlipped = false;
    bool starboardFlipped = false;
    List<int> blockOffsets = new List<int>();

    List<SonarPingBlock> sorted = new List<SonarPingBlock>(blocks);
    sorted.Sort();
    foreach (SonarPingBlock block in sorted)
    {
      // The sort groups blocks by grid block index. Each grid block up to this one starts here, so
      // the offsets stay one per grid block, and a grid block without cells gets an empty range.
      while (blockOffsets.Count <= grid.GetBlockIndex(block.BlockIndex))
      {
        blockOffsets.Add(indices.Count);
      }

      List<PositionFrame> blockVertices;
      List<uint> blockIndices;
      if (block.Side == ePortStarboard.Port)
      {
        BuildAlternatingMesh(block, out blockVertices, out blockIndices, ref portFlipped, grid);
      }
      else
      {
        BuildAlternatingMesh(block, out blockVertices, out blockIndices, ref starboardFlipped, grid);
      }

      // The second cell adds 7 to every index, so its local index 4 becomes 11.
      uint firstVertex = (uint)vertices.Count;
      foreach (uint index in blockIndices)
      {
        indices.Add(index + firstVertex);
      }
      vertices.AddRange(blockVertices);
    }
    // The final count closes the last range and any empty grid blocks after it, so there is one
    // more offset than grid blocks: grid indices 0, 0, 2 of a 3-block grid give offsets 0, 30, 30,
    // 45.
    do
    {
      blockOffsets.Add(indices.Count);
    }
    while (blockOffsets.Count <= grid.GetBlockCount());
    grid.SetBlockOffsets(blockOffsets);
  }

  internal static void BuildAlternatingMesh(SonarPingBlock block, out List<PositionFrame> vertices, out List<uint> indices, ref bool flipped, TileGrid grid)
  {
    // Both flags start false, so the first block on each side gets the alternate layout, the next
    // one the other layout, and so on.
    if (flipped)
    {
      BuildCellVertices(block, out vertices, out indices, grid);
    }
    else
    {
      BuildAlternateCellVertices(block, out vertices, out indices, grid);
    }
    flipped = !flipped;
  }

  /// <summary>
  /// Places three points on the path from bottomLeft to topRight and four on the path from
  /// bottomRight to topLeft, then fans five triangles between the two paths; starboard lists each
  /// triangle in reverse order, which flips its winding.
  /// </summary>
  internal static void BuildCellVertices(SonarPingBlock block, out List<PositionFrame> vertices, out List<uint> indices, TileGrid grid)
  {
    PositionFrame bottomLeft = block.GetBottomLeft();
    PositionFrame topRight = block.GetTopRight();
    PositionFrame bottomRight = block.GetBottomRight();
    PositionFrame topLeft = block.GetTopLeft();

    vertices = new List<PositionFrame>
    {
      ToGridFrame(bottomLeft, grid),
      ToGridFrame(bottomLeft.Interpolate(topRight, 0.5f), grid),
      ToGridFrame(topRight, grid),
      ToGridFrame(bottomRight, grid),
      ToGridFrame(bottomRight.Interpolate(topLeft, 0.25f), grid),
      ToGridFrame(bottomRight.Interpolate(topLeft, 0.75f), grid),
      ToGridFrame(topLeft, grid)
    };

    if (block.Side == ePortStarboard.Port)
    {
      indices = new List<uint> { 0, 3, 4, 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6 };
    }
    else
    {
      indices = new List<uint> { 4, 3, 0, 1, 4, 0, 5, 4, 1, 2, 5, 1, 6, 5, 2 };
    }
  }

  /// <summary>
  /// Mirror of BuildCellVertices: four points on the bottomLeft to topRight path and three on the
  /// other path.
  /// </summary>
  internal static void BuildAlternateCellVertices(SonarPingBlock block, out List<PositionFrame> vertices, out List<uint> indices, TileGrid grid)
  {
    PositionFrame bottomLeft = block.GetBottomLeft();
    PositionFrame topRight = block.GetTopRight();
    PositionFrame bottomRight = block.GetBottomRight();
    PositionFrame topLeft = block.GetTopLeft();

    vertices = new List<PositionFrame>
    {
      ToGridFrame(bottomLeft, grid),
      ToGridFrame(bottomLeft.Interpolate(topRight, 0.25f), grid),
      ToGridFrame(bottomLeft.Interpolate(topRight, 0.75f), grid),
      ToGridFrame(topRight, grid),
      ToGridFrame(bottomRight, grid),
      ToGridFrame(bottomRight.Interpolate(topLeft, 0.5f), grid),
      ToGridFrame(topLeft, grid)
    };

    if (block.Side == ePortStarboard.Port)
    {
      indices = new List<uint> { 0, 4, 1, 1, 4, 5, 1, 5, 2, 2, 5, 6, 2, 6, 3 };
    }
    else
    {
      indices = new List<uint> { 1, 4, 0, 5, 4, 1, 2, 5, 1, 6, 5, 2, 3, 6, 2 };
    }
  }

  /// <summary>
  /// Copies the frame unchanged except for Texture.Z, which is replaced by the grid's in-block
  /// offset.
  /// </summary>
  private static PositionFrame ToGridFrame(PositionFrame frame, TileGrid grid)
  {
    return new PositionFrame(
      frame.Position.X, frame.Position.Y, frame.Position.Z,
      frame.Texture.X, frame.Texture.Y, grid.GetOffsetInBlock(frame.Texture.Z),
      frame.Time,
      frame.Ranges.X, frame.Ranges.Y);
  }
}
