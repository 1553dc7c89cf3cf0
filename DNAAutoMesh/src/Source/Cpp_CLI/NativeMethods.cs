/*
 * Gives native callers static entry points that each take a pointer to a CAutoMesh2D, whose handle
 * field holds a GCHandle to a RegionMesher. ConstructAutoMesh2D must run first to fill that
 * handle, every other call finds the engine through E, and DestructAutoMesh2D frees the handle,
 * after which no call may use that pointer. Native arrays are copied into managed ones by
 * Module1.Arr with an explicit count of doubles, C strings become strings, and results go back
 * through Module1.Copy into caller buffers or through out pointers.
 */
using System.Runtime.InteropServices;

namespace automesh2dcs;

/// <summary>
/// Native-side object; its only field is the GCHandle, stored as an integer.
/// </summary>
public struct CAutoMesh2D
{
    public nint handle;
}

// The unmanaged entry points of automesh2d, each forwarding to the managed engine (RegionMesher).
public static unsafe class NativeMethods
{
    /// <summary>
    /// Allocation goes through NativeMemory; the size given on delete is ignored.
    /// </summary>
    public static void* OperatorNew(ulong size) => NativeMemory.Alloc((nuint)size);
    public static void* OperatorNewArray(ulong size) => NativeMemory.Alloc((nuint)size);
    public static void OperatorDelete(void* p, ulong size) => NativeMemory.Free(p);
    public static void CallOperatorDelete(void* p) => NativeMemory.Free(p);
    /// <summary>
    /// Module1.Hold is given the new RegionMesher and the address of the handle field to fill.
    /// </summary>
    public static CAutoMesh2D* ConstructAutoMesh2D(CAutoMesh2D* p) => Module1.Hold(p, &p->handle, new RegionMesher());
    /// <summary>
    /// Frees only the GCHandle so the engine can be collected; the memory of p is not freed here.
    /// </summary>
    public static void DestructAutoMesh2D(CAutoMesh2D* p) => GCHandle.FromIntPtr(p->handle).Free();
    /// <summary>
    /// The handle's Target is the engine; a pointer never constructed or already destructed has no
    /// valid handle.
    /// </summary>
    static RegionMesher E(CAutoMesh2D* p) => (RegionMesher)GCHandle.FromIntPtr(p->handle).Target;

