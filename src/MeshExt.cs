/*
 * Ear-clips the mesh's vertex list, read in order as one polygon outline in XY, into triangles
 * that replace the mesh's triangles; MathExt supplies the turn and inside tests.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshExt
{
	public static void Triangulate(this Mesh self)
	{
		List<Vector3> vertices = new List<Vector3>(self.vertices);
		// Maps each remaining vertex position back to its original index, since removals shift
		// positions.
		List<int> indices = new List<int>();
		List<int> buffer = new List<int>();
		
		for (int i = 0; i < vertices.Count; i++) {
			indices.Add(i);
		}
		
		int count = 0;
		int v = 0;
		
		for (; vertices.Count >= 3; v++)
		{
			count++;
			
			if (count > 10000) {
				Debug.LogError("Infinite loop detected.");
				break;
			}
			
			if (v >= vertices.Count) {
				v = 0;
			}
			
			int v1 = (v + 1) % vertices.Count;
			int v2 = (v + 2) % vertices.Count;

			// Check counter clockwise direction
			float r1 = Mathf.Atan2(vertices[v1].y - vertices[v].y, vertices[v1].x - vertices[v].x);
			float r2 = Mathf.Atan2(vertices[v2].y - vertices[v1].y, vertices[v2].x - vertices[v1].x);

			// A positive turn is skipped; e.g. (0,0),(0,1),(1,1) turns by −π/2 and is clipped.
			if (MathExt.WrapPI(r2 - r1) > 0f) {
				continue;
			}
			
			bool hasPointInside = false;

			// Check if one vertice is inside replaced triangle
			for (int j = 0; j < vertices.Count; j++)
			{
				if (j == v || j == v1 || j == v2) {
					continue;
				}

				if (MathExt.IsPointInsideTriangle(vertices[j], vertices[v], vertices[v1], vertices[v2])) {
					hasPointInside = true;
				}
			}
			
			if (!hasPointInside)
			{
				buffer.Add(indices[v]);
				buffer.Add(indices[v1]);
				buffer.Add(indices[v2]);
				
				vertices.RemoveAt(v1);
				indices.RemoveAt(v1);
				
				// Retries the same start vertex against its new neighbours.
				v--;
			}
		}
		
		self.triangles = buffer.ToArray();
	}
}
