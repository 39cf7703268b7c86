/*
 * Builds a filled disc as a triangle fan. It puts a centre vertex first, then resolution rim
 * vertices at radius size, and joins the centre to each neighbouring pair of rim vertices.
 */
using System;
using System.Collections.Generic;

internal sealed class CircleMeshBuilder
{
    public CircleMeshBuilder()
    {
    }

    internal static void BuildCircleMesh(out List<QuadVertex> vertices, out List<uint> indices, float size, uint resolution)
    {
        // initialize vertex nd index buffers
        vertices = new List<QuadVertex>();
        indices = new List<uint>();
        // section of circle per vertex
        double phi = 2 * Math.PI / resolution;

        // Create Vertices
        // first position is at the center
        vertices.Add(new QuadVertex(0, 0));
        // Then the rest for the circle.
        for (int i = 0; i < resolution; i++)
        {
            vertices.Add(new QuadVertex((float)(Math.Cos(phi * i) * size), (float)(Math.Sin(phi * i) * size)));
        }

        // Create faces
        // First for the first face from start to first vertex.
        indices.Add(0);
        indices.Add(1);
        indices.Add((uint)vertices.Count - 1);

        // create the faces for the remaining ones
        for (int j = vertices.Count - 1; j > 1; j--)
        {
            indices.Add(0);
            indices.Add((uint)j);
            indices.Add((uint)j - 1);
        }
    }
}