    public static void SetCallback(CAutoMesh2D* p, void* callback) => E(p).SetCallback((nint)callback);
    public static void SetPrgCallback(CAutoMesh2D* p, void* callback) => E(p).SetPrgCallback((nint)callback);
    public static void SetFitTol(CAutoMesh2D* p, double dtol, double atol) => E(p).SetFitTol(dtol, atol);
    public static void SetTolerance(CAutoMesh2D* p, double eps) => E(p).SetTolerance(eps);
    public static int GetGeometryPntNum(CAutoMesh2D* p) => E(p).GetGeometryPntNum();
    public static int GetGeometryLnNum(CAutoMesh2D* p) => E(p).GetGeometryLnNum();
    public static int GetGeometryLnSize(CAutoMesh2D* p, int lno) => E(p).GetGeometryLnSize(lno);
    public static int GetGeometryDnNum(CAutoMesh2D* p) => E(p).GetGeometryDnNum();
    public static int GetGeometryDnSize(CAutoMesh2D* p, int dno) => E(p).GetGeometryDnSize(dno);
    public static int GetGeometryErrorNum(CAutoMesh2D* p) => E(p).GetGeometryErrorNum();
    public static int GetBoundaryNodeNum(CAutoMesh2D* p) => E(p).GetBoundaryNodeNum();
    /// <summary>
    /// xy holds nnode x, y pairs, so 2 * nnode doubles are read.
    /// </summary>
    public static double GetElementQuality(CAutoMesh2D* p, int Qtype, int nnode, double* xy) => E(p).GetElementQuality(Qtype, nnode, Module1.Arr(xy, 2 * nnode));
    public static void SetMeshSize(CAutoMesh2D* p, double meshSize) => E(p).SetMeshSize(meshSize);
    public static void SetInodgen(CAutoMesh2D* p, int imode, double meshsize) => E(p).SetInodgen(imode, meshsize);
    public static void SetInternalMeshsize(CAutoMesh2D* p, double meshsize) => E(p).SetInternalMeshsize(meshsize);
    public static void SetParameter(CAutoMesh2D* p, int no, int val) => E(p).SetParameter(no, val);
    public static void dst_SetGridNumber(CAutoMesh2D* p, int nGridX, int nGridY) => E(p).dst_SetGridNumber(nGridX, nGridY);
    public static void dst_SetParameters(CAutoMesh2D* p, int numel, double ratio, double bnd_mshSize) => E(p).dst_SetParameters(numel, ratio, bnd_mshSize);
    public static void dst_GenDenByPts(CAutoMesh2D* p) => E(p).dst_GenDenByPts();
    public static void dst_GenDenByWnd(CAutoMesh2D* p, double outwinsize) => E(p).dst_GenDenByWnd(outwinsize);
    public static void dst_GenDenByNum(CAutoMesh2D* p, int numel) => E(p).dst_GenDenByNum(numel);
    public static void dst_GenUniformDen(CAutoMesh2D* p, double mshSize) => E(p).dst_GenUniformDen(mshSize);
    /// <summary>
    /// The sbyte pointers are zero-terminated C strings read into .NET strings.
    /// </summary>
    public static int dst_GenDenByDEM(CAutoMesh2D* p, sbyte* demFile, double maxsize, double minsize, double meansize, int nGrad) => E(p).dst_GenDenByDEM(new string(demFile), maxsize, minsize, meansize, nGrad);
    public static int dst_ReadDenFile(CAutoMesh2D* p, sbyte* dstFile) => E(p).dst_ReadDenFile(new string(dstFile));
    public static int Run(CAutoMesh2D* p) => E(p).Run();
    public static int Paving(CAutoMesh2D* p) => E(p).Paving();
    public static int Delaunay(CAutoMesh2D* p) => E(p).Delaunay();
    public static int AFM2D(CAutoMesh2D* p) => E(p).AFM2D();
    public static int Grid(CAutoMesh2D* p, int nx, int ny) => E(p).Grid(nx, ny);
    public static int DeDomain(CAutoMesh2D* p) => E(p).DeDomain();
    public static int GetNumOfNodes(CAutoMesh2D* p) => E(p).GetNumOfNodes();
    public static int GetNumOfElements(CAutoMesh2D* p) => E(p).GetNumOfElements();
    public static int GetNumOfBeams(CAutoMesh2D* p) => E(p).GetNumOfBeams();
    public static int OutputMeshToTxt(CAutoMesh2D* p, sbyte* mshFileName) => E(p).OutputMeshToTxt(new string(mshFileName));
    public static int IsMeshingRunning(CAutoMesh2D* p) => E(p).IsMeshingRunning();
    public static void TerminateMeshing(CAutoMesh2D* p) => E(p).TerminateMeshing();
    /// <summary>
    /// The out arguments write straight into the caller's six int locations.
    /// </summary>
    public static void GetMeshingProgress(CAutoMesh2D* p, int* total_domains, int* cur_domain, int* istage, int* nlp, int* numel, int* percent) => E(p).GetMeshingProgress(out *total_domains, out *cur_domain, out *istage, out *nlp, out *numel, out *percent);
    /// <summary>
    /// Four doubles per point: x, y, size, type.
    /// </summary>
    public static void SetOuterBoundary1(CAutoMesh2D* p, int n, double* pts) => E(p).SetOuterBoundary1(n, Module1.Arr(pts, 4 * n));
    public static void SetInnerBoundary1(CAutoMesh2D* p, int n, double* pts) => E(p).SetInnerBoundary1(n, Module1.Arr(pts, 4 * n));
    public static void SetConstraintLine1(CAutoMesh2D* p, int n, double* pts) => E(p).SetConstraintLine1(n, Module1.Arr(pts, 4 * n));
    public static void SetConstraintPoint(CAutoMesh2D* p, double x, double y, double size, int type) => E(p).SetConstraintPoint(x, y, size, type);
    /// <summary>
    /// Two doubles per point; RegionMesher widens them to four.
    /// </summary>
    public static void SetOuterBoundary2(CAutoMesh2D* p, int n, double* xy) => E(p).SetOuterBoundary2(n, Module1.Arr(xy, 2 * n));
    public static void SetConstraintLine2(CAutoMesh2D* p, int n, double* xy) => E(p).SetConstraintLine2(n, Module1.Arr(xy, 2 * n));
    /// <summary>
    /// The caller's buffers must be as large as the arrays copied; for beams that is 2 *
    /// GetNumOfBeams ints.
    /// </summary>
    public static void GetMeshNodes(CAutoMesh2D* p, double* xy) => Module1.Copy(E(p).GetMeshNodes(), xy);
    public static void GetMeshElements(CAutoMesh2D* p, int* elements) => Module1.Copy(E(p).GetMeshElements(), elements);
    public static void GetMeshBeams(CAutoMesh2D* p, int* beams) => Module1.Copy(E(p).GetMeshBeams(), beams);
    public static void dst_AddADensityWindow(CAutoMesh2D* p, double size, int n, double* xy) => E(p).dst_AddADensityWindow(size, n, Module1.Arr(xy, 2 * n));
    /// <summary>
    /// Four doubles are read for each of the n entries.
    /// </summary>
    public static void dst_SetDensityPoints(CAutoMesh2D* p, int n, double* v) => E(p).dst_SetDensityPoints(n, Module1.Arr(v, 4 * n));
}
