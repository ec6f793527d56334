/*
 * Concrete counters for human AI, zombie AI and all AI entities; each gets its own singleton
 * through its own closed generic base.
 */
using ZALVETIA.Essentials;
using GALDAVIA.Entities.Humanoid;

namespace GALDAVIA.Entities
{
    public class PhysicsEntitiesCounter_Enemies : PhysicsEntitiesCounter<PhysicsEntity_AI_Human>
    {

    }

    public class PhysicsEntitiesCounter_Zombies : PhysicsEntitiesCounter<PhysicsEntity_AI_Zombie>
    {

    }

    public class PhysicsEntitiesCounter_Enemies_And_Zombies : PhysicsEntitiesCounter<PhysicsEntity_AI>
    {

    }
}
