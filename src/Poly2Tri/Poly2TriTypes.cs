/*
 * Triangulation contracts: point orientation, a triangulatable shape that is prepared with a
 * context and holds points and triangles, and the algorithm and mode enums.
 */
using System.Collections.Generic;

namespace Poly2Tri
{
    public enum Orientation
    {
        CW,
        CCW,
        Collinear,
    }

    public interface Triangulatable
    {
        void Prepare(TriangulationContext tcx);
        IList<TriangulationPoint> Points { get; }
        IList<SbDelaunayTriangle> Triangles { get; }
        void AddTriangle(SbDelaunayTriangle t);
        void AddTriangles(IEnumerable<SbDelaunayTriangle> list);
        void ClearTriangles();
        TriangulationMode TriangulationMode { get; }
    }

    public enum TriangulationAlgorithm
    {
        /// <summary>
        /// DTSweep is the only algorithm listed.
        /// </summary>
        DTSweep,
    }

    public enum TriangulationMode
    {
        Unconstrained,
        Constrained,
        Polygon,
    }
}
