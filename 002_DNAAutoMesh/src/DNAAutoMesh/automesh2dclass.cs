using System;
using System.Runtime.InteropServices;

namespace automesh2dcs;

public class automesh2dui : IDisposable
{
    private unsafe CAutomesh2DUI* amg2d;

    public unsafe automesh2dui()
    {
        CAutomesh2DUI* ptr = (CAutomesh2DUI*)Module1.@new(8);
        bool flag = false;
        CAutomesh2DUI* new2dui;
        try
        {
            if (ptr != null)
            {
                new2dui = Module1.bkv(ptr);
                flag = true;
            }
            else
            {
                new2dui = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                Module1.delete(ptr, 8);
            }
        }
        amg2d = new2dui;
        GC.KeepAlive(this);
    }

    private unsafe void DestroyNative()
    {
        CAutomesh2DUI* ptr = amg2d;
        if (ptr != null)
        {
            Module1.bfj(ptr);
            Module1.delete(ptr, 8);
            amg2d = null;
        }
        GC.KeepAlive(this);
    }

    public unsafe CAutomesh2DUI* GetObj()
    {
        return amg2d;
    }

    public unsafe void SetTolerance(double eps)
    {
        Module1.bku(amg2d, eps);
        GC.KeepAlive(this);
    }

    public unsafe int ImportDxfFile(string dxffile)
    {
        int result = Module1.bkt(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportDxfFile(string dxffile)
    {
        int result = Module1.bks(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportShpFile(string shpfile)
    {
        int result = Module1.bkr(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportShpFile(string shpfile)
    {
        int result = Module1.bkq(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportGeoFile(string geofile)
    {
        int result = Module1.bkp(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(geofile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ExportGeoFile(string geofile)
    {
        int result = Module1.bko(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(geofile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int ImportMshFile(string mshfile)
    {
        int result = Module1.bkn(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToFile(int dno, string mshfile)
    {
        int result = Module1.bkm(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToFile(string mshfile)
    {
        int result = Module1.bkm(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToShpFile(int dno, string shpfile)
    {
        int result = Module1.bkl(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int SaveMshToShpFile(string shpfile)
    {
        int result = Module1.bkl(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(shpfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int Save9NodeMshToFile(int dno, string mshfile)
    {
        int result = Module1.bkk(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int Save9NodeMshToFile(string mshfile)
    {
        int result = Module1.bkk(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(mshfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAll()
    {
        Module1.bkj(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveMesh(int dno)
    {
        Module1.bki(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveMesh()
    {
        Module1.bki(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MoveToCentroid()
    {
        Module1.bkg(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int AddAPoint(double x, double y, double size, int type)
    {
        int result = Module1.bkf(amg2d, x, y, size, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAPointNoCheck(double x, double y, double size, int type)
    {
        int result = Module1.bke(amg2d, x, y, size, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetPoint(int no, double* x, double* y)
    {
        Module1.bkd(amg2d, no, x, y);
        GC.KeepAlive(this);
    }

    public unsafe int IsAPointUsed(int no)
    {
        int result = Module1.bkc(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAPoint(int no)
    {
        Module1.bkb(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfPoints()
    {
        int result = Module1.bka(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveFreePoints()
    {
        Module1.bjz(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MergePoints()
    {
        Module1.bjy(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MergeLines()
    {
        Module1.bjx(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int AddAStLine(int n1, int n2, int type)
    {
        int result = Module1.bjw(amg2d, n1, n2, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAStLine(double x1, double y1, double x2, double y2)
    {
        int result = Module1.bjw(amg2d, x1, y1, x2, y2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnArc(int n1, int n2, int n3, int type)
    {
        int result = Module1.bjv(amg2d, n1, n2, n3, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnArc(double x1, double y1, double x2, double y2, double x3, double y3)
    {
        int result = Module1.bjv(amg2d, x1, y1, x2, y2, x3, y3);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddACircle(int no, double radius, int type)
    {
        int result = Module1.bju(amg2d, no, radius, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddACircle(double x, double y, double r)
    {
        int result = Module1.bju(amg2d, x, y, r);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnEllipse(int no, double r1, double r2, double ang, double a1, double a2, int type)
    {
        int result = Module1.bjs(amg2d, no, r1, r2, ang, a1, a2, type);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddAnEllipse(double x, double y, double r1, double r2, double ang, double a1, double a2)
    {
        int result = Module1.bjs(amg2d, x, y, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddASptline(int n1, int n2, int lineno, double rs, double re)
    {
        int result = Module1.bjp(amg2d, n1, n2, lineno, rs, re);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int IsALineUsed(int no)
    {
        int result = Module1.bjo(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveALine(int no)
    {
        Module1.bjn(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfLines()
    {
        int result = Module1.bjm(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveFreeLines()
    {
        Module1.bjl(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int GetLineLayer(int no)
    {
        int result = Module1.bjk(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe string GetLayerName(int no)
    {
        string stringAnsi = Marshal.PtrToStringAnsi((IntPtr)Module1.bjj(amg2d, no));
        GC.KeepAlive(this);
        return stringAnsi;
    }

    public unsafe int GetLineType(int no)
    {
        int result = Module1.bji(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetStLine(int no, double* x1, double* y1, double* x2, double* y2)
    {
        Module1.biw(amg2d, no, x1, y1, x2, y2);
        GC.KeepAlive(this);
    }

    public unsafe void GetStLine(int no, int* n1, int* n2)
    {
        Module1.biw(amg2d, no, n1, n2);
        GC.KeepAlive(this);
    }

    public unsafe int GetStLineNo(int n1, int n2)
    {
        int result = Module1.bjh(amg2d, n1, n2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetArcNo(int n1, int n2, int n3)
    {
        int result = Module1.bjg(amg2d, n1, n2, n3);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetCircleNo(int n, double r)
    {
        int result = Module1.bjf(amg2d, n, r);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetCurvePos(int no, double r, double* x, double* y)
    {
        Module1.bje(amg2d, no, r, x, y);
        GC.KeepAlive(this);
    }

    public unsafe void GetArc(int no, double* x1, double* y1, double* x2, double* y2, double* x3, double* y3)
    {
        Module1.biv(amg2d, no, x1, y1, x2, y2, x3, y3);
        GC.KeepAlive(this);
    }

    public unsafe void GetArc(int no, int* n1, int* n2, int* n3)
    {
        Module1.biv(amg2d, no, n1, n2, n3);
        GC.KeepAlive(this);
    }

    public unsafe void GetCircle(int no, double* x, double* y, double* r)
    {
        Module1.biu(amg2d, no, x, y, r);
        GC.KeepAlive(this);
    }

    public unsafe void GetCircle(int no, int* n, double* r)
    {
        Module1.biu(amg2d, no, n, r);
        GC.KeepAlive(this);
    }

    public unsafe void GetEllipse(int no, double* x, double* y, double* r1, double* r2, double* ang, double* a1, double* a2)
    {
        Module1.bjd(amg2d, no, x, y, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
    }

    public unsafe void GetEllipse(int no, int* n, double* r1, double* r2, double* ang, double* a1, double* a2)
    {
        Module1.bjd(amg2d, no, n, r1, r2, ang, a1, a2);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumptOnPolyline(int no)
    {
        int result = Module1.bjc(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumptOnSpline(int no)
    {
        int result = Module1.bja(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumlnOnVtpline(int no)
    {
        int result = Module1.biy(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetSptline(int no, int* n1, int* n2, int* lineno, double* rs, double* re)
    {
        Module1.bix(amg2d, no, n1, n2, lineno, rs, re);
        GC.KeepAlive(this);
    }

    public unsafe void LineProperty(int no, out string str)
    {
        sbyte* ptr = stackalloc sbyte[256];
        Module1.bir(amg2d, no, ptr);
        str = Marshal.PtrToStringAnsi((IntPtr)ptr);
        GC.KeepAlive(this);
    }

    public unsafe int IsLineInterSection(int l1, int l2)
    {
        int result = Module1.biq(amg2d, l1, l2);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoDefineDomains()
    {
        int result = Module1.bin(amg2d, true);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void AutoDefineDomainsByLayer()
    {
        Module1.bim(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveInnerDomains()
    {
        Module1.bil(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int CheckCoincidentDomains()
    {
        int result = Module1.bik(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SimplifyLines(double ang)
    {
        Module1.bij(amg2d, ang);
        GC.KeepAlive(this);
    }

    public unsafe void CompositeCurves(double ang)
    {
        Module1.bii(amg2d, ang);
        GC.KeepAlive(this);
    }

    public unsafe void DelCompCurves()
    {
        Module1.bih(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int AddADomain()
    {
        int result = Module1.big(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddADomain(string pntfile)
    {
        int result = Module1.big(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(pntfile));
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void AddDomainsFrom(automesh2dui amg)
    {
        bool flag = false;
        try
        {
            Module1.bie(amg2d, amg.amg2d);
            flag = true;
        }
        finally
        {
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    public unsafe void MoveLayerTo(string layer, automesh2dui amg)
    {
        bool flag = false;
        try
        {
            Module1.bid(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(layer), amg.amg2d);
            flag = true;
        }
        finally
        {
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    public unsafe void MoveLayerTo(int ilayer, automesh2dui amg)
    {
        bool flag = false;
        try
        {
            Module1.bid(amg2d, ilayer, amg.amg2d);
            flag = true;
        }
        finally
        {
            if (!flag && amg != null)
            {
                amg.Dispose();
            }
        }

        if (amg != null)
        {
            amg.Dispose(disposing: true);
            GC.SuppressFinalize(amg);
            GC.KeepAlive(amg);
        }

        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfLoopInDomain(int dno)
    {
        int result = Module1.bib(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveADomain(int dno)
    {
        Module1.bia(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfDomains()
    {
        int result = Module1.bhz(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void RemoveAllDomains()
    {
        Module1.bhy(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void SetDomainType(int dno, int type)
    {
        Module1.bhx(amg2d, dno, type);
        GC.KeepAlive(this);
    }

    public unsafe int GetDomainType(int dno)
    {
        int result = Module1.bhw(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetDomainName(int dno, string name)
    {
        Module1.bhv(amg2d, dno, (sbyte*)Marshal.StringToHGlobalAnsi(name));
        GC.KeepAlive(this);
    }

    public unsafe string GetDomainName(int dno)
    {
        string stringAnsi = Marshal.PtrToStringAnsi((IntPtr)Module1.bhu(amg2d, dno));
        GC.KeepAlive(this);
        return stringAnsi;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool isSimplyPolygon(int dno)
    {
        bool result = Module1.bht(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetVertexNum(int dno)
    {
        int result = Module1.bhs(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void AutoCalVertexType(int dno)
    {
        Module1.bhr(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe int CheckVertexType(int dno)
    {
        int result = Module1.bho(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoAdjustVertexType(int dno)
    {
        int result = Module1.bhn(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int DomainIsOutmost(int dno)
    {
        int result = Module1.bhm(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int DomainHasLine(int dno, int lno)
    {
        int result = Module1.bhl(amg2d, dno, lno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateStructuredMesh(int dno, double size, int iopt)
    {
        int result = Module1.bhk(amg2d, dno, size, iopt);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateAllStructuredMesh(double size, int iopt)
    {
        int result = Module1.bhj(amg2d, size, iopt);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateMeshForThinWall(int dno, double size)
    {
        int result = Module1.bhi(amg2d, dno, size);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenerateMeshForConcrete(int dno, double size)
    {
        int result = Module1.bhh(amg2d, dno, size);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetDomainLnsArraySize(int dno)
    {
        int result = Module1.bhg(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainArea(int dno)
    {
        double result = Module1.bhe(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainPerimeter(int dno)
    {
        double result = Module1.bhd(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainOutPerimeter(int dno)
    {
        double result = Module1.bhc(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetDomainApprThickness(int dno)
    {
        double result = Module1.bhb(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetDomainCentroid(int dno, double* cx, double* cy)
    {
        Module1.bha(amg2d, dno, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe void GetCentroid(double* cx, double* cy)
    {
        Module1.bgz(amg2d, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe int NumOfRightAngleInDomain(int dno, double tol)
    {
        int result = Module1.bgy(amg2d, dno, tol);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int NumOfFlatAngleInDomain(int dno, double tol)
    {
        int result = Module1.bgx(amg2d, dno, tol);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int NumOfLinesInDomain(int dno)
    {
        int result = Module1.bgw(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int IsPointInDomain(double x, double y, int dno)
    {
        int result = Module1.bgu(amg2d, x, y, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetFixedOption(int no, [MarshalAs(UnmanagedType.U1)] bool bfixed)
    {
        Module1.bgt(amg2d, no, bfixed);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool GetFixedOption(int no)
    {
        bool result = Module1.bgs(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void MeshALine(int no, int ninterval, double ratio)
    {
        Module1.bgo(amg2d, no, ninterval, ratio);
        GC.KeepAlive(this);
    }

    public unsafe void MeshALine(int no, double size, [MarshalAs(UnmanagedType.U1)] bool bEven)
    {
        Module1.bgo(amg2d, no, size, bEven);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveNodesOnLine(int no)
    {
        Module1.bgr(amg2d, no);
        GC.KeepAlive(this);
    }

    public unsafe void MeshAllLines(double size, [MarshalAs(UnmanagedType.U1)] bool bEven)
    {
        Module1.bgq(amg2d, size, bEven);
        GC.KeepAlive(this);
    }

    public unsafe void RemoveAllNodesOnLines()
    {
        Module1.bgp(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int AutoEvenNodesAdjust(int dno)
    {
        int result = Module1.bgn(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoEvenNodesAdjust()
    {
        int result = Module1.bgn(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetPolylineMeshPars(double ang, double dis, [MarshalAs(UnmanagedType.U1)] bool keepEnd)
    {
        Module1.bgm(amg2d, ang, dis, keepEnd);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumNodesOnLine(int no)
    {
        int result = Module1.bgl(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetLineLen(int no)
    {
        double result = Module1.bgi(amg2d, no);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetMaxMinLineLen(double* max, double* min)
    {
        Module1.bgh(amg2d, max, min);
        GC.KeepAlive(this);
    }

    public unsafe void SetInternalMeshsize(double size)
    {
        Module1.bgf(amg2d, size);
        GC.KeepAlive(this);
    }

    public unsafe void SetMeshSize(double size)
    {
        Module1.bge(amg2d, size);
        GC.KeepAlive(this);
    }

    public unsafe int GenMeshInDomain(int dno, int alg)
    {
        int result = Module1.bgd(amg2d, dno, alg);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GenMeshAllDomains(int alg)
    {
        int result = Module1.bgc(amg2d, alg);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfNodes()
    {
        int result = Module1.bft(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfNodes(int dno)
    {
        int result = Module1.bft(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfElements()
    {
        int result = Module1.bfs(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int GetNumOfElements(int dno)
    {
        int result = Module1.bfs(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void MeshTopologyCleanUp()
    {
        Module1.bfu(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe void MeshTopologyCleanUp(int dno)
    {
        Module1.bfu(amg2d, dno);
        GC.KeepAlive(this);
    }

    public unsafe void LocalImprove(int dno, int alg)
    {
        Module1.bgb(amg2d, dno, alg);
        GC.KeepAlive(this);
    }

    public unsafe void SmoothMesh(int dno, int alg)
    {
        Module1.bga(amg2d, dno, alg);
        GC.KeepAlive(this);
    }

    public unsafe void MergeMeshes()
    {
        Module1.bfz(amg2d);
        GC.KeepAlive(this);
    }

    public unsafe int GetNumOfNodes8()
    {
        int result = Module1.bfx(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool CheckMeshValid(int dno)
    {
        bool result = Module1.bfp(amg2d, dno);
        GC.KeepAlive(this);
        return result;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public unsafe bool CheckMeshValid()
    {
        bool result = Module1.bfp(amg2d);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetElementQuality(int iQtype, int elno)
    {
        double result = Module1.bfo(amg2d, iQtype, elno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetElementQuality(int dno, int iQtype, int elno)
    {
        double result = Module1.bfo(amg2d, dno, iQtype, elno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetElementCentroid(int dno, int eno, double* cx, double* cy)
    {
        Module1.bfn(amg2d, dno, eno, cx, cy);
    }

    public unsafe void GetElementCentroid(int eno, double* cx, double* cy)
    {
        Module1.bfn(amg2d, eno, cx, cy);
        GC.KeepAlive(this);
    }

    public unsafe double GetElementArea(int dno, int eno)
    {
        double result = Module1.bfm(amg2d, dno, eno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe double GetElementArea(int eno)
    {
        double result = Module1.bfm(amg2d, eno);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoMeshForBeam1(string dxffile, double meshsize)
    {
        int result = Module1.bfl(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile), meshsize);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AutoMeshForBeam2(string dxffile, double meshsize)
    {
        int result = Module1.bfk(amg2d, (sbyte*)Marshal.StringToHGlobalAnsi(dxffile), meshsize);
        GC.KeepAlive(this);
        return result;
    }

    public unsafe int AddADomain(int n, int[] lines)
    {
        int result;
        fixed (int* lines2 = lines)
        {
            result = Module1.big(amg2d, n, lines2);
        }
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void GetMeshNodes(int dno, double[] nodes)
    {
        fixed (double* nodes2 = nodes)
        {
            Module1.GetMeshNodes(amg2d, dno, nodes2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void GetMeshNodes(double[] nodes)
    {
        fixed (double* nodes2 = nodes)
        {
            Module1.GetMeshNodes(amg2d, nodes2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void GetMeshElements(int dno, int[] elements)
    {
        fixed (int* elements2 = elements)
        {
            Module1.GetMeshElements(amg2d, dno, elements2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void GetMeshElements(int[] elements, int[] elementDomains)
    {
        fixed (int* elements2 = elements, elementDomains2 = elementDomains)
        {
            Module1.GetMeshElements(amg2d, elements2, elementDomains2);
        }
        GC.KeepAlive(this);
    }

    public unsafe int GenMeshByBoundaryNodes(int nloops, int[] counts, double[] xy, int alg)
    {
        int result;
        fixed (int* counts2 = counts)
        fixed (double* xy2 = xy)
        {
            result = Module1.GenMeshByBoundaryNodes(amg2d, nloops, counts2, xy2, alg);
        }
        GC.KeepAlive(this);
        return result;
    }

    public unsafe void SetMesh(int numnp, double[] xy, int numel, int[] elements)
    {
        fixed (double* xy2 = xy)
        fixed (int* elements2 = elements)
        {
            Module1.SetMesh(amg2d, numnp, xy2, numel, elements2);
        }
        GC.KeepAlive(this);
    }

    public unsafe void SetMesh(int numnp, NodeDef[] nodes, int numel, ElementDef[] elements)
    {
        double[] xy = new double[numnp * 2];
        int[] elements2 = new int[numel * 4];
        for (int i = 0; i < numnp; i++)
        {
            xy[i * 2] = nodes[i].x;
            xy[i * 2 + 1] = nodes[i].y;
        }
        for (int i = 0; i < numel; i++)
        {
            elements2[i * 4] = elements[i].n1;
            elements2[i * 4 + 1] = elements[i].n2;
            elements2[i * 4 + 2] = elements[i].n3;
            elements2[i * 4 + 3] = elements[i].n4;
        }
        SetMesh(numnp, xy, numel, elements2);
    }

    public unsafe void Get8NodeMesh(NodeDef[] nodes, Element8Def[] elements)
    {
        double[] xy = new double[nodes.Length * 2];
        int[] el = new int[elements.Length * 8];
        fixed (double* xy2 = xy)
        fixed (int* el2 = el)
        {
            Module1.Get8NodeMesh(amg2d, xy2, el2);
        }
        for (int i = 0; i < nodes.Length; i++)
        {
            nodes[i].x = xy[i * 2];
            nodes[i].y = xy[i * 2 + 1];
        }
        for (int i = 0; i < elements.Length; i++)
        {
            Element8Def e = elements[i];
            (e.n1, e.n2, e.n3, e.n4, e.n5, e.n6, e.n7, e.n8) = (el[i * 8], el[i * 8 + 1], el[i * 8 + 2], el[i * 8 + 3], el[i * 8 + 4], el[i * 8 + 5], el[i * 8 + 6], el[i * 8 + 7]);
        }
        GC.KeepAlive(this);
    }

    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DestroyNative();
        }
    }

    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
