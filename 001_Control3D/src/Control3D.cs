using UnityEngine;

namespace Control3D
{
	/// <summary>
	/// This allows the robot to follow a path.
	/// 
	/// Summary:
	/// Imagine a "guidewire" for the robot to follow along.
	/// </summary>
	public class PathGuidance
	{
		// Note: All path points contain a position, and a direction (tangent)
		public Vector3[] pathPositions; // positions along the line the robot wishes to travel along, at the bare minimum there should be 2, which will act as a single line to follow
		public Vector3[] pathTangents; // direction the path is heading (doesn't have to be normalized)
		public Position3 positionTowardsPath = new Position3();
		public Velocity3 velocityAlongPath = new Velocity3();
		
		private int currentForwardsPathPointIndex = 1; // upcoming index
		private int currentRearPathPointIndex = 0; // previous index, used for finding which line we're on, and as a sweet spot for line guidance (position towards path)
		
		/// <summary>
		/// Needs at least 2 points, with pathTangents at least as long as pathPositions, or
		/// indexing throws. Returns the sum of the pull towards the line and the along-path
		/// velocity correction.
		/// </summary>
		public Vector3 Update(Vector3 currentPosition, Vector3 currentVelocity, float targetVelocityAlongPath, float elapsedTime)
		{
			// The forward point's plane has its tangent as normal; once the position reaches that
			// side (angle up to 90 degrees counts), the segment advances one point, wrapping to
			// index 0 after the last point.
			if(PointIsOnNormalsSideOfPlane(pathPositions[currentForwardsPathPointIndex], pathTangents[currentForwardsPathPointIndex], currentPosition)) // if we are on the "normals" side of the plane
			{
				currentForwardsPathPointIndex++;
				currentRearPathPointIndex = currentForwardsPathPointIndex - 1;
				
				// In case we've gone out-of bounds, loop around
				if(currentForwardsPathPointIndex >= pathPositions.Length)
				{
					currentForwardsPathPointIndex = 0;
				}
				if(currentRearPathPointIndex >= pathPositions.Length)
				{
					currentRearPathPointIndex = 0;
				}
			}
			// Being behind the rear point's plane steps the segment back one point; the rear index
			// wraps to the last point, so a path of N points also loops backwards.
			if(!PointIsOnNormalsSideOfPlane(pathPositions[currentRearPathPointIndex], pathTangents[currentRearPathPointIndex], currentPosition))
			{
				currentForwardsPathPointIndex--;
				currentRearPathPointIndex = currentForwardsPathPointIndex - 1;
				
				// In case we've gone out-of bounds, loop around
				if(currentForwardsPathPointIndex < 0)
				{
					currentForwardsPathPointIndex = pathPositions.Length - 1;
					currentRearPathPointIndex = currentForwardsPathPointIndex - 1;
				}
				if(currentRearPathPointIndex < 0)
				{
					currentRearPathPointIndex = pathPositions.Length - 1;
				}
			}
			
			// Foot of the perpendicular from the current position onto the infinite line through
			// the rear and forward points; it is not clamped to the segment.
			Vector3 whereWeShouldBe = PointLine (currentPosition, pathPositions[currentRearPathPointIndex], pathPositions[currentForwardsPathPointIndex]);
			
			// This pulls only towards the line; speed along the path comes from velocityAlongPath
			// below.
			Vector3 positionTowardsPathPower = positionTowardsPath.UpdateNoOrthogonalBrake(currentPosition, whereWeShouldBe, elapsedTime);
			
			// The target velocity uses the rear point's tangent unnormalized, so a tangent of
			// length 2 doubles the requested speed.
			Vector3 velocityAlongPathPower = velocityAlongPath.Update(
				currentVelocity, 
				pathTangents[currentRearPathPointIndex] * targetVelocityAlongPath,
				elapsedTime);
			
			return positionTowardsPathPower + velocityAlongPathPower;
		}
		
		/// <summary>
		/// Sets only the position-towards-path servos; velocityAlongPath keeps its own settings.
		/// </summary>
		public float AccelerationSlope
		{
			set
			{
				positionTowardsPath.AccelerationSlope = value;
			}
		}
		public float MaxForce
		{
			set
			{
				positionTowardsPath.MaxForce = value;
			}
		}
		
		public bool PointIsOnNormalsSideOfPlane(Vector3 pointOnPlane, Vector3 normalToPlane, Vector3 testPoint)
		{
			Vector3 testVector = testPoint - pointOnPlane;
			// Vector3.Angle returns 0..180 degrees, so 90 or less means a dot product of zero or
			// more, and a point exactly on the plane counts as past it.
			float angle = Vector3.Angle(normalToPlane, testVector);
			if(angle <= 90.0f)
			{
				return true;
			}
			return false;
		}
		public static Vector3 PointLine (Vector3 point, Vector3 pointOnLine1, Vector3 pointOnLine2)
		{
			// The plane through point, normal to the line, cuts the line at the nearest point. For
			// a line from (0,0,0) to (2,0,0) and point (1,5,0) the result is (1,0,0).
			return LinePlane (pointOnLine1, pointOnLine2 - pointOnLine1, point, pointOnLine2 - pointOnLine1 );
		}
		
