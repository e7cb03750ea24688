// A stand-in for the Unity engine's mesh, which these machines lack.
namespace UnityEngine {
	public class Mesh {
	}
}
