using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Line and domain meshing, the whole mesh and .msh files.
public partial class MeshModel
{
    public int ImportMshFile(string mshfile) => throw new NotImplementedException();
    public int SaveMshToFile(int dno, string mshfile) => throw new NotImplementedException();
    public int SaveMshToFile(string mshfile) => throw new NotImplementedException();
    public void RemoveAll() => throw new NotImplementedException();
    public void RemoveMesh(int dno) => throw new NotImplementedException();
    public void RemoveMesh() => throw new NotImplementedException();
    public bool GetFixedOption(int no) => throw new NotImplementedException();
    public void MeshALine(int no, int ninterval, double ratio) => throw new NotImplementedException();
    public void RemoveNodesOnLine(int no) => throw new NotImplementedException();
    public void RemoveAllNodesOnLines() => throw new NotImplementedException();
    public int AutoEvenNodesAdjust(int dno) => throw new NotImplementedException();
    public int AutoEvenNodesAdjust() => throw new NotImplementedException();
    public int GetNumNodesOnLine(int no) => throw new NotImplementedException();
    public void SetInternalMeshsize(double size) => throw new NotImplementedException();
    public void SetMeshSize(double size) => throw new NotImplementedException();
    public int GenMeshInDomain(int dno, int alg) => throw new NotImplementedException();
    public int GenMeshAllDomains(int alg) => throw new NotImplementedException();
    public int GetNumOfNodes() => throw new NotImplementedException();
    public int GetNumOfNodes(int dno) => throw new NotImplementedException();
    public int GetNumOfElements() => throw new NotImplementedException();
    public int GetNumOfElements(int dno) => throw new NotImplementedException();
    public void MergeMeshes() => throw new NotImplementedException();
    public int GetNumOfNodes8() => throw new NotImplementedException();
    public void GetElementCentroid(int dno, int eno, out double cx, out double cy) => throw new NotImplementedException();
    public void GetElementCentroid(int eno, out double cx, out double cy) => throw new NotImplementedException();
    public double GetElementArea(int dno, int eno) => throw new NotImplementedException();
    public double GetElementArea(int eno) => throw new NotImplementedException();
    public void MeshAllLines(double size, bool bEven) => throw new NotImplementedException();
    public void SetFixedOption(int no, bool bfixed) => throw new NotImplementedException();
    public void MeshALine(int no, double size, bool bEven) => throw new NotImplementedException();
    public double[] GetMeshNodes(int dno) => throw new NotImplementedException();
    public double[] GetMeshNodes() => throw new NotImplementedException();
    public int[] GetMeshElements(int dno) => throw new NotImplementedException();
    public (int[] elements, int[] domains) GetMeshElements() => throw new NotImplementedException();
    public int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg) => throw new NotImplementedException();
    public void SetMesh(int numnp, double[] xy, int numel, int[] elements) => throw new NotImplementedException();
    public (double[] nodes, int[] elements) Get8NodeMesh() => throw new NotImplementedException();
}
