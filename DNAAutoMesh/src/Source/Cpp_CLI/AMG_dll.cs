/*
 * Wraps a native 2D mesh generator instance behind a disposable managed class. The constructor
 * allocates and constructs the native object, and DestroyNative destroys it and frees the memory.
 * Most public methods pass the stored pointer and their arguments straight to NativeMethods.
 * Callers set boundaries, constraints, sizes and density data, call one of the run methods, then
 * read counts and copy nodes, elements and beams into flat arrays or into the small Def classes
 * declared here. PtDef arrays are flattened to four doubles per point, and managed arrays are
 * pinned only for the length of each native call.
 */
using System;
using System.Runtime.InteropServices;

namespace automesh2dcs
{
    /// <summary>
    /// One input point for the boundary and constraint setters: Pack sends type to the engine as a
    /// double next to the three double fields.
    /// </summary>
    public class PtDef
    {
        public double x;

        public double y;

        public double size;

        public int type;
    }

    public class NodeDef
    {
        public double x;

        public double y;
    }

    /// <summary>
    /// Four node numbers per element, copied in order from the flat int array filled by
    /// GetMeshElements.
    /// </summary>
    public class ElementDef
    {
        public int n1;

        public int n2;

        public int n3;

        public int n4;
    }

    /// <summary>
    /// Two node numbers per beam, copied from the flat int array filled by GetMeshBeams.
    /// </summary>
    public class BeamDef
    {
        public int n1;

        public int n2;
    }

    public class Element8Def
    {
        public int n1;

        public int n2;

        public int n3;

        public int n4;

        public int n5;

        public int n6;

        public int n7;

        public int n8;
    }

    public class Beam3Def
    {
        public int n1;

        public int n2;

        public int n3;
    }

    public class automesh2d : IDisposable
    {
        /// <summary>
        /// Owned native instance: set by the constructor, passed to every native call, and nulled
        /// by DestroyNative so later teardown is skipped.
        /// </summary>
        private unsafe CAutoMesh2D* amg2d;

        public unsafe automesh2d()
        {
            // Raw memory comes first and the native constructor runs in place on it, so the two
            // steps can fail separately; the same byte count must be given back to OperatorDelete.
            CAutoMesh2D* ptr = (CAutoMesh2D*)NativeMethods.OperatorNew(80uL);
            bool constructed = false;
            CAutoMesh2D* pNew;
            try
            {
                // If allocation returned null, construction is skipped and amg2d stays null.
                if (ptr != null)
                {
                    pNew = NativeMethods.ConstructAutoMesh2D(ptr);
                }
                else
                {
                    pNew = null;
                }
                // This is reached only if construction did not throw; otherwise the finally block
                // frees the raw memory so it is not lost.
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    NativeMethods.OperatorDelete(ptr, 80uL);
                }
            }
            amg2d = pNew;
            // Native calls are followed by GC.KeepAlive(this) so the wrapper stays reachable until
            // the native call has returned.
            GC.KeepAlive(this);
        }

        private unsafe void DestroyNative()
        {
            // Destructor and delete run in that order on the same pointer, and the field is then
            // nulled, so a second call finds null and does nothing.
            CAutoMesh2D* ptr = amg2d;
            if (ptr != null)
            {
                NativeMethods.DestructAutoMesh2D(ptr);
                NativeMethods.OperatorDelete(ptr, 80uL);
                amg2d = null;
            }
            GC.KeepAlive(this);
        }

        public unsafe void SetCallback(nint callback)
        {
            // The managed nint is handed over as a raw pointer; whatever it points to must stay
            // valid for as long as the native side keeps it.
            NativeMethods.SetCallback(amg2d, callback.ToPointer());
            GC.KeepAlive(this);
        }

        public unsafe void SetPrgCallback(nint callback)
        {
            NativeMethods.SetPrgCallback(amg2d, callback.ToPointer());
            GC.KeepAlive(this);
        }

        public unsafe void SetFitTol(double dtol, double atol)
        {
            // The angle tolerance is taken in degrees and converted to radians, e.g. atol 30
            // becomes 30 × 3.1415926535 / 180 ≈ 0.5236; dtol is passed unchanged.
            NativeMethods.SetFitTol(amg2d, dtol, atol * 3.1415926535 / 180.0);
            GC.KeepAlive(this);
        }

