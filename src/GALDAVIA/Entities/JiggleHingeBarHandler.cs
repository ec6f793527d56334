/*
 * Singleton that advances every registered jiggle bar by calling UpdateAngle in its
 * UpdateConsistent callback, with order 90.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;

namespace GALDAVIA.Entities
{
    public class JiggleHingeBarHandler : APhysicsComponentsHandler<JiggleHingeBarHandler, AJiggleHingeBar>
    {
        private readonly List<AJiggleHingeBar> jiggleHingeBars = new List<AJiggleHingeBar>();

        public override int Order => 90;

        public override Action UpdateConsistent => Handle;

        /// <summary>
        /// There is no duplicate check: a bar added twice is updated twice per step, and Remove
        /// takes out one entry at a time.
        /// </summary>
        public override void Register(AJiggleHingeBar registrant)
        {
            jiggleHingeBars.Add(registrant);
        }

        public override void Unregister(AJiggleHingeBar registrant)
        {
            jiggleHingeBars.Remove(registrant);
        }

        private void Handle()
        {
            // Bars are updated in registration order.
            foreach (AJiggleHingeBar jiggleHingeBar in jiggleHingeBars)
            {
                jiggleHingeBar.UpdateAngle();
            }
        }
    }
}
