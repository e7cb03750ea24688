using System;

namespace Servo {
    public class AccelerationServo {
        public double lastAcceleration = 1;
        public double lastVelocity = 0;
        public double lastForce = 1;
        public double maxForce = 5;
        public double approximateExpectedMass = 1;
        public double Force(double velocity, double inTargetAcceleration, double elapsedTime) {
            // Only 0/0 gives NaN. A nonzero force over zero acceleration gives infinity, which
            // passes this check and ends at the maxForce clamp, or gives no force where the target
            // acceleration is 0.
            double currentMassLikeResistance = Math.Abs(lastForce / lastAcceleration);
            if (Double.IsNaN(currentMassLikeResistance)) {
                // have to guess
                currentMassLikeResistance = approximateExpectedMass;
            }
            double calculatedForce = inTargetAcceleration == 0 ? 0 : currentMassLikeResistance * inTargetAcceleration;
            if (Math.Abs(calculatedForce) > maxForce) {
                // limit
                calculatedForce = maxForce * Math.Sign(calculatedForce);
            }
            // The measured acceleration is kept only to estimate resistance on the next call.
            double acceleration = (velocity - lastVelocity) / elapsedTime;
            lastAcceleration = acceleration;
            lastVelocity = velocity;
            lastForce = calculatedForce;
            return calculatedForce;
        }
    }

    public class RotationServo: PositionServo {
        public double Force(double inCurrentAngle, double inTargetAngle, double elapsedTime) {
            double positionFromZero = AngleFromAngle1ToAngle2Degrees(inCurrentAngle, inTargetAngle);
            // The signed shortest angle is negated and used as the position with a target of 0, so
            // the base servo pushes toward the target angle. For example, current 10 and target 30
            // give +20, passed as position -20. This method hides the base Force rather than
            // overriding it, so a call through a PositionServo reference runs the linear version.
            return base.Force(-positionFromZero, 0, elapsedTime);
        }

        static double AngleFromAngle1ToAngle2Degrees(double angle1, double angle2) {
            angle1 = WrapAngleDegrees(angle1);
            angle2 = WrapAngleDegrees(angle2);

            // Both angles are in (0, 360] here. For example, angle1 350 and angle2 10 fall to the
            // fourth branch and give 360 - 340 = 20, a short positive turn.
            if (angle2 - angle1 < 180 && angle2 > angle1) {
                return angle2 - angle1;
            } else if(angle2 - angle1 > 180 && angle2 > angle1) {
                return -(360 - (angle2 - angle1));
            } else if(angle1 - angle2 < 180 && angle1 > angle2) {
                return -(angle1 - angle2);
            } else if(angle1 - angle2 > 180 && angle1 > angle2) {
                return 360 - (angle1 - angle2);
            } else if(angle1 - angle2 == 180) {
                // one direction is self determining due to there being an even split
                return 180;
            } else if(angle2 - angle1 == 180) {
                return 180;
            }

            return 0;
        }
        static double WrapAngleDegrees(double angle) {
            // IEEERemainder gives a value in [-180, 180]. The step below then maps it into (0,
            // 360], so 0 becomes 360 and -90 becomes 270.
            angle = Math.IEEERemainder(angle, 360.0d);
            if( angle <= 0) {
                angle += 360;
            } else {
                if(angle > 360) {
                    angle -= 360;
                }
            }
            return angle;
        }
    }

    public class PositionServo {
        public double accelerationSlope = 1000;

        public double calculatedMassLikeResistance = 1;
        public double calculatedVelocity = 0;

        public double lastPositionFromZero = 0;
        public double lastForce = 1;
        public double lastAcceleration = 1;

        public double maxForce = 1000;
        public double approximateExpectedMass = 1;

        /**
            @returns a force to apply to a system to make it approach the target position.
        
            in position a course measurement of the current position at a given time.
            in targetPosition the target position this system will approach.
            in elapsedTime the time elapsed from the last measurement of position.

            As the position parameter approaches 0, the force should approach 0.

            This function will provid a force in the opposite direction to compensate for acceleration based on the change in position.
         */
        public double Force(double position, double targetPosition, double elapsedTime) {
            double positionFromZero = position - targetPosition;

            calculatedVelocity = (positionFromZero - lastPositionFromZero) / elapsedTime;

            calculatedMassLikeResistance = lastForce / lastAcceleration;

            // There is no absolute value here, so a zero or sign-flipped ratio falls back to the
            // guess.
            if(calculatedMassLikeResistance <= 0) {
                calculatedMassLikeResistance = approximateExpectedMass;
            }
            // A 0/0 ratio is NaN, and NaN fails the <= 0 test above, so it needs its own check.
            if(Double.IsNaN(calculatedMassLikeResistance)) {
                // we need some mass resistance -this shouldn't really occur here.
                calculatedMassLikeResistance = approximateExpectedMass;
            }

            double targetAcceleration = Acceleration(positionFromZero, calculatedVelocity, accelerationSlope);

            double calculatedForce = calculatedMassLikeResistance * targetAcceleration;
            if(Math.Abs(calculatedForce) > maxForce) {
                // limit.
                calculatedForce = maxForce * Math.Sign(calculatedForce);
            }

            lastPositionFromZero = positionFromZero;
            // The target acceleration is stored, not a measured one. The next resistance is
            // therefore the previous force over the previous target, which stays at
            // approximateExpectedMass unless the force was clamped. For example, a clamp of 1000
            // against a target of 4000 gives 0.25.
            lastAcceleration = targetAcceleration;
            lastForce = calculatedForce;

            return calculatedForce;
        }

        /**
            @return the target acceleration at this position.

            Bigger target accelerations means faster returns to the target position, 
            possibly at the risk of not stopping at the target position.
         */
        public static double Acceleration(double position, double velocity, double accelerationSlope) {
            // ideally, we don't want to keep accelerating as we get closer to the target
            // since there is risk of oscillation defeating the usefulness of the servo mechanism

            // we can begin to deccelerate based on an acceleration curve
            double elapsedTimeInDecelerationCurve = Math.Pow(4.0 * Math.Abs(position) / accelerationSlope, 0.25);
            double velocityInDecelerationCurveFunction = accelerationSlope * Math.Pow(elapsedTimeInDecelerationCurve, 3) / 3;
            double accelerationMagnitudeFunction = accelerationSlope * Math.Pow(elapsedTimeInDecelerationCurve, 2) / 2;

            // The threshold takes the sign opposite to the position, so it marks the speed toward
            // the target beyond which the curve brakes instead of accelerating.
            velocityInDecelerationCurveFunction *= -Math.Sign(position);

            if(position < 0) {
                if(velocity <= velocityInDecelerationCurveFunction) {
                    return accelerationMagnitudeFunction;
                } else {
                    return -accelerationMagnitudeFunction;
                }
            } else {
                if(velocity >= velocityInDecelerationCurveFunction) {
                    return -accelerationMagnitudeFunction;
                } else {
                    return accelerationMagnitudeFunction;
                }
            }
        }
    }

    public class VelocityServo {
        public AccelerationServo accelerationServo = new AccelerationServo();

        public double Force(double inCurrentVelocity, double inTargetVelocity, double elapsedTime) {
            // This is the acceleration that would reach the target velocity in one step. For
            // example, target 10, current 4 and elapsedTime 0.5 give 12.
            double acceleration = (inTargetVelocity - inCurrentVelocity) / elapsedTime;
            return accelerationServo.Force(inCurrentVelocity, acceleration, elapsedTime);
        }
    }
    
}