		/// <summary>
		/// Returns lineStart + lineDirection * (n·(plane - start)) / (n·direction), the line's
		/// crossing with the plane.
		/// </summary>
		public static Vector3 LinePlane (Vector3 pointOnLine, Vector3 lineDirection, Vector3 pointOnPlane, Vector3 normalToPlane)
		{
			Vector3 t;
			Vector3 planePoint = pointOnPlane;
			Vector3 lineStart = pointOnLine;
			Vector3 lineEnd = lineStart + lineDirection;
			float dot;
			
			Vector3 EndMinusStart = planePoint - lineStart;
			dot = Vector3.Dot (normalToPlane, EndMinusStart);
			EndMinusStart = lineEnd - lineStart;
			float dot2 = Vector3.Dot (normalToPlane, EndMinusStart);
			
			// dot2 is zero when the line lies in the plane, including a zero direction; the result
			// is then infinite or NaN.
			float fraction2 = dot / dot2;
			t = lineDirection * fraction2;
			t = lineStart + t;
			
			return t;
		}
	}
	
	/// <summary>
	/// This jams a fast-acting servo in the current position facing the target position as fast as possible.
	/// </summary>
	public class Position3
	{
		public Servo.PositionServo positionBasis = new Servo.PositionServo();
		public Servo.PositionServo positionOrthogonal = new Servo.PositionServo();
		
		public Vector3 target = new Vector3();
		public Vector3 currentPosition = new Vector3();
		public Vector3 outPower = new Vector3();
		
		public Vector3 Update(Vector3 inCurrentPosition, Vector3 inTargetPosition, float elapsedTime)
		{
			Vector3 currentVelocity = new Vector3();
			
			// Velocity is the change in position since the previous call. The first call compares
			// against the zero vector, and an elapsedTime of 0 gives infinity or NaN.
			currentVelocity = (inCurrentPosition - currentPosition) / elapsedTime;
			target = inTargetPosition;
			currentPosition = inCurrentPosition;

			float distance = (inTargetPosition - inCurrentPosition).magnitude;
			Vector3 basisPower = new Vector3();
			Vector3 orthogonalPower = new Vector3();
			
			// The error is the negated distance with setpoint 0, so the servo drives a positive
			// magnitude that basisPower then aims at the target.
			float posPower = (float) positionBasis.Force((- distance), 0, elapsedTime);
			if(float.IsNaN(posPower)) posPower = 0;
			
			basisPower = (inTargetPosition - inCurrentPosition);
			// At the target the direction is zero, so basisPower is zero and not NaN.
			basisPower.Normalize();
			basisPower *= posPower;
			
			Vector3 AcceptAlongOutputStorage = new Vector3();
			
			// When basisPower is zero this leaves orthogonalPower at zero, so no sideways brake is
			// applied.
			DecomposeToProjections(currentVelocity, basisPower, ref AcceptAlongOutputStorage, ref orthogonalPower);
			
			// Sideways speed times elapsedTime is the sideways distance covered this step, used as
			// the error for the braking servo.
			float orderOfMagnitude = orthogonalPower.magnitude * elapsedTime;
			
			float posOrthoPower = (float) positionOrthogonal.Force((- orderOfMagnitude), 0, elapsedTime);
			
			// The brake points against the sideways part of the velocity.
			Vector3 orthoPower = - orthogonalPower; // negative the orthogonal power to decelerate the orthogonal
			
			if(orthoPower.magnitude > 0.0f) orthoPower.Normalize(); // just normalize this, we have our power comming from the servo
			
			orthoPower *= posOrthoPower;
			
			outPower = basisPower + orthoPower;
			
			// Any NaN component zeroes the whole output, so the caller never gets NaN.
			if(float.IsNaN(outPower.x)||float.IsNaN(outPower.y)||float.IsNaN(outPower.z))
			{
				outPower = new Vector3();
			}
			return outPower;
		}
		
