using System;
using System.Collections.Generic;
using System.Linq;

namespace automesh2dcs;

// Points and lines: reading, removing, merging, simplifying, composite curves.
public partial class MeshModel
{
    public void SetTolerance(double eps) => throw new NotImplementedException();
    public void GetPoint(int no, out double x, out double y) => throw new NotImplementedException();
    public int IsAPointUsed(int no) => throw new NotImplementedException();
    public void RemoveAPoint(int no) => throw new NotImplementedException();
    public int GetNumOfPoints() => throw new NotImplementedException();
    public void RemoveFreePoints() => throw new NotImplementedException();
    public void MergePoints() => throw new NotImplementedException();
    public void MergeLines() => throw new NotImplementedException();
    public int IsALineUsed(int no) => throw new NotImplementedException();
    public void RemoveALine(int no) => throw new NotImplementedException();
    public int GetNumOfLines() => throw new NotImplementedException();
    public void RemoveFreeLines() => throw new NotImplementedException();
    public int GetLineLayer(int no) => throw new NotImplementedException();
    public string GetLayerName(int no) => throw new NotImplementedException();
    public int GetLineType(int no) => throw new NotImplementedException();
    public void GetStLine(int no, out double x1, out double y1, out double x2, out double y2) => throw new NotImplementedException();
    public void GetStLine(int no, out int n1, out int n2) => throw new NotImplementedException();
    public int GetStLineNo(int n1, int n2) => throw new NotImplementedException();
    public int GetArcNo(int n1, int n2, int n3) => throw new NotImplementedException();
    public int GetCircleNo(int n, double r) => throw new NotImplementedException();
    public void GetCurvePos(int no, double r, out double x, out double y) => throw new NotImplementedException();
    public void GetArc(int no, out double x1, out double y1, out double x2, out double y2, out double x3, out double y3) => throw new NotImplementedException();
    public void GetArc(int no, out int n1, out int n2, out int n3) => throw new NotImplementedException();
    public void GetCircle(int no, out double x, out double y, out double r) => throw new NotImplementedException();
    public void GetCircle(int no, out int n, out double r) => throw new NotImplementedException();
    public void GetEllipse(int no, out double x, out double y, out double r1, out double r2, out double ang, out double a1, out double a2) => throw new NotImplementedException();
    public void GetEllipse(int no, out int n, out double r1, out double r2, out double ang, out double a1, out double a2) => throw new NotImplementedException();
    public int GetNumlnOnVtpline(int no) => throw new NotImplementedException();
    public void GetSptline(int no, out int n1, out int n2, out int lineno, out double rs, out double re) => throw new NotImplementedException();
    public string LineProperty(int no) => throw new NotImplementedException();
    public int IsLineInterSection(int l1, int l2) => throw new NotImplementedException();
    public void SimplifyLines(double ang) => throw new NotImplementedException();
    public void CompositeCurves(double ang) => throw new NotImplementedException();
    public void DelCompCurves() => throw new NotImplementedException();
    public double GetLineLen(int no) => throw new NotImplementedException();
    public void GetMaxMinLineLen(out double max, out double min) => throw new NotImplementedException();

}
