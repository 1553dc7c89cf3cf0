using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Element quality, mesh validity, cleanup, smoothing and structured meshes.
public partial class MeshModel
{
    public int GenerateStructuredMesh(int dno, double size, int iopt) => throw new NotImplementedException();
    public int GenerateAllStructuredMesh(double size, int iopt) => throw new NotImplementedException();
    public int GenerateMeshForThinWall(int dno, double size) => throw new NotImplementedException();
    public int GenerateMeshForConcrete(int dno, double size) => throw new NotImplementedException();
    public void MeshTopologyCleanUp() => throw new NotImplementedException();
    public void MeshTopologyCleanUp(int dno) => throw new NotImplementedException();
    public void LocalImprove(int dno, int alg) => throw new NotImplementedException();
    public void SmoothMesh(int dno, int alg) => throw new NotImplementedException();
    public bool CheckMeshValid(int dno) => throw new NotImplementedException();
    public bool CheckMeshValid() => throw new NotImplementedException();
    public double GetElementQuality(int iQtype, int elno) => throw new NotImplementedException();
    public double GetElementQuality(int dno, int iQtype, int elno) => throw new NotImplementedException();

}
