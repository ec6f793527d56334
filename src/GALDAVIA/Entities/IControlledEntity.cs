namespace GALDAVIA.Entities
{
    /// <summary>
    /// Whatever drives an entity for a while (e.g. a mover); compared by reference.
    /// </summary>
    public interface IEntityController
    {
    }

    /// <summary>
    /// An entity driven by one controller at a time.
    /// </summary>
    public interface IControlledEntity
    {
        IEntityController EntityController { get; set; }

        bool IsInControl(IEntityController controller);
    }
}
