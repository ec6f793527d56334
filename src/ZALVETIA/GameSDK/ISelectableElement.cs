namespace ZALVETIA.GameSDK
{
    /// <summary>
    /// Something in the level a cursor snapper can snap the cursor to and select.
    /// </summary>
    public interface ISelectableElement
    {
    }
}
