/*
 * Joins ping blocks into one mesh: each block gives four corner vertices and six block-local
 * indices, which are shifted by the number of vertices already gathered before being appended.
 */
using System.Collections.Generic;

internal sealed class QuadMeshBuilder
{
    internal static void BuildQuads(IEnumerable<SonarPingBlock> blocks, out List<PositionFrame> vertices, out List<uint> indices)
    {
        vertices = new List<PositionFrame>();
        indices = new List<uint>();
        // Empty input yields two empty lists.
        foreach (var block in blocks)
        {
            List<PositionFrame> blockVertices;
            List<uint> blockIndices;
            BuildQuad(block, out blockVertices, out blockIndices);
            foreach (var i in blockIndices)
            {
                // The offset is read before this block's vertices are added, so for the second
                // block index 2 becomes 6.
                indices.Add((i + (uint)vertices.Count));
            }

            vertices.AddRange(blockVertices);
        }
    }

    internal static void BuildQuad(SonarPingBlock quad, out List<PositionFrame> vertices, out List<uint> indices)
    {
        // first define the vertices.
        vertices = new List<PositionFrame>
        {
            quad.GetTopLeft(),
            quad.GetTopRight(),
            quad.GetBottomLeft(),
            quad.GetBottomRight()
        };

        // then the indices.
        indices = new List<uint>
        {
            0, 1, 2,
            0, 2, 3
        };
    }
}
