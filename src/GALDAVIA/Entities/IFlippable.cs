namespace GALDAVIA.Entities
{
    /// <summary>
    /// Something that can face the other way.
    /// </summary>
    public interface IFlippable
    {
        bool Flipped { get; set; }
    }
}
