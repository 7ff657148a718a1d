/*
 * Builds a flat ribbon mesh along a polyline of points, one four-vertex quad per segment, either
 * all at once or grown frame by frame in a coroutine. Vertex, normal, UV and index lists are kept
 * in parallel and copied into the shared Mesh after every quad, so the mesh is current after each
 * BuildQuad call. Quad k occupies vertices 4k to 4k+3: an index already present is rewritten in
 * place and a new one is appended, which lets the animated path stretch the same quad repeatedly.
 * Quads must be built in index order for that mapping to hold.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MeshBuilder {
	/// <summary>
	/// Parallel per-vertex lists: entry i of vertices, normals and UVs describes the same vertex,
	/// while indices hold triangle corners, three per triangle.
	/// </summary>
	private List<Vector3> m_Vertices = new List<Vector3>();
	private List<Vector3> m_Normals = new List<Vector3>();
	private List<Vector2> m_UVs = new List<Vector2>();
	private List<int> m_Indices = new List<int>();

	public Mesh mesh = new Mesh();

	public List<Vector3> Vertices {
		get {
			return m_Vertices;
		}
	}

	public List<Vector3> Normals {
		get {
			return m_Normals;
		}
	}

	public List<Vector2> UVs {
		get {
			return m_UVs;
		}
	}

	/// <summary>
	/// With animated set, the work goes to a coroutine on parentScript and this returns at once;
	/// otherwise every segment is built immediately at full length. Fewer than two positions give
	/// no segments.
	/// </summary>
	public void BuildPath(List<Vector3> positions, bool animated, MonoBehaviour parentScript) {

		if(animated == true) {
			parentScript.StartCoroutine(BuildPathAnimatedCoroutine(positions));
		}
		else {
			for(int k = 0; k < positions.Count - 1; k++) {
				Vector3 startPoint = positions[k];
				Vector3 endPoint = positions[k+1];
				BuildQuad(k, startPoint, endPoint, 1f, 1f);
			}
		}

	}

	private IEnumerator BuildPathAnimatedCoroutine(List<Vector3> positions) {
		for(int k = 0; k < positions.Count - 1; k++) {
			Vector3 startPoint = positions[k];
			Vector3 endPoint = positions[k+1];
			float distance = Vector3.Distance(startPoint, endPoint);
			// One growth step per 0.25 units plus one, each shown for a frame: a 2-unit segment
			// gives RoundToInt(8)+1 = 9 steps with length coefficients 1/9, 2/9 up to 1. The first
			// step appends quad k and later steps reshape it.
			int numSteps = Mathf.RoundToInt(distance / 0.25f) + 1;

			for(int j = 1; j <= numSteps; j++) {
				float lengthCoeff01 = ((float)j) * 1f / numSteps;

				BuildQuad(k, startPoint, endPoint, 1f, lengthCoeff01);

				yield return null;
			}
		}
		yield return null;
	}

	private void AddTriangle(int index0, int index1, int index2) {
		m_Indices.Add(index0);
		m_Indices.Add(index1);
		m_Indices.Add(index2);
	}

	public void BuildQuad(int quadIndex, Vector3 startPoint, Vector3 endPoint, float width, float lengthCoeff01) {
		Vector3 lineVector = endPoint - startPoint;
		// The segment direction is flattened onto the XZ plane, so the width always lies
		// horizontal; a purely vertical segment flattens to zero, leaving the left and right
		// vertices at the start point.
		Vector3 perpendicularProjected = new Vector3(lineVector.x, 0f, lineVector.z);

		Vector3 vertexRight = startPoint + Quaternion.AngleAxis(-90f, Vector3.up) * perpendicularProjected.normalized * width / 2f;
		Vector3 vertexLeft = startPoint + Quaternion.AngleAxis(90f, Vector3.up) * perpendicularProjected.normalized * width / 2f;

		// The far edge reaches lengthCoeff01 of the segment plus 0.05 units more along it, so
		// neighbouring quads overlap slightly at full length.
		Vector3 vertexRightEnd = vertexRight + lineVector * lengthCoeff01 + lineVector.normalized * 0.05f;
		Vector3 vertexLeftEnd = vertexLeft + lineVector * lengthCoeff01 + lineVector.normalized * 0.05f;

		// An index at or beyond Count/4 is a new quad and gets appended; a smaller one is
		// rewritten, and only its positions change, while UVs, normals and triangles stay.
		if(quadIndex >= m_Vertices.Count / 4) {
			m_Vertices.Add(vertexLeft); // left down
			m_UVs.Add(new Vector2(0f, 0f));
			m_Normals.Add(Vector3.up);
			
			m_Vertices.Add(vertexRight); // right down
			m_UVs.Add(new Vector2(0f, 1f));
			m_Normals.Add(Vector3.up);
			
			m_Vertices.Add(vertexRightEnd); // right up
			m_UVs.Add(new Vector2(1f, 1f));
			m_Normals.Add(Vector3.up);
			
			m_Vertices.Add(vertexLeftEnd); // left up
			m_UVs.Add(new Vector2(1f, 0f));
			m_Normals.Add(Vector3.up);

			int numVertices = Vertices.Count;

			// The first two triangles cover the quad in one winding and the next two repeat them
			// reversed, so the ribbon is visible from both sides.
			AddTriangle(numVertices - 4, numVertices - 3, numVertices - 2);
			AddTriangle(numVertices - 4, numVertices - 2, numVertices - 1);

			AddTriangle(numVertices - 2, numVertices - 3, numVertices - 4);
			AddTriangle(numVertices - 1, numVertices - 2, numVertices - 4);
		}
		else {
			int index = quadIndex * 4;
			m_Vertices[index] = vertexLeft; // left down
			
			m_Vertices[index + 1] = vertexRight; // right down

			m_Vertices[index + 2] = vertexRightEnd; // right up
			
			m_Vertices[index + 3] = vertexLeftEnd; // left up
		}

		UpdateMesh();
	}

	private void UpdateMesh() {
		// Vertices are assigned before triangles so that the new indices refer to vertices the
		// mesh already holds.
		mesh.vertices = m_Vertices.ToArray();
		mesh.triangles = m_Indices.ToArray();

		// Normals and UVs are copied only when their length matches the vertex count, since Unity
		// rejects arrays of another length.
		if(m_Normals.Count == m_Vertices.Count) {
			mesh.normals = m_Normals.ToArray();
		}
		if(m_UVs.Count == m_Vertices.Count) {
			mesh.uv = m_UVs.ToArray();
		}
		
		mesh.RecalculateBounds();
	}
}
