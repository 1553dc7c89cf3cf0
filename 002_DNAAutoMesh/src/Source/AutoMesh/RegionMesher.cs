using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// The engine behind automesh2d: builds its region in a MeshModel and meshes it with the one Mesher.
public class RegionMesher
{
    public void SetCallback(nint callback) => throw new NotImplementedException();
    public void SetPrgCallback(nint callback) => throw new NotImplementedException();
    public void SetFitTol(double dtol, double atol) => throw new NotImplementedException();
    public void SetTolerance(double eps) => throw new NotImplementedException();
    public int GetGeometryPntNum() => throw new NotImplementedException();
    public int GetGeometryLnNum() => throw new NotImplementedException();
    public int GetGeometryLnSize(int lno) => throw new NotImplementedException();
    public int GetGeometryDnNum() => throw new NotImplementedException();
    public int GetGeometryDnSize(int dno) => throw new NotImplementedException();
    public int GetGeometryErrorNum() => throw new NotImplementedException();
    public int GetBoundaryNodeNum() => throw new NotImplementedException();
    public double GetElementQuality(int Qtype, int nnode, double[] xy) => throw new NotImplementedException();
    public void SetMeshSize(double meshSize) => throw new NotImplementedException();
    public void SetInodgen(int imode, double meshsize) => throw new NotImplementedException();
    public void SetInternalMeshsize(double meshsize) => throw new NotImplementedException();
    public void SetParameter(int no, int val) => throw new NotImplementedException();
    public void dst_SetGridNumber(int nGridX, int nGridY) => throw new NotImplementedException();
    public void dst_SetParameters(int numel, double ratio, double bnd_mshSize) => throw new NotImplementedException();
    public void dst_GenDenByPts() => throw new NotImplementedException();
    public void dst_GenDenByWnd(double outwinsize) => throw new NotImplementedException();
    public void dst_GenDenByNum(int numel) => throw new NotImplementedException();
    public void dst_GenUniformDen(double mshSize) => throw new NotImplementedException();
    public int dst_GenDenByDEM(string demFile, double maxsize, double minsize, double meansize, int nGrad) => throw new NotImplementedException();
    public int dst_ReadDenFile(string dstFile) => throw new NotImplementedException();
    public int Run() => throw new NotImplementedException();
    public int Paving() => throw new NotImplementedException();
    public int Delaunay() => throw new NotImplementedException();
    public int AFM2D() => throw new NotImplementedException();
    public int Grid(int nx, int ny) => throw new NotImplementedException();
    public int DeDomain() => throw new NotImplementedException();
    public int GetNumOfNodes() => throw new NotImplementedException();
    public int GetNumOfElements() => throw new NotImplementedException();
    public int GetNumOfBeams() => throw new NotImplementedException();
    public int OutputMeshToTxt(string mshFileName) => throw new NotImplementedException();
    public int IsMeshingRunning() => throw new NotImplementedException();
    public void TerminateMeshing() => throw new NotImplementedException();
    public void GetMeshingProgress(out int total_domains, out int cur_domain, out int istage, out int nlp, out int numel, out int percent) => throw new NotImplementedException();
    public void SetOuterBoundary1(int n, double[] pts) => throw new NotImplementedException();
    public void SetInnerBoundary1(int n, double[] pts) => throw new NotImplementedException();
    public void SetConstraintLine1(int n, double[] pts) => throw new NotImplementedException();
    public void SetConstraintPoint(double x, double y, double size, int type) => throw new NotImplementedException();
    public void SetOuterBoundary2(int n, double[] xy) => throw new NotImplementedException();
    public void SetConstraintLine2(int n, double[] xy) => throw new NotImplementedException();
    public double[] GetMeshNodes() => throw new NotImplementedException();
    public int[] GetMeshElements() => throw new NotImplementedException();
    public int[] GetMeshBeams() => throw new NotImplementedException();
    public void dst_AddADensityWindow(double size, int n, double[] xy) => throw new NotImplementedException();
    public void dst_SetDensityPoints(int n, double[] v) => throw new NotImplementedException();
}
