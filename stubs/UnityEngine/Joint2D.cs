// Stand-in for UnityEngine.Joint2D, AnchoredJoint2D, HingeJoint2D and SliderJoint2D: the values set on
// them; setting motor or limits switches useMotor or useLimits on, as the engine does. Nothing is solved.
namespace UnityEngine
{
    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }

        public bool enableCollision { get; set; }

        /// <summary>
        /// No reaction force or torque is measured here, so the joint never breaks; in Unity
        /// exceeding breakForce or breakTorque breaks it.
        /// </summary>
        public float breakForce { get; set; } = float.PositiveInfinity;

        public float breakTorque { get; set; } = float.PositiveInfinity;
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }

        public Vector2 connectedAnchor { get; set; }

        public bool autoConfigureConnectedAnchor { get; set; } = true;
    }

    public sealed class HingeJoint2D : AnchoredJoint2D
    {
        private JointMotor2D motorValue;
        private JointAngleLimits2D limitsValue;

        public bool useMotor { get; set; }

        public JointMotor2D motor
        {
            get => motorValue;
            set
            {
                motorValue = value;
                useMotor = true;
            }
        }

        public bool useLimits { get; set; }

        public JointAngleLimits2D limits
        {
            get => limitsValue;
            set
            {
                limitsValue = value;
                useLimits = true;
            }
        }
    }

    public sealed class SliderJoint2D : AnchoredJoint2D
    {
        private JointMotor2D motorValue;
        private JointTranslationLimits2D limitsValue;

        public bool autoConfigureAngle { get; set; } = true;

        public float angle { get; set; }

        public bool useMotor { get; set; }

        public JointMotor2D motor
        {
            get => motorValue;
            set
            {
                motorValue = value;
                useMotor = true;
            }
        }

        public bool useLimits { get; set; }

        public JointTranslationLimits2D limits
        {
            get => limitsValue;
            set
            {
                limitsValue = value;
                useLimits = true;
            }
        }
    }
}