        public unsafe void SetTolerance(double eps)
        {
            NativeMethods.SetTolerance(amg2d, eps);
            GC.KeepAlive(this);
        }

        public unsafe int GetGeometryPntNum()
        {
            int geometryPntNum = NativeMethods.GetGeometryPntNum(amg2d);
            GC.KeepAlive(this);
            return geometryPntNum;
        }

        public unsafe int GetGeometryLnNum()
        {
            int geometryLnNum = NativeMethods.GetGeometryLnNum(amg2d);
            GC.KeepAlive(this);
            return geometryLnNum;
        }

        public unsafe int GetGeometryLnSize(int lno)
        {
            int geometryLnSize = NativeMethods.GetGeometryLnSize(amg2d, lno);
            GC.KeepAlive(this);
            return geometryLnSize;
        }

        public unsafe int GetGeometryDnNum()
        {
            int geometryDnNum = NativeMethods.GetGeometryDnNum(amg2d);
            GC.KeepAlive(this);
            return geometryDnNum;
        }

        public unsafe int GetGeometryDnSize(int dno)
        {
            int geometryDnSize = NativeMethods.GetGeometryDnSize(amg2d, dno);
            GC.KeepAlive(this);
            return geometryDnSize;
        }

        public unsafe int GetGeometryErrorNum()
        {
            int geometryErrorNum = NativeMethods.GetGeometryErrorNum(amg2d);
            GC.KeepAlive(this);
            return geometryErrorNum;
        }

        public unsafe int GetBoundaryNodeNum()
        {
            int boundaryNodeNum = NativeMethods.GetBoundaryNodeNum(amg2d);
            GC.KeepAlive(this);
            return boundaryNodeNum;
        }

        public unsafe double GetElementQuality(int Qtype, int nnode, double[] xy)
        {
            // Each node has an x and a y, so nnode 4 gives count 8 and byteSize 64.
            ulong count = (ulong)(nnode * 2);
            ulong byteSize;
            // The bound is the largest count whose byte size still fits in a ulong after
            // multiplying by 8; above it the size is set to ulong.MaxValue instead of wrapping to
            // a small number.
            if (count <= 2305843009213693951uL)
            {
                byteSize = count * 8uL;
            }
            else
            {
                byteSize = ulong.MaxValue;
            }
            double* ptr = (double*)NativeMethods.OperatorNewArray(byteSize);
            if (xy != null)
            {
                // At most count values are copied, and never more than xy holds; entries past
                // xy.Length, or all entries when xy is null, are not written by this loop.
                for (int i = 0; i < xy.Length && (ulong)i < count; i++)
                {
                    ptr[i] = xy[i];
                }
            }
            double elementQuality = NativeMethods.GetElementQuality(amg2d, Qtype, nnode, ptr);
            // The temporary array is released right after the native call, so the native side must
            // not keep the pointer.
            NativeMethods.CallOperatorDelete(ptr);
            GC.KeepAlive(this);
            return elementQuality;
        }

        public unsafe void SetMeshSize(double meshSize)
        {
            NativeMethods.SetMeshSize(amg2d, meshSize);
            GC.KeepAlive(this);
        }

        public unsafe void SetInodgen(int imode, double meshsize)
        {
            NativeMethods.SetInodgen(amg2d, imode, meshsize);
            GC.KeepAlive(this);
        }

        public unsafe void SetInternalMeshsize(double meshsize)
        {
            NativeMethods.SetInternalMeshsize(amg2d, meshsize);
            GC.KeepAlive(this);
        }

        public unsafe void SetParameters(int[] par)
        {
            int num = 0;
            // Each array entry is sent as the parameter whose number is its index, e.g. {5, 7}
            // gives SetParameter(0, 5) and then SetParameter(1, 7); an empty array sends nothing,
            // and a null array throws on par.Length.
            if (0 < par.Length)
            {
                do
                {
                    NativeMethods.SetParameter(amg2d, num, par[num]);
                    GC.KeepAlive(this);
                    num++;
                }
                while (num < par.Length);
            }
        }

        public unsafe void SetParameter(int no, int val)
        {
            NativeMethods.SetParameter(amg2d, no, val);
            GC.KeepAlive(this);
        }

        public unsafe void dst_SetGridNumber(int nGridX, int nGridY)
        {
            NativeMethods.dst_SetGridNumber(amg2d, nGridX, nGridY);
            GC.KeepAlive(this);
        }

