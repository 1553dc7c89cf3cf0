using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Domains: finding, adding, copying, moving, removing and measuring them.
public partial class MeshModel
{
    public void MoveToCentroid() => throw new NotImplementedException();
    public int AutoDefineDomains(bool split) => throw new NotImplementedException();
    public void AutoDefineDomainsByLayer() => throw new NotImplementedException();
    public void RemoveInnerDomains() => throw new NotImplementedException();
    public int CheckCoincidentDomains() => throw new NotImplementedException();
    public int AddADomain() => throw new NotImplementedException();
    public int AddADomain(string pntfile) => throw new NotImplementedException();
    public void AddDomainsFrom(MeshModel amg) => throw new NotImplementedException();
    public void MoveLayerTo(string layer, MeshModel amg) => throw new NotImplementedException();
    public void MoveLayerTo(int ilayer, MeshModel amg) => throw new NotImplementedException();
    public int GetNumOfLoopInDomain(int dno) => throw new NotImplementedException();
    public void RemoveADomain(int dno) => throw new NotImplementedException();
    public int GetNumOfDomains() => throw new NotImplementedException();
    public void RemoveAllDomains() => throw new NotImplementedException();
    public void SetDomainType(int dno, int type) => throw new NotImplementedException();
    public int GetDomainType(int dno) => throw new NotImplementedException();
    public void SetDomainName(int dno, string name) => throw new NotImplementedException();
    public string GetDomainName(int dno) => throw new NotImplementedException();
    public bool isSimplyPolygon(int dno) => throw new NotImplementedException();
    public int GetVertexNum(int dno) => throw new NotImplementedException();
    public void AutoCalVertexType(int dno) => throw new NotImplementedException();
    public int CheckVertexType(int dno) => throw new NotImplementedException();
    public int AutoAdjustVertexType(int dno) => throw new NotImplementedException();
    public int DomainIsOutmost(int dno) => throw new NotImplementedException();
    public int DomainHasLine(int dno, int lno) => throw new NotImplementedException();
    public int GetDomainLnsArraySize(int dno) => throw new NotImplementedException();
    public double GetDomainArea(int dno) => throw new NotImplementedException();
    public double GetDomainPerimeter(int dno) => throw new NotImplementedException();
    public double GetDomainOutPerimeter(int dno) => throw new NotImplementedException();
    public double GetDomainApprThickness(int dno) => throw new NotImplementedException();
    public void GetDomainCentroid(int dno, out double cx, out double cy) => throw new NotImplementedException();
    public void GetCentroid(out double cx, out double cy) => throw new NotImplementedException();
    public int NumOfRightAngleInDomain(int dno, double tol) => throw new NotImplementedException();
    public int NumOfFlatAngleInDomain(int dno, double tol) => throw new NotImplementedException();
    public int NumOfLinesInDomain(int dno) => throw new NotImplementedException();
    public int IsPointInDomain(double x, double y, int dno) => throw new NotImplementedException();

}
