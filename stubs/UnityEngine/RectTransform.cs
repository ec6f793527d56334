// Stand-in for UnityEngine.RectTransform: a rectangle of sizeDelta centred on its object's position
// (pivot in the middle); added as a component, it reads the position of the object's transform.
// RectTransformUtility projects through the camera.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; }

        /// <summary>
        /// The corners in world space: bottom left, top left, top right, bottom right.
        /// </summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var c = gameObject.transform.position;
            var h = new Vector3(sizeDelta.x / 2f, sizeDelta.y / 2f, 0f);
            fourCornersArray[0] = new Vector3(c.x - h.x, c.y - h.y, c.z);
            fourCornersArray[1] = new Vector3(c.x - h.x, c.y + h.y, c.z);
            fourCornersArray[2] = new Vector3(c.x + h.x, c.y + h.y, c.z);
            fourCornersArray[3] = new Vector3(c.x + h.x, c.y - h.y, c.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam != null ? cam.WorldToScreenPoint(worldPoint) : worldPoint;
    }
}
