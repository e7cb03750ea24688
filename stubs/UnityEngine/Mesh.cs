// A stand-in for the Unity engine's mesh, which these machines lack: the arrays a renderer is handed.
namespace UnityEngine {
	public class Mesh {
		public Vector3[] vertices;
		public Vector3[] normals;
		public int[] triangles;
	}
}
