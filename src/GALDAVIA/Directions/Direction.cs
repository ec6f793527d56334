using UnityEngine;

namespace GALDAVIA.Directions
{
    /// <summary>
    /// Horizontal facing; the value is the sign along x.
    /// </summary>
    public enum Direction
    {
        Left = -1,
        Right = 1,
    }

    public static class DirectionExtensions
    {
        /// <summary>
        /// Unit vector along x: (-1, 0) for Left, (1, 0) for Right.
        /// </summary>
        public static Vector2 GetDirectionVector(this Direction direction)
        {
            return new Vector2((int)direction, 0f);
        }
    }
}
