using UnityEngine;
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Geometry {
	public class PositionTangent {
		public Vector3 position;
		public Vector3 tangent;

		public PositionTangent (Vector3 position, Vector3 tangent) {
			this.position = position;
			this.tangent = tangent;
		}
	}

	public class PositionNormal {
		public Vector3 position;
		public Vector3 normal;
	}

	public class Segment {
		public PositionTangent start;
		public PositionTangent end;

		/// <summary>
		/// count points from start to end, both included, on the cubic Hermite curve of the two
		/// positions and tangents; each tangent is the curve's direction there, normalized.
		/// </summary>
		public static List<PositionTangent> InterpolateSegment (Segment seg, int count) {
			List<PositionTangent> ret = new List<PositionTangent>();
			for (int i = 0; i < count; i++) {
				float t = (float)i / (count - 1);
				float t2 = t * t;
				float t3 = t2 * t;
				Vector3 position = (2 * t3 - 3 * t2 + 1) * seg.start.position + (t3 - 2 * t2 + t) * seg.start.tangent
					+ (-2 * t3 + 3 * t2) * seg.end.position + (t3 - t2) * seg.end.tangent;
				Vector3 tangent = (6 * t2 - 6 * t) * seg.start.position + (3 * t2 - 4 * t + 1) * seg.start.tangent
					+ (-6 * t2 + 6 * t) * seg.end.position + (3 * t2 - 2 * t) * seg.end.tangent;
				ret.Add (new PositionTangent (position, tangent.normalized));
			}
			return ret;
		}
	}

	public class Ring {
		public List<PositionNormal> points = new List<PositionNormal>();

		/// <summary>
		/// pointsPerRing points round the centre in the plane normal to its tangent; the last
		/// repeats the first so that the tube closes. Normals point out along the radius.
		/// </summary>
		public static Ring BuildRing (PositionTangent centre, float radius, int pointsPerRing) {
			Vector3 forward = centre.tangent.normalized;
			Vector3 reference = Math.Abs (forward.y) < 0.9f ? new Vector3 (0, 1, 0) : new Vector3 (1, 0, 0);
			Vector3 side = Vector3.Cross (forward, reference).normalized;
			Vector3 up = Vector3.Cross (side, forward);
			Ring ret = new Ring ();
			for (int i = 0; i < pointsPerRing; i++) {
				double angle = 2 * Math.PI * i / (pointsPerRing - 1);
				PositionNormal point = new PositionNormal ();
				point.normal = (float)Math.Cos (angle) * side + (float)Math.Sin (angle) * up;
				point.position = centre.position + radius * point.normal;
				ret.points.Add (point);
			}
			return ret;
		}
	}

	public class QuadMesh {
		public PositionNormal[,] quadMesh;

		/// <summary>
		/// Vertices and normals are the grid row by row; each quad between neighbouring rows and
		/// columns gives two triangles.
		/// </summary>
		public Mesh ToMesh () {
			int rows = quadMesh.GetLength (0);
			int columns = quadMesh.GetLength (1);
			Mesh mesh = new Mesh ();
			mesh.vertices = new Vector3[rows * columns];
			mesh.normals = new Vector3[rows * columns];
			for (int i = 0; i < rows; i++) {
				for (int j = 0; j < columns; j++) {
					mesh.vertices [i * columns + j] = quadMesh [i, j].position;
					mesh.normals [i * columns + j] = quadMesh [i, j].normal;
				}
			}
			List<int> triangles = new List<int>();
			for (int i = 0; i < rows - 1; i++) {
				for (int j = 0; j < columns - 1; j++) {
					int corner = i * columns + j;
					triangles.AddRange (new[] { corner, corner + columns, corner + 1 });
					triangles.AddRange (new[] { corner + 1, corner + columns, corner + columns + 1 });
				}
			}
			mesh.triangles = triangles.ToArray ();
			return mesh;
		}
	}
}
