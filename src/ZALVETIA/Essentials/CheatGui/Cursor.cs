using UnityEngine;

namespace ZALVETIA.Essentials.CheatGui
{
    /// <summary>
    /// The place where the debug window draws next: each Allocate hands out the next line of the
    /// given height and moves down. A value type, so custom-content drawers return the cursor they
    /// moved.
    /// </summary>
    public struct Cursor
    {
        private readonly float x;
        private readonly float width;
        private float y;

        public Cursor(float x, float y, float width)
        {
            this.x = x;
            this.y = y;
            this.width = width;
        }

        /// <summary>
        /// How far down the window has been filled
        /// </summary>
        public float Y => y;

        public Rect Allocate(float height)
        {
            var rect = new Rect(x, y, width, height);
            y += height;
            return rect;
        }
    }
}