		/// <summary>
		/// Same as Update but with no sideways braking. It still records currentPosition, so
		/// switching between the two keeps the velocity estimate continuous.
		/// </summary>
		public Vector3 UpdateNoOrthogonalBrake(Vector3 inCurrentPosition, Vector3 inTargetPosition, float elapsedTime)
		{
			Vector3 currentVelocity = new Vector3();
			
			currentVelocity = (inCurrentPosition - currentPosition) / elapsedTime;
			target = inTargetPosition;
			currentPosition = inCurrentPosition;
			
			float distance = (inTargetPosition - inCurrentPosition).magnitude;
			
			float posPower = (float) positionBasis.Force((- distance), 0, elapsedTime);
			if(float.IsNaN(posPower)) posPower = 0;
			
			Vector3 basisPower = (inTargetPosition - inCurrentPosition);
			basisPower.Normalize();
			basisPower *= posPower;
			
			outPower = basisPower;
			
			if(float.IsNaN(outPower.x)||float.IsNaN(outPower.y)||float.IsNaN(outPower.z))
			{
				outPower = new Vector3();
			}
			
			return outPower;
		}
		
		/// <summary>
		/// On a zero basis the ref outputs keep the values passed in. Otherwise OutAlongBasis +
		/// OutOrthogonal equals DecomposeMe.
		/// </summary>
		public static void DecomposeToProjections(Vector3 DecomposeMe, Vector3 BasisVector, ref Vector3 OutAlongBasis, ref Vector3 OutOrthogonal)
		{
			float BasisVectorMagnitude = BasisVector.magnitude;
			if(BasisVectorMagnitude == 0.0f)
			{
				; // Do nothing
			}
			else
			{
				float fraction = Vector3.Dot (DecomposeMe, BasisVector) / (BasisVectorMagnitude * BasisVectorMagnitude);
				OutAlongBasis = BasisVector * fraction;
				OutOrthogonal = DecomposeMe - OutAlongBasis;
			}
		}
		
		public float AccelerationSlope
		{
			set
			{
				positionBasis.accelerationSlope = value;
				positionOrthogonal.accelerationSlope = value;
			}
		}

		public float MaxForce
		{
			set
			{
				positionBasis.maxForce = value;
				positionOrthogonal.maxForce = value;
			}
		}
	}
	
	/// <summary>
	/// Orientation in 3D space.  It is a sequence of applying 3 rotations: Yaw around z-axis, Pitch around y-axis, Roll around x-axis.
	/// 
	/// Notes:
	/// Make sure your units are all radians.
	/// Orientation cannot be represented geometrically as a 3D vector, because
	/// it does not follow the parallelogram law of addition.
	/// 
	/// The result of an addition operation on orientations is not necessarily a
	/// valid orientation, because a true orientation needs to be normalized.
	/// 
	/// Defining a multiplication operation on orientations poses a challenge
	/// because commutative property does not hold.
	/// </summary>
	[System.Serializable]
	public struct YawPitchRoll
	{
		// Yaw - top down rotation, about the vertical axis
		// Pitch - up and down sloping rotation, about the Right axis
		// Roll - left right rotation about the forward/backward axis (tilting left and right)
		public float Yaw;
		public float Pitch;
		public float Roll;
		
		public YawPitchRoll(float inYaw, float inPitch, float inRoll)
		{
			this.Yaw = inYaw;
			this.Pitch = inPitch;
			this.Roll = inRoll;
		}
		
		public static YawPitchRoll DegreesToRadians(YawPitchRoll inYawPitchRoll)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = DegreesToRadians(inYawPitchRoll.Yaw);
			output.Pitch = DegreesToRadians(inYawPitchRoll.Pitch);
			output.Roll = DegreesToRadians(inYawPitchRoll.Roll);
			return output;
		}
		
		public static float DegreesToRadians(float inDegrees)
		{
			// For example 180 degrees gives 180/360 * 2π = π.
			return (inDegrees / 360.0f) * 2.0f * Mathf.PI;
		}
		
