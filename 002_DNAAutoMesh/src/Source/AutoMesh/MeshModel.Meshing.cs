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
    public void RemoveMesh(int dno) => Dms[dno - 1].Msh = new Mesh();
    public void RemoveMesh()
    {
        Whole = new Mesh();
        foreach (var d in Dms) d.Msh = new Mesh();
    }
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
    public int GetNumOfNodes() => Whole.N.Count;
    public int GetNumOfNodes(int dno) => Dms[dno - 1].Msh.N.Count;
    public int GetNumOfElements() => Whole.E.Count;
    public int GetNumOfElements(int dno) => Dms[dno - 1].Msh.E.Count;
    public void MergeMeshes() => throw new NotImplementedException();
    public int GetNumOfNodes8() => throw new NotImplementedException();
    public void GetElementCentroid(int dno, int eno, out double cx, out double cy) => throw new NotImplementedException();
    public void GetElementCentroid(int eno, out double cx, out double cy) => throw new NotImplementedException();
    public double GetElementArea(int dno, int eno) => throw new NotImplementedException();
    public double GetElementArea(int eno) => throw new NotImplementedException();
    public void MeshAllLines(double size, bool bEven) => throw new NotImplementedException();
    public void SetFixedOption(int no, bool bfixed) => throw new NotImplementedException();
    public void MeshALine(int no, double size, bool bEven) => throw new NotImplementedException();
    public double[] GetMeshNodes(int dno) => Dms[dno - 1].Msh.N.SelectMany(p => new[] { p.X, p.Y }).ToArray();
    public double[] GetMeshNodes() => Whole.N.SelectMany(p => new[] { p.X, p.Y }).ToArray();
    public int[] GetMeshElements(int dno) => Dms[dno - 1].Msh.E.SelectMany(e => e).ToArray();
    public (int[] elements, int[] domains) GetMeshElements() => (Whole.E.SelectMany(e => e).ToArray(), Whole.E.Select((e, i) => i < Whole.Dom.Count ? Whole.Dom[i] : 0).ToArray());
    public int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg) => throw new NotImplementedException();
    public void SetMesh(int numnp, double[] xy, int numel, int[] elements)
    {
        Whole = new Mesh();
        for (int i = 0; i < numnp; i++) Whole.N.Add(new V2(xy[2 * i], xy[2 * i + 1]));
        for (int i = 0; i < numel; i++) Whole.E.Add(elements[(4 * i)..(4 * i + 4)]);
    }
    public (double[] nodes, int[] elements) Get8NodeMesh() => throw new NotImplementedException();
}