        public unsafe void dst_SetParameters(int numel, double ratio, double bnd_mshSize)
        {
            NativeMethods.dst_SetParameters(amg2d, numel, ratio, bnd_mshSize);
            GC.KeepAlive(this);
        }

        public unsafe void dst_GenDenByPts()
        {
            NativeMethods.dst_GenDenByPts(amg2d);
            GC.KeepAlive(this);
        }

        public unsafe void dst_GenDenByWnd(double outwinsize)
        {
            NativeMethods.dst_GenDenByWnd(amg2d, outwinsize);
            GC.KeepAlive(this);
        }

        public unsafe void dst_GenDenByNum(int numel)
        {
            NativeMethods.dst_GenDenByNum(amg2d, numel);
            GC.KeepAlive(this);
        }

        public unsafe void dst_GenUniformDen(double mshSize)
        {
            NativeMethods.dst_GenUniformDen(amg2d, mshSize);
            GC.KeepAlive(this);
        }

        public unsafe int dst_GenDenByDEM(string demFile, double maxsize, double minsize, double meansize, int nGrad)
        {
            // The path is copied to unmanaged memory as ANSI text and freed right after the call,
            // so the native pointer is valid only during the call.
            sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(demFile);
            int result = NativeMethods.dst_GenDenByDEM(amg2d, ptr, maxsize, minsize, meansize, nGrad);
            Marshal.FreeHGlobal((nint)ptr);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int dst_ReadDenFile(string dstFile)
        {
            sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(dstFile);
            int result = NativeMethods.dst_ReadDenFile(amg2d, ptr);
            Marshal.FreeHGlobal((nint)ptr);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int Run()
        {
            int result = NativeMethods.Run(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int Paving()
        {
            int result = NativeMethods.Paving(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int Delaunay()
        {
            int result = NativeMethods.Delaunay(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int AFM2D()
        {
            int result = NativeMethods.AFM2D(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int Grid(int nx, int ny)
        {
            int result = NativeMethods.Grid(amg2d, nx, ny);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int DeDomain()
        {
            int result = NativeMethods.DeDomain(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int GetNumOfNodes()
        {
            int numOfNodes = NativeMethods.GetNumOfNodes(amg2d);
            GC.KeepAlive(this);
            return numOfNodes;
        }

        public unsafe int GetNumOfElements()
        {
            int numOfElements = NativeMethods.GetNumOfElements(amg2d);
            GC.KeepAlive(this);
            return numOfElements;
        }

        public unsafe int GetNumOfBeams()
        {
            int numOfBeams = NativeMethods.GetNumOfBeams(amg2d);
            GC.KeepAlive(this);
            return numOfBeams;
        }

        public unsafe int OutputMeshToTxt(string mshFileName)
        {
            // The file name is marshalled as ANSI text, the same way as the density file paths,
            // and freed once the native call returns.
            sbyte* ptr = (sbyte*)Marshal.StringToHGlobalAnsi(mshFileName);
            int result = NativeMethods.OutputMeshToTxt(amg2d, ptr);
            Marshal.FreeHGlobal((nint)ptr);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe int IsMeshingRunning()
        {
            int result = NativeMethods.IsMeshingRunning(amg2d);
            GC.KeepAlive(this);
            return result;
        }

        public unsafe void TerminateMeshing()
        {
            NativeMethods.TerminateMeshing(amg2d);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Each argument is a caller-supplied address that the native side writes a progress value
        /// into; all six must point to writable ints.
        /// </summary>
        public unsafe void GetMeshingProgress(int* total_domains, int* cur_domain, int* istage, int* nlp, int* numel, int* percent)
        {
            NativeMethods.GetMeshingProgress(amg2d, total_domains, cur_domain, istage, nlp, numel, percent);
            GC.KeepAlive(this);
        }

        public unsafe void SetOuterBoundary1(int n, PtDef[] pts)
        {
            // The packed array is pinned only inside this block, so the native side must copy the
            // points before returning.
            fixed (double* ptr = Pack(n, pts))
            {
                NativeMethods.SetOuterBoundary1(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void SetInnerBoundary1(int n, PtDef[] pts)
        {
            fixed (double* ptr = Pack(n, pts))
            {
                NativeMethods.SetInnerBoundary1(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void SetConstraintLine1(int n, PtDef[] pts)
        {
            fixed (double* ptr = Pack(n, pts))
            {
                NativeMethods.SetConstraintLine1(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        // x, y, size and type of each point, as the engine takes them.
        private static double[] Pack(int n, PtDef[] pts)
        {
            // Four slots per point: with n 2 the buffer has 8 doubles, and the second point's size
            // is at index 6. n rather than pts.Length sets the count, so pts must hold at least n
            // non-null entries or indexing throws.
            double[] v = new double[n * 4];
            for (int i = 0; i < n; i++)
            {
                v[i * 4] = pts[i].x;
                v[i * 4 + 1] = pts[i].y;
                v[i * 4 + 2] = pts[i].size;
                v[i * 4 + 3] = pts[i].type;
            }
            return v;
        }

        public unsafe void SetConstraintPoint(PtDef pt)
        {
            // A single point is sent as four separate values instead of going through Pack.
            NativeMethods.SetConstraintPoint(amg2d, pt.x, pt.y, pt.size, pt.type);
            GC.KeepAlive(this);
        }

        public unsafe void SetOuterBoundary2(int n, double[] xy)
        {
            // Only a pointer and n cross to native code, with no array length, so xy must hold as
            // many values as the engine reads for n; a null or empty array pins as a null pointer.
            fixed (double* ptr = xy)
            {
                NativeMethods.SetOuterBoundary2(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void SetConstraintLine2(int n, double[] xy)
        {
            fixed (double* ptr = xy)
            {
                NativeMethods.SetConstraintLine2(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void GetMeshNodes(double[] xy)
        {
            // The native side writes through the pointer without being told the array length, so
            // xy must be large enough for every value it writes.
            fixed (double* ptr = xy)
            {
                NativeMethods.GetMeshNodes(amg2d, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void GetMeshNodes(NodeDef[] nodes)
        {
            // The flat buffer is sized from nodes.Length with two doubles per node; the caller
            // sizes nodes to hold the engine's output.
            double[] xy = new double[nodes.Length * 2];
            GetMeshNodes(xy);
            for (int i = 0; i < nodes.Length; i++)
            {
                (nodes[i] ??= new()).x = xy[i * 2];
                nodes[i].y = xy[i * 2 + 1];
            }
        }

        public unsafe void GetMeshElements(int[] elements)
        {
            fixed (int* ptr = elements)
            {
                NativeMethods.GetMeshElements(amg2d, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void GetMeshElements(ElementDef[] elements)
        {
            // Unlike the node overload, no entries are created here: every ElementDef slot must
            // already exist, or the assignment throws.
            int[] el = new int[elements.Length * 4];
            GetMeshElements(el);
            for (int i = 0; i < elements.Length; i++)
            {
                (elements[i].n1, elements[i].n2, elements[i].n3, elements[i].n4) = (el[i * 4], el[i * 4 + 1], el[i * 4 + 2], el[i * 4 + 3]);
            }
        }

        public unsafe void GetMeshBeams(int[] beams)
        {
            fixed (int* ptr = beams)
            {
                NativeMethods.GetMeshBeams(amg2d, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void GetMeshBeams(BeamDef[] beams)
        {
            // Beams use two ints each, e.g. beam i reads bm[2i] and bm[2i + 1]; every BeamDef slot
            // must already exist.
            int[] bm = new int[beams.Length * 2];
            GetMeshBeams(bm);
            for (int i = 0; i < beams.Length; i++)
            {
                (beams[i].n1, beams[i].n2) = (bm[i * 2], bm[i * 2 + 1]);
            }
        }

        public unsafe void dst_AddADensityWindow(double size, int n, double[] xy)
        {
            // The window size and n go alongside the pinned coordinate array; the pointer is valid
            // only during the call.
            fixed (double* ptr = xy)
            {
                NativeMethods.dst_AddADensityWindow(amg2d, size, n, ptr);
            }
            GC.KeepAlive(this);
        }

        public unsafe void dst_SetDensityPoints(int n, double[] v)
        {
            // v is pinned and passed with n only; its layout per point is set by the native side.
            fixed (double* ptr = v)
            {
                NativeMethods.dst_SetDensityPoints(amg2d, n, ptr);
            }
            GC.KeepAlive(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Native memory is freed only on this path, when Dispose is called directly.
            if (disposing)
            {
                DestroyNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            // After the native object is gone there is nothing left for finalization to do, so
            // finalization is suppressed.
            GC.SuppressFinalize(this);
            GC.KeepAlive(this);
        }
    }
}
