namespace GALDAVIA.Entities.Humanoid
{
    /// <summary>
    /// A humanoid driven by the game (not by the player's decisions); counted as an enemy.
    /// </summary>
    public abstract class PhysicsEntity_AI : PhysicsEntity_Humanoid
    {
    }

    /// <summary>
    /// A human enemy.
    /// </summary>
    public class PhysicsEntity_AI_Human : PhysicsEntity_AI
    {
    }

    /// <summary>
    /// A zombie.
    /// </summary>
    public class PhysicsEntity_AI_Zombie : PhysicsEntity_AI
    {
    }
}
