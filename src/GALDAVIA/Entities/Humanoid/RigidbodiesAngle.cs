/*
 * Serializable pair of 2D bodies with an expected angle between them, plus checks of whether
 * listed pairs are at their expected angles.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GALDAVIA.Entities.Humanoid
{
    [System.Serializable]
    public struct RigidbodiesAngle
    {
        public Rigidbody2D rigidbody1;
        public Rigidbody2D rigidbody2;
        public float angle;
        
        /// <summary>
        /// Returns true when every pair is within threshold degrees of its expected angle, and also
        /// for an empty list. The first pair outside the threshold returns false.
        /// </summary>
        public static bool HasAngles(List<RigidbodiesAngle> rigidbodiesAngles, float threshold)
        {
            foreach(var rigidbodiesAngle in rigidbodiesAngles)
            {
                float measuredAngle = GetAngle(rigidbodiesAngle.rigidbody1, rigidbodiesAngle.rigidbody2);
                float expectedAngle = rigidbodiesAngle.angle;

                if(Mathf.Abs(measuredAngle - expectedAngle) > threshold)
                {
                    return false;
                }
            }

            return true;
        }

        public static float GetAngle(Rigidbody2D rigidbody1, Rigidbody2D rigidbody2)
        {
            var angleA = rigidbody1.rotation;
            var angleB = rigidbody2.rotation;
            // Unsigned shortest difference, from 0 to 180: rotations 350 and 10 give 20, not 340.
            return Mathf.Abs(Mathf.DeltaAngle(angleA, angleB));
        }
    }

}
