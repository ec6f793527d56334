// Stand-in for UnityEngine.Matrix4x4: the 4x4 float matrix (mRowColumn fields) with the members the game's scripts call.
using System.Globalization;

namespace UnityEngine
{
    public partial struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        /// <summary>Four lines, one a row, the values tab-separated in the given format, invariant culture.</summary>
        public string ToString(string format)
        {
            string F(float v) => v.ToString(format, CultureInfo.InvariantCulture);
            return string.Format("{0}\t{1}\t{2}\t{3}\n{4}\t{5}\t{6}\t{7}\n{8}\t{9}\t{10}\t{11}\n{12}\t{13}\t{14}\t{15}\n",
                F(m00), F(m01), F(m02), F(m03), F(m10), F(m11), F(m12), F(m13),
                F(m20), F(m21), F(m22), F(m23), F(m30), F(m31), F(m32), F(m33));
        }
    }
}
