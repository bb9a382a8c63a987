/*
 * Rotates a Vector2 about the origin by an angle in degrees with the standard rotation matrix,
 * positive angles turning from +x toward +y.
 */
using UnityEngine;

namespace Client.Utility
{
    public static class VectorExtensions
    {
        public static Vector2 Rotate(this Vector2 _vec, float _angleDeg)
        {
            float rad = Mathf.Deg2Rad * _angleDeg;
            float cos = Mathf.Cos(rad);
            float sin = Mathf.Sin(rad);

            Vector2 rotVec = Vector2.zero;
            // Example: (1, 0) by 90 degrees gives about (0, 1), with tiny float residues.
            rotVec.x = (_vec.x * cos) - (_vec.y * sin);
            rotVec.y = (_vec.x * sin) + (_vec.y * cos);
            return rotVec;
        }
    }
}
