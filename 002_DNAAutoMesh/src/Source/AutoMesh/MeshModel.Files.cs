using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// File formats: DXF, shapefile, .geo, 9-node .msh, and beam meshing.
public partial class MeshModel
{
    public int ImportDxfFile(string dxffile) => throw new NotImplementedException();
    public int ExportDxfFile(string dxffile) => throw new NotImplementedException();
    public int ImportShpFile(string shpfile) => throw new NotImplementedException();
    public int ExportShpFile(string shpfile) => throw new NotImplementedException();
    public int ImportGeoFile(string geofile) => throw new NotImplementedException();
    public int ExportGeoFile(string geofile) => throw new NotImplementedException();
    public int SaveMshToShpFile(int dno, string shpfile) => throw new NotImplementedException();
    public int SaveMshToShpFile(string shpfile) => throw new NotImplementedException();
    public int Save9NodeMshToFile(int dno, string mshfile) => throw new NotImplementedException();
    public int Save9NodeMshToFile(string mshfile) => throw new NotImplementedException();
    public int GetNumptOnPolyline(int no) => throw new NotImplementedException();
    public int GetNumptOnSpline(int no) => throw new NotImplementedException();
    public int AutoMeshForBeam1(string dxffile, double meshsize) => throw new NotImplementedException();
    public int AutoMeshForBeam2(string dxffile, double meshsize) => throw new NotImplementedException();
    public void SetPolylineMeshPars(double ang, double dis, bool keepEnd) => throw new NotImplementedException();

    // The mesh node parameters of a polyline (type 5) meshed at about size, as SetPolylineMeshPars says; MeshALine uses it.
    public List<double> PolylineNodes(Line l, double size) => throw new NotImplementedException();

}
