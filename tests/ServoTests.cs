/*
 * Checks the one-dimensional servos with the same unit-mass integration as the 3D tests: force
 * times 0.02 s into velocity, velocity times 0.02 s into position. PositionServo must arrive,
 * accelerate or brake by the side of its curve, and respect its cap; VelocityServo and
 * RotationServo must reach their targets, the latter the short way across 0 degrees.
 */
using Servo;
using Xunit;

public class ServoTests {
	// Pushes a body of unit mass with the servo's force for the given number of frames.
	static double Fly(PositionServo servo, double position, double target, int frames) {
		double velocity = 0;
		for (int i = 0; i < frames; i++) {
			velocity += servo.Force(position, target, 0.02) * 0.02;
			position += velocity * 0.02;
		}
		return position;
	}

	[Fact]
	public void PositionServoBringsAPositionToItsTarget() {
		// 500 frames, 10 s, to cover 10 from rest, ending within 0.05.
		Assert.Equal(10, Fly(new PositionServo(), 0, 10, 500), 0.05);
	}

	[Fact]
	public void PositionServoAcceleratesThenBrakesOnItsCurve() {
		// Short of the target, at rest: accelerate towards it; closing in fast: brake.
		Assert.True(PositionServo.Acceleration(-1, 0, 1000) > 0);
		Assert.True(PositionServo.Acceleration(-1, 100, 1000) < 0);
		Assert.True(PositionServo.Acceleration(1, 0, 1000) < 0);
		Assert.True(PositionServo.Acceleration(1, -100, 1000) > 0);
	}

	[Fact]
	public void PositionServoClampsAtMaxForce() {
		PositionServo servo = new PositionServo();
		servo.maxForce = 5;
		// Far from the target the force is the cap, with the sign that points towards the target.
		Assert.Equal(5, servo.Force(-100, 0, 0.02));
		Assert.Equal(-5, servo.Force(100, 0, 0.02));
	}

	[Fact]
	public void VelocityServoReachesItsTargetVelocity() {
		VelocityServo servo = new VelocityServo();
		double velocity = 0;
		for (int i = 0; i < 100; i++) {
			double force = servo.Force(velocity, 2, 0.02);
			Assert.True(System.Math.Abs(force) <= servo.accelerationServo.maxForce);
			velocity += force * 0.02;
		}
		Assert.Equal(2, velocity, 0.001);
	}

	[Fact]
	public void VelocityServoGivesNoForceOnceAtItsTarget() {
		VelocityServo servo = new VelocityServo();
		// With a frame of 1 s a velocity gap of 1 takes a force of 1; no gap takes none.
		Assert.Equal(1, servo.Force(0, 1, 1));
		Assert.Equal(0, servo.Force(1, 1, 1));
	}

	[Fact]
	public void RotationServoTurnsTheShortWayToItsTarget() {
		RotationServo servo = new RotationServo();
		double angle = 350, velocity = 0;
		for (int i = 0; i < 500; i++) {
			velocity += servo.Force(angle, 10, 0.02) * 0.02;
			angle += velocity * 0.02;
			// From 350 to 10 the short way is up through 360, so the angle never drops below 349
			// and ends at 370, the same heading as 10.
			Assert.True(angle > 349);
		}
		Assert.Equal(370, angle, 0.1);
	}

	[Fact]
	public void RotationServoWrapsRoundZero() {
		Assert.True(new RotationServo().Force(350, 10, 0.02) > 0);
		Assert.True(new RotationServo().Force(10, 350, 0.02) < 0);
	}
}
