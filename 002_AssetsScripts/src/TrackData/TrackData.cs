/*
 * Turns a short list of control points, each a position with a tangent, into a tube-shaped track
 * mesh. TrackSelector picks a hard-coded point list by level and has Track interpolate it segment
 * by segment, place a ring of points around each interpolated center and stitch the rings into a
 * grid that QuadMesh turns into a Mesh. The interpolated centers are kept so positions and
 * tangents along the track can be read back after the mesh is built.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Geometry;

namespace Assets.Scripts.TrackData {
	// controls everything about a track - its mesh, its initial position-tangent data
	public class Track {
		public Mesh mesh;
		public List<PositionTangent> initialPositionTangents = new List<PositionTangent>();
		public int interpolationsPerSegment = 32;
		/// <summary>
		/// Filled by BuildMeshFromInitialPositionTangentsData and null until then, so the two
		/// accessors below need the build to run first.
		/// </summary>
		public PositionTangent[] interpolatedCenters;
		public float ringRadius = 0.5f;
		public int pointsPerRing = 32;

		public void BuildMeshFromInitialPositionTangentsData() {
			List<Segment> segments = new List<Segment>();
			// Pairs consecutive control points, so N points give N-1 segments; at least two points
			// are needed, or the segments list stays empty and the lookup after the loop fails.
			for (int i = 0; i < initialPositionTangents.Count-1; i++) {
				Segment seg = new Segment ();
				seg.start = initialPositionTangents [i];
				seg.end = initialPositionTangents [i+1];
				segments.Add (seg);
			}
			List<PositionTangent> interpolatedPositionTangents = new List<PositionTangent>();
			for (int i = 0; i < segments.Count; i++) {
				Segment seg = segments [i];
				List<PositionTangent> ls = Segment.InterpolateSegment (seg, interpolationsPerSegment);
				// now trim off the last item
				ls.RemoveAt (ls.Count - 1);
				interpolatedPositionTangents.AddRange (ls);
			}
			interpolatedPositionTangents.Add (segments [segments.Count - 1].end);
			interpolatedPositionTangents.Last ().tangent.Normalize();
			interpolatedCenters = interpolatedPositionTangents.ToArray();
			// now generate rings from these
			List<Ring> rings = new List<Ring>();
			for (int i = 0; i < interpolatedPositionTangents.Count; i ++) {
				rings.Add (Ring.BuildRing (interpolatedPositionTangents [i], ringRadius, pointsPerRing));
			}
			QuadMesh qm = new QuadMesh();
			// Rows are rings in track order and columns are ring points; the width comes from the
			// first ring, so every ring must have the same point count.
			qm.quadMesh = new PositionNormal[rings.Count, rings[0].points.Count];
			for (int i = 0; i < rings.Count; i ++) {
				for (int j = 0; j < rings[0].points.Count; j ++) {
					qm.quadMesh [i, j] = rings [i].points [j];
				}
			}
			mesh = qm.ToMesh ();
		}

		public Vector3[] InterpolatedPositions () {
			return interpolatedCenters.Select (x => x.position).ToArray ();
		}
		public Vector3[] InterpolatedTangents () {
			return interpolatedCenters.Select (x => x.tangent).ToArray ();
		}

	}
	
	public class TrackSelector {
		public Track BuildTrack (int trackIndex) {
			Track ret = GetInitialTrackData (trackIndex);
			ret.BuildMeshFromInitialPositionTangentsData ();
			return ret;
		}

		/// <summary>
		/// Each known level (0, 1, 2) lists a closed loop whose last point repeats the first in
		/// position and tangent; any other level returns an empty list, which BuildTrack cannot
		/// build.
		/// </summary>
		public static Track GetInitialTrackData (int level) {
			Track ret = new Track();
			if (level == 0) {
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (5, 1, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (5, 1, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
			}
			if (level == 1) {
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (5, -1, -2), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (10, 0, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (10, 0, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (5, -1, 4), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
			}
			if (level == 2) {
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 1, -2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 2, 0), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 2, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 1, 4), new Vector3 (5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 2), new Vector3 (-5, 0, 0)));
				ret.initialPositionTangents.Add (new PositionTangent (new Vector3 (0, 0, 0), new Vector3 (5, 0, 0)));
			}
			
			return ret;
		}
		
	}
}
