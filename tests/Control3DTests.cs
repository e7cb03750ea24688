/*
 * Checks the Control3D controllers by flying a body of unit mass in 0.02 s frames, the same
 * integration Ship.Update uses: force times the frame is added to velocity, then velocity times
 * the frame to position. Position, velocity and rotation controls must reach their targets, and
 * the path guidance must hold a loop and step between its points. The geometry and angle helpers
 * are checked on small worked cases.
 */
using System;
using Control3D;
using UnityEngine;
using Xunit;

public class Control3DTests {
	const float frame = 0.02f;

	static void Near(Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 0.0001f, $"({actual.x}, {actual.y}, {actual.z})");
	}

	[Fact]
	public void Position3DrivesABodyToA3DTarget() {
		Vector3 target = new Vector3(3, -4, 2);
		// Runs once with the sideways brake and once without, each on a fresh control from rest at
		// the origin; both must end within 0.05 of the target after 500 frames, 10 s.
		foreach (bool brake in new[] { true, false }) {
			Position3 control = new Position3();
			Vector3 position = new Vector3(), velocity = new Vector3();
			for (int i = 0; i < 500; i++) {
				Vector3 force = brake ? control.Update(position, target, frame) : control.UpdateNoOrthogonalBrake(position, target, frame);
				velocity += force * frame;
				position += velocity * frame;
			}
			Assert.True((position - target).magnitude < 0.05f);
		}
	}

	// The body starts drifting sideways to the line towards its target.
	static float SidewaysSpeedAfter(Func<Position3, Vector3, Vector3, Vector3> update) {
		Position3 control = new Position3();
		Vector3 target = new Vector3(10, 0, 0);
		// The target lies along x while the starting velocity is 2 along y, so all the starting
		// motion is across the line to the target; the y speed left after 20 frames, 0.4 s, shows
		// how much drift was taken out.
		Vector3 position = new Vector3(), velocity = new Vector3(0, 2, 0);
		for (int i = 0; i < 20; i++) {
			velocity += update(control, position, target) * frame;
			position += velocity * frame;
		}
		return Math.Abs(velocity.y);
	}

	[Fact]
	public void Position3UpdateBrakesSidewaysDrift() {
		float braked = SidewaysSpeedAfter((c, p, t) => c.Update(p, t, frame));
		float unbraked = SidewaysSpeedAfter((c, p, t) => c.UpdateNoOrthogonalBrake(p, t, frame));
		// Only the order is asked: Update must leave less sideways speed than
		// UpdateNoOrthogonalBrake, with no bound on either.
		Assert.True(braked < unbraked);
	}

	[Fact]
	public void Position3SettingsLimitItsForce() {
		Position3 control = new Position3();
		control.MaxForce = 2;
		// The target is 100 away, and the force expected is the cap itself, 2 along x.
		Vector3 force = control.UpdateNoOrthogonalBrake(new Vector3(), new Vector3(100, 0, 0), frame);
		Assert.Equal(2, force.x, 0.001);
	}

	[Fact]
	public void DecomposeToProjectionsSplitsAlongAndAcrossABasis() {
		Vector3 along = new Vector3(), across = new Vector3();
		// Split on (2, 0, 0), the vector (3, 4, 0) gives (3, 0, 0) along and (0, 4, 0) across, so
		// the basis length does not scale the result.
		Position3.DecomposeToProjections(new Vector3(3, 4, 0), new Vector3(2, 0, 0), ref along, ref across);
		Near(new Vector3(3, 0, 0), along);
		Near(new Vector3(0, 4, 0), across);

		// With a zero-length basis both vectors passed in must come back as they were: (7, 7, 7),
		// and the (0, 4, 0) left in across by the call above.
		Vector3 kept = new Vector3(7, 7, 7);
		Position3.DecomposeToProjections(new Vector3(3, 4, 0), new Vector3(), ref kept, ref across);
		Near(new Vector3(7, 7, 7), kept);
		Near(new Vector3(0, 4, 0), across);
	}

	[Fact]
	public void Velocity3BringsABodyToA3DVelocity() {
		Velocity3 control = new Velocity3();
		control.MaxForce = 3;
		Vector3 target = new Vector3(1, -2, 0.5f), velocity = new Vector3();
		// From rest the first force is expected to be (3, -3, 3): each component capped at
		// MaxForce 3 with the sign of the target's component, not the target direction scaled to
		// length 3.
		Vector3 first = control.Update(velocity, target, frame);
		Near(new Vector3(3, -3, 3), first);
		for (int i = 0; i < 100; i++) {
			velocity += control.Update(velocity, target, frame) * frame;
		}
		Assert.True((velocity - target).magnitude < 0.01f);
	}

	[Fact]
	public void Rotation3TurnsTowardsTheTargetRotation() {
		float half = (float)Math.Sqrt(0.5);
		Quaternion identity = new Quaternion { w = 1 };
		Quaternion quarterTurnAboutZ = new Quaternion { z = half, w = half };
		Vector3 torque = new Rotation3().Update(identity, quarterTurnAboutZ, frame);
		// Turning from identity to the quarter turn, z = w = sqrt(0.5), must give torque about +z
		// alone; the reverse turn must give it about -z.
		Assert.True(torque.z > 0);
		Assert.Equal(0, torque.x, 0.001);
		Assert.Equal(0, torque.y, 0.001);
		Assert.True(new Rotation3().Update(quarterTurnAboutZ, identity, frame).z < 0);
	}

	[Fact]
	public void PathGuidanceKeepsABodyOnALoopAtItsSpeed() {
		// A circle of radius 2 round the origin, in the x-y plane.
		int count = 32;
		PathGuidance guidance = new PathGuidance();
		guidance.pathPositions = new Vector3[count];
		guidance.pathTangents = new Vector3[count];
		for (int i = 0; i < count; i++) {
			double angle = 2 * Math.PI * i / count;
			guidance.pathPositions[i] = new Vector3(2 * (float)Math.Cos(angle), 2 * (float)Math.Sin(angle), 0);
			// Each tangent, (-sin, cos, 0), is at right angles to its radius, so the loop runs
			// anticlockwise seen from +z.
			guidance.pathTangents[i] = new Vector3(-(float)Math.Sin(angle), (float)Math.Cos(angle), 0);
		}
		Vector3 position = guidance.pathPositions[0], velocity = new Vector3();
		// 2000 frames are 40 s at speed 1, about three laps of the circumference 4π ≈ 12.6; every
		// frame the body must stay within 0.1 of radius 2.
		for (int i = 0; i < 2000; i++) {
			velocity += guidance.Update(position, velocity, 1, frame) * frame;
			position += velocity * frame;
			Assert.True(Math.Abs(position.magnitude - 2) < 0.1f);
		}
		Assert.Equal(1, velocity.magnitude, 0.05);
	}

	[Fact]
	public void PathGuidanceStepsRoundItsPointsBothWays() {
		// A unit square, each tangent pointing along the side that leaves its point.
		PathGuidance guidance = new PathGuidance();
		guidance.pathPositions = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) };
		guidance.pathTangents = new[] { new Vector3(1, 0, 0), new Vector3(0, 1, 0), new Vector3(-1, 0, 0), new Vector3(0, -1, 0) };
		// The target it pulls towards is the foot on the line of the current segment.
		Vector3 FootFrom(float x, float y) {
			// Every call goes to the same guidance, which keeps the segment it reached, so the
			// checks below must stay in this order.
			guidance.Update(new Vector3(x, y, 0), new Vector3(), 1, frame);
			return guidance.positionTowardsPath.target;
		}
		Near(new Vector3(0.5f, 0, 0), FootFrom(0.5f, -0.2f));
		Near(new Vector3(1, 0.5f, 0), FootFrom(1.2f, 0.5f));
		Near(new Vector3(0.5f, 1, 0), FootFrom(0.5f, 1.2f));
		// Past the last point the segment runs from it back to point 0, then on round the loop.
		Near(new Vector3(0, 0.5f, 0), FootFrom(-0.2f, 0.5f));
		// The same point as the first check, now reached after the left side, so the guidance has
		// wrapped past point 0 onto its first segment again.
		Near(new Vector3(0.5f, 0, 0), FootFrom(0.5f, -0.2f));
		// Behind point 0 it steps back onto the segment from the last point.
		Near(new Vector3(0, -0.1f, 0), FootFrom(-0.2f, -0.1f));
	}

	[Fact]
	public void PathGuidanceGeometry() {
		Near(new Vector3(1, 0, 0), PathGuidance.PointLine(new Vector3(1, 5, 0), new Vector3(), new Vector3(2, 0, 0)));
		// The line from the origin along (0, 0, 2) meets the plane z = 3 at (0, 0, 3); neither
		// direction here is of unit length.
		Near(new Vector3(0, 0, 3), PathGuidance.LinePlane(new Vector3(), new Vector3(0, 0, 2), new Vector3(4, 4, 3), new Vector3(0, 0, 1)));
		PathGuidance guidance = new PathGuidance();
		Vector3 normal = new Vector3(1, 0, 0);
		Assert.True(guidance.PointIsOnNormalsSideOfPlane(new Vector3(), normal, new Vector3(1, 5, 0)));
		Assert.True(guidance.PointIsOnNormalsSideOfPlane(new Vector3(), normal, new Vector3(0, 5, 0)));
		Assert.False(guidance.PointIsOnNormalsSideOfPlane(new Vector3(), normal, new Vector3(-1, 5, 0)));
	}

	[Fact]
	public void YawPitchRollConvertsAndCombines() {
		YawPitchRoll degrees = new YawPitchRoll(180, 90, -45);
		YawPitchRoll radians = YawPitchRoll.DegreesToRadians(degrees);
		Assert.Equal(Math.PI, radians.Yaw, 0.0001);
		Assert.Equal(-45, YawPitchRoll.RadiansToDegrees(radians).Roll, 0.001);

		float half = (float)Math.Sqrt(0.5);
		YawPitchRoll aboutY = YawPitchRoll.QuaternionToYawPitchRoll(new Quaternion { y = half, w = half });
		YawPitchRoll aboutX = YawPitchRoll.QuaternionToYawPitchRoll(new Quaternion { x = half, w = half });
		YawPitchRoll aboutZ = YawPitchRoll.QuaternionToYawPitchRoll(new Quaternion { z = half, w = half });
		// The quarter turns fix the naming: about y is yaw, about x is pitch, about z is roll,
		// each π/2.
		Assert.Equal(Math.PI / 2, aboutY.Yaw, 0.001);
		Assert.Equal(Math.PI / 2, aboutX.Pitch, 0.001);
		Assert.Equal(Math.PI / 2, aboutZ.Roll, 0.001);

		YawPitchRoll combined = (degrees * 2 + degrees) / 3;
		Assert.Equal(90, combined.Pitch, 0.001);
	}
}
