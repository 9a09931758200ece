/*
 * Converts 4x4 float[,] matrices into a flat 16-float array or a System.Numerics Matrix4x4, and
 * splits a matrix into translation and rotation. Both conversions read the source column by
 * column, and DecomposeMatrix builds on ToNumericsMatrix.
 */
using System;
using SysMatrix = System.Numerics.Matrix4x4;
using System.Numerics;
using Newtonsoft.Json;

namespace Jalvatia.Designer.UI
{
    public static class MatrixExtensions
    {
        // THREE.js 행렬 ➔ float[16] 변환
        public static float[] ToMatrixArray(this float[,] matrix)
        {
            // Only this method checks the shape; ToNumericsMatrix indexes directly and throws
            // IndexOutOfRangeException for a smaller array.
            if (matrix.GetLength(0) != 4 || matrix.GetLength(1) != 4)
                throw new ArgumentException("Matrix must be 4x4.");

            float[] arr = new float[16];
            for (int row = 0; row < 4; row++)
            {
                for (int col = 0; col < 4; col++)
                {
                    // Indices are swapped, so arr walks down the source's columns: arr[0..3] =
                    // matrix[0,0], matrix[1,0], matrix[2,0], matrix[3,0].
                    arr[row * 4 + col] = matrix[col, row]; // 🔥 col주의!
                }
            }
            return arr;
        }

        // Matrix4x4 → Position + Quaternion 분해
        public static (Vector3 Position, Quaternion Quaternion) DecomposeMatrix(this float[,] matrix)
        {
            var systemMatrix = matrix.ToNumericsMatrix();

            // Decompose returns false when the matrix can't be split into scale, rotation and
            // translation; scale is dropped, and a failure becomes an exception.
            if (Matrix4x4.Decompose(systemMatrix, out Vector3 scale, out Quaternion rotation, out Vector3 translation))
            {
                return (new Vector3(translation.X, translation.Y, translation.Z), rotation);
            }

            throw new InvalidOperationException("Matrix decomposition failed.");
        }

        // 🔥 [보조] float[,] → C# 공식 Matrix4x4
        public static SysMatrix ToNumericsMatrix(this float[,] matrix)
        {
            // The constructor takes M11..M44 row by row, so each row of the result is one source
            // column, and translation M41-M43 comes from matrix[0,3], matrix[1,3], matrix[2,3].
            return new SysMatrix(
                matrix[0, 0], matrix[1, 0], matrix[2, 0], matrix[3, 0],
                matrix[0, 1], matrix[1, 1], matrix[2, 1], matrix[3, 1],
                matrix[0, 2], matrix[1, 2], matrix[2, 2], matrix[3, 2],
                matrix[0, 3], matrix[1, 3], matrix[2, 3], matrix[3, 3]
            );
        }
    }
}
