/*
 * Evaluates a point on a Catmull-Rom segment between the two middle control points by matrix
 * multiplication. GetPoint builds the row [t³, t², t, 1] and picks a 4×4 basis matrix by spline
 * type. CalculatePoint then multiplies that row by the basis matrix, and the product by a 4×3
 * matrix of the control points' coordinates, giving one 1×3 row that becomes the result.
 */
using UnityEngine;

namespace CalveVel.Helpers.Math.Interpolators
{
    public class CatmullRomSplineInterpolator : IInterpolator
    {
        public enum CatmullRomSplineType
        {
            Uniform,
            Chordal,
            Centripetal

        }

        static public Vector3 GetPoint(Vector3 point0, Vector3 pointFrom, Vector3 pointTo, Vector3 point1, float t, CatmullRomSplineType type = CatmullRomSplineType.Centripetal)
        {
            Vector3[] points = { point0, pointFrom, pointTo, point1 };
            float[,] coeffs = { { t*t*t, t*t, t, 1 } };
            float[,] matrix = GetMatrix(type);

            return CalculatePoint(points, coeffs, matrix);
        }

        private static float[,] GetMatrix(CatmullRomSplineType type)
        {
            switch (type)
            {
            // Centripetal and Uniform both use a tension of 0.5 here, and Chordal uses 0; any
            // other enum value yields null.
            case CatmullRomSplineType.Centripetal: return GetMatrix(0.5f);
            case CatmullRomSplineType.Chordal: return GetMatrix(0f);
            case CatmullRomSplineType.Uniform: return GetMatrix(0.5f);
            }
            return null;
        }

        /// <summary>
        /// Basis matrix for tension teta. With t = 0 only the last row counts, which picks
        /// pointFrom; with t = 1 the four rows sum to [0, 0, 1, 0], which picks pointTo. So every
        /// tension passes through both inner points.
        /// </summary>
        private static float[,] GetMatrix(float teta)
        {
            float[,] matrix =
            {
                {-teta, 2 - teta, teta - 2, teta},
                {2 * teta, teta - 3, 3 - 2 * teta, -teta},
                {-teta, 0, teta, 0},
                {0,    1, 0,    0}
            };
            return matrix;
        }

        private static Vector3 CalculatePoint(Vector3[] points, float[,] coeffs, float[,] matrix)
        {
            float[,] p = new float[points.Length, 3];
            int n = 0;
            for (int i = 0, count = points.Length; i < count; i++)
            {
                p[n, 0] = points[i].x;
                p[n, 1] = points[i].y;
                p[n, 2] = points[i].z;
                n++;
            }

            Vector3 point = Vector3.zero;
            float[,] M = CalculateValue(p, coeffs, matrix);
            // Because coeffs has a single row, M has one row and the loop sets point exactly once.
            for (int j = 0; j < M.GetLength(0); j ++)
            {
                point = new Vector3(M[j,0], M[j,1], M[j,2]);

            }
            return point;
        }

        private static float[,] CalculateValue(float[,] points, float[,] coeffs, float[,] matrix)
        {
            return MatrixProduct(MatrixProduct(coeffs, matrix), points);
        }

        public static float[,] MatrixProduct(float[,] matrixA, float[,] matrixB)
        {
            int aRows = matrixA.GetLength(0);
            int aColumns = matrixA.GetLength(1);

            int bRows = matrixB.GetLength(0);
            int bColumns = matrixB.GetLength(1);

            // Throws when A's column count differs from B's row count; result entries start at
            // zero and accumulate the dot products.
            if (aColumns != bRows)
            {
                throw new System.Exception("Non-conformable matrices in MatrixProduct");
            }

            float[,] result = new float[aRows, bColumns];

            for (int i = 0; i < aRows; i++)
            {
                for (int j = 0; j < bColumns; j++)
                {
                    for (int k = 0; k < aColumns; k++)
                    {
                        result[i, j] += matrixA[i, k] * matrixB[k, j];
                    }
                }
            }

            return result;
        }
    }
}
