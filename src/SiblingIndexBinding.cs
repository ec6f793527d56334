/*
 * Publishes the transform's index among its parent's children as integer binding data.
 */
using ZALVETIA.Essentials;

public class SiblingIndexBinding : Binding<int>
{
  protected override int GetData()
  {
    return transform.GetSiblingIndex();
  }
}
