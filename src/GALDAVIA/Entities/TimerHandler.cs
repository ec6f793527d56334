/*
 * Singleton that, in its BeforePhysics2D callback at order 26, triggers each registered timer that
 * has not yet triggered and whose EndTime has been reached by PhysicsStepper.Time.
 */
using System;
using System.Collections.Generic;
using ZALVETIA.Essentials;
using ZALVETIA.GameSDK.ConsistentPhysics;

namespace GALDAVIA.Entities
{
    public class TimerHandler : APhysicsComponentsHandler<TimerHandler, ITimer>
    {
        private readonly List<ITimer> timers = new List<ITimer>();

        public override int Order => 26;

        public override Action BeforePhysics2D => Handle;

        public override void Register(ITimer registrant)
        {
            timers.Add(registrant);
        }

        public override void Unregister(ITimer registrant)
        {
            timers.Remove(registrant);
        }

        private void Handle()
        {
            float time = PhysicsStepper.Time;

            foreach (ITimer timer in timers)
            {
                if (timer.HasTriggered)
                    continue;

                // The check is inclusive, so EndTime 2.0 fires at time 2.0. Triggered timers stay
                // registered and are skipped through HasTriggered.
                if (time >= timer.EndTime)
                {
                    timer.Trigger();
                }
            }
        }
    }
}
