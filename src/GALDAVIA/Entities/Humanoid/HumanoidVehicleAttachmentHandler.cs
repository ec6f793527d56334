using System;
using System.Collections.Generic;

namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// Checks every registered rider's angle to its vehicle in the consistent update at order 85.
    /// </summary>
    public class HumanoidVehicleAttachmentHandler : APhysicsComponentsHandler<HumanoidVehicleAttachmentHandler, HumanoidVehicleAttachment>
    {
        private readonly List<HumanoidVehicleAttachment> attachments = new List<HumanoidVehicleAttachment>();

        public override int Order => 85;

        public override Action UpdateConsistent => Handle;

        public override void Register(HumanoidVehicleAttachment registrant)
        {
            attachments.Add(registrant);
        }

        public override void Unregister(HumanoidVehicleAttachment registrant)
        {
            attachments.Remove(registrant);
        }

        private void Handle()
        {
            // A rider that falls off may unregister while the list is checked, so a copy is walked.
            foreach (HumanoidVehicleAttachment attachment in attachments.ToArray())
            {
                attachment.CheckAngle();
            }
        }
    }
}