		public static YawPitchRoll RadiansToDegrees(YawPitchRoll inYawPitchRoll)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = RadiansToDegrees(inYawPitchRoll.Yaw);
			output.Pitch = RadiansToDegrees(inYawPitchRoll.Pitch);
			output.Roll = RadiansToDegrees(inYawPitchRoll.Roll);
			return output;
		}
		
		public static float RadiansToDegrees(float inRadians)
		{
			return (inRadians / (2.0f * Mathf.PI)) * 360.0f;
		}
		
		/// <summary>
		/// Using quaternions, I compute the Pitch in rotation around the x-axis.
		/// </summary>
		public static float GetPitch(float x, float y, float z, float w)
		{
			return (float)System.Math.Atan2(2 * ((y * z) + (w * x)), ((((w * w) - (x * x)) - (y * y)) + (z * z)));
		}
		
		/// <summary>
		/// Using quaternions, I compute the Yaw in rotation around the y-axis.
		/// </summary>
		public static float GetYaw(float x, float y, float z, float w)
		{
			// Asin returns NaN when the argument leaves -1..1, which a quaternion that is not unit
			// length can cause.
			return (float)System.Math.Asin(-2 * ((x * z) - (w * y)));
		}
		
		/// <summary>
		/// Using quaternions, I compute the Roll in rotation around the z-axis.
		/// </summary>
		public static float GetRoll(float x, float y, float z, float w)
		{
			return (float)System.Math.Atan2(2 * (x * y + w * z), (w * w + x * x - y * y - z * z));
		}
		
		public static YawPitchRoll QuaternionToYawPitchRoll(Quaternion quaternion)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = GetYaw(quaternion.x, quaternion.y, quaternion.z, quaternion.w); // as far as I'm aware, this is the yaw
			output.Pitch = GetPitch(quaternion.x, quaternion.y, quaternion.z, quaternion.w); // as far as I'm aware, this is the pitch
			output.Roll = GetRoll(quaternion.x, quaternion.y, quaternion.z, quaternion.w); // as far as I'm aware, this is the roll
			return output;
		}

		/// <summary>
		/// Scales each angle on its own; as the notes above say, the result need not be a valid
		/// orientation.
		/// </summary>
		public static YawPitchRoll operator/(YawPitchRoll yawPitchRoll, float divideByMe)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = yawPitchRoll.Yaw / divideByMe;
			output.Pitch = yawPitchRoll.Pitch / divideByMe;
			output.Roll = yawPitchRoll.Roll / divideByMe;
			return output;
		}
		
		public static YawPitchRoll operator*(YawPitchRoll yawPitchRoll, float multiplyByMe)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = yawPitchRoll.Yaw * multiplyByMe;
			output.Pitch = yawPitchRoll.Pitch * multiplyByMe;
			output.Roll = yawPitchRoll.Roll * multiplyByMe;
			return output;
		}
		
		public static YawPitchRoll operator+(YawPitchRoll yawPitchRoll1, YawPitchRoll yawPitchRoll2)
		{
			YawPitchRoll output = new YawPitchRoll();
			output.Yaw = yawPitchRoll1.Yaw + yawPitchRoll2.Yaw;
			output.Pitch = yawPitchRoll1.Pitch + yawPitchRoll2.Pitch;
			output.Roll = yawPitchRoll1.Roll + yawPitchRoll2.Roll;
			return output;
		}
	}
	/// <summary>
	/// "Twist" the servo around to the appropriate angle.
	/// </summary>
	public class Rotation3
	{
		public Servo.RotationServo rotationServo = new Servo.RotationServo();
		
		public Vector3 outPower;
		
		public Vector3 Update(Quaternion inCurrentRotation, Quaternion inTargetRotation, float elapsedTime)
		{
			// The rotation from current to target in the current frame, so the axis is local.
			Quaternion targetLocal = Quaternion.Inverse (inCurrentRotation) * inTargetRotation;
			Vector3 axis;
			float angle;
			// ToAngleAxis gives the angle in degrees, so the servo error here is in degrees.
			targetLocal.ToAngleAxis (out angle, out axis);
			
			// With no rotation left the angle is 0, and the returned torque scales with whatever
			// axis Unity gives.
			float power = (float) rotationServo.Force((- angle), 0, elapsedTime);
			
			return power * axis;
		}
	}
	
	/// <summary>
	/// Give this movement on 3 different axis.  PD control is automatically applied, which brings the object to the specified velocity.
	/// </summary>
	public class Velocity3
	{
		public Servo.VelocityServo velocityControlX = new Servo.VelocityServo();
		public Servo.VelocityServo velocityControlY = new Servo.VelocityServo();
		public Servo.VelocityServo velocityControlZ = new Servo.VelocityServo();
		
		public Vector3 targetVelocity = new Vector3();
		public Vector3 currentVelocity = new Vector3();
		
		public Vector3 outPower = new Vector3();
		
		public Vector3 Update(Vector3 inCurrentVelocity, Vector3 inTargetVelocity, float elapsedTime)
		{
			targetVelocity = inTargetVelocity;
			currentVelocity = inCurrentVelocity;
			
			// Each axis has its own servo and runs on its own, with no coupling between x, y and
			// z.
			outPower.x = (float) velocityControlX.Force(inCurrentVelocity.x, inTargetVelocity.x, elapsedTime);
			outPower.y = (float) velocityControlY.Force(inCurrentVelocity.y, inTargetVelocity.y, elapsedTime);
			outPower.z = (float) velocityControlZ.Force(inCurrentVelocity.z, inTargetVelocity.z, elapsedTime);
			
			return outPower;
		}
		
		/// <summary>
		/// Only the inner acceleration servos' limit is set; other settings of the velocity servos
		/// stay as they are.
		/// </summary>
		public float MaxForce
		{
			set
			{
				velocityControlX.accelerationServo.maxForce = value;
				velocityControlY.accelerationServo.maxForce = value;
				velocityControlZ.accelerationServo.maxForce = value;
			}
		}
	}
}
