using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using vc.cppcli.attributes.j;
using vc.cppcli.modopts;

namespace vc.cppcli.modopts
{
    internal class IsChar16_t
    {
    }

    internal class IsChar32_t
    {
    }
}
namespace vc.cppcli.attributes.j
{
    [AttributeUsage(AttributeTargets.Assembly, AllowMultiple = true)]
    internal class CppInlineNamespaceAttribute : Attribute
    {
        public CppInlineNamespaceAttribute(string A_0)
        {
        }
    }
}

namespace automesh2dcs
{
    public struct CAutomesh2DUI
    {
        public nint handle;
    }

    // The unmanaged entry points of automesh2dui, each forwarding to the managed engine (MeshModel).
    public static unsafe class Module1
    {
        public static void* @new(ulong size) => NativeMemory.Alloc((nuint)size);
        public static void delete(void* p, ulong size) => NativeMemory.Free(p);
        public static CAutomesh2DUI* bkv(CAutomesh2DUI* p) => Hold(p, &p->handle, new MeshModel());
        public static void bfj(CAutomesh2DUI* p) => GCHandle.FromIntPtr(p->handle).Free();
        static MeshModel E(CAutomesh2DUI* p) => (MeshModel)GCHandle.FromIntPtr(p->handle).Target;

        internal static T* Hold<T>(T* p, nint* handle, object engine) where T : unmanaged { *handle = GCHandle.ToIntPtr(GCHandle.Alloc(engine)); return p; }
        internal static T[] Arr<T>(T* p, int n) where T : unmanaged => new Span<T>(p, n).ToArray();
        internal static void Copy<T>(T[] a, T* p) where T : unmanaged => a.CopyTo(new Span<T>(p, a.Length));
        internal static void Copy<T, U>((T[] a, U[] b) v, T* pa, U* pb) where T : unmanaged where U : unmanaged { Copy(v.a, pa); Copy(v.b, pb); }
        static nint last;
        static sbyte* Ansi(string s) { Marshal.FreeHGlobal(last); return (sbyte*)(last = Marshal.StringToHGlobalAnsi(s)); }
        static void Copy(string s, sbyte* buf) { if (buf != null) Copy(Array.ConvertAll(System.Text.Encoding.ASCII.GetBytes(s + "\0"), b => (sbyte)b), buf); }

        public static void bku(CAutomesh2DUI* p, double eps) => E(p).SetTolerance(eps);
        public static int bkt(CAutomesh2DUI* p, sbyte* dxffile) => E(p).ImportDxfFile(new string(dxffile));
        public static int bks(CAutomesh2DUI* p, sbyte* dxffile) => E(p).ExportDxfFile(new string(dxffile));
        public static int bkr(CAutomesh2DUI* p, sbyte* shpfile) => E(p).ImportShpFile(new string(shpfile));
        public static int bkq(CAutomesh2DUI* p, sbyte* shpfile) => E(p).ExportShpFile(new string(shpfile));
        public static int bkp(CAutomesh2DUI* p, sbyte* geofile) => E(p).ImportGeoFile(new string(geofile));
        public static int bko(CAutomesh2DUI* p, sbyte* geofile) => E(p).ExportGeoFile(new string(geofile));
        public static int bkn(CAutomesh2DUI* p, sbyte* mshfile) => E(p).ImportMshFile(new string(mshfile));
        public static int bkm(CAutomesh2DUI* p, int dno, sbyte* mshfile) => E(p).SaveMshToFile(dno, new string(mshfile));
        public static int bkm(CAutomesh2DUI* p, sbyte* mshfile) => E(p).SaveMshToFile(new string(mshfile));
        public static int bkl(CAutomesh2DUI* p, int dno, sbyte* shpfile) => E(p).SaveMshToShpFile(dno, new string(shpfile));
        public static int bkl(CAutomesh2DUI* p, sbyte* shpfile) => E(p).SaveMshToShpFile(new string(shpfile));
        public static int bkk(CAutomesh2DUI* p, int dno, sbyte* mshfile) => E(p).Save9NodeMshToFile(dno, new string(mshfile));
        public static int bkk(CAutomesh2DUI* p, sbyte* mshfile) => E(p).Save9NodeMshToFile(new string(mshfile));
        public static void bkj(CAutomesh2DUI* p) => E(p).RemoveAll();
        public static void bki(CAutomesh2DUI* p, int dno) => E(p).RemoveMesh(dno);
        public static void bki(CAutomesh2DUI* p) => E(p).RemoveMesh();
        public static void bkg(CAutomesh2DUI* p) => E(p).MoveToCentroid();
        public static int bkf(CAutomesh2DUI* p, double x, double y, double size, int type) => E(p).AddAPoint(x, y, size, type);
        public static int bke(CAutomesh2DUI* p, double x, double y, double size, int type) => E(p).AddAPointNoCheck(x, y, size, type);
        public static void bkd(CAutomesh2DUI* p, int no, double* x, double* y) => E(p).GetPoint(no, out *x, out *y);
        public static int bkc(CAutomesh2DUI* p, int no) => E(p).IsAPointUsed(no);
        public static void bkb(CAutomesh2DUI* p, int no) => E(p).RemoveAPoint(no);
        public static int bka(CAutomesh2DUI* p) => E(p).GetNumOfPoints();
        public static void bjz(CAutomesh2DUI* p) => E(p).RemoveFreePoints();
        public static void bjy(CAutomesh2DUI* p) => E(p).MergePoints();
        public static void bjx(CAutomesh2DUI* p) => E(p).MergeLines();
        public static int bjw(CAutomesh2DUI* p, int n1, int n2, int type) => E(p).AddAStLine(n1, n2, type);
        public static int bjw(CAutomesh2DUI* p, double x1, double y1, double x2, double y2) => E(p).AddAStLine(x1, y1, x2, y2);
        public static int bjv(CAutomesh2DUI* p, int n1, int n2, int n3, int type) => E(p).AddAnArc(n1, n2, n3, type);
        public static int bjv(CAutomesh2DUI* p, double x1, double y1, double x2, double y2, double x3, double y3) => E(p).AddAnArc(x1, y1, x2, y2, x3, y3);
        public static int bju(CAutomesh2DUI* p, int no, double radius, int type) => E(p).AddACircle(no, radius, type);
        public static int bju(CAutomesh2DUI* p, double x, double y, double r) => E(p).AddACircle(x, y, r);
        public static int bjs(CAutomesh2DUI* p, int no, double r1, double r2, double ang, double a1, double a2, int type) => E(p).AddAnEllipse(no, r1, r2, ang, a1, a2, type);
        public static int bjs(CAutomesh2DUI* p, double x, double y, double r1, double r2, double ang, double a1, double a2) => E(p).AddAnEllipse(x, y, r1, r2, ang, a1, a2);
        public static int bjp(CAutomesh2DUI* p, int n1, int n2, int lineno, double rs, double re) => E(p).AddASptline(n1, n2, lineno, rs, re);
        public static int bjo(CAutomesh2DUI* p, int no) => E(p).IsALineUsed(no);
        public static void bjn(CAutomesh2DUI* p, int no) => E(p).RemoveALine(no);
        public static int bjm(CAutomesh2DUI* p) => E(p).GetNumOfLines();
        public static void bjl(CAutomesh2DUI* p) => E(p).RemoveFreeLines();
        public static int bjk(CAutomesh2DUI* p, int no) => E(p).GetLineLayer(no);
        public static sbyte* bjj(CAutomesh2DUI* p, int no) => Ansi(E(p).GetLayerName(no));
        public static int bji(CAutomesh2DUI* p, int no) => E(p).GetLineType(no);
        public static void biw(CAutomesh2DUI* p, int no, double* x1, double* y1, double* x2, double* y2) => E(p).GetStLine(no, out *x1, out *y1, out *x2, out *y2);
        public static void biw(CAutomesh2DUI* p, int no, int* n1, int* n2) => E(p).GetStLine(no, out *n1, out *n2);
        public static int bjh(CAutomesh2DUI* p, int n1, int n2) => E(p).GetStLineNo(n1, n2);
        public static int bjg(CAutomesh2DUI* p, int n1, int n2, int n3) => E(p).GetArcNo(n1, n2, n3);
        public static int bjf(CAutomesh2DUI* p, int n, double r) => E(p).GetCircleNo(n, r);
        public static void bje(CAutomesh2DUI* p, int no, double r, double* x, double* y) => E(p).GetCurvePos(no, r, out *x, out *y);
        public static void biv(CAutomesh2DUI* p, int no, double* x1, double* y1, double* x2, double* y2, double* x3, double* y3) => E(p).GetArc(no, out *x1, out *y1, out *x2, out *y2, out *x3, out *y3);
        public static void biv(CAutomesh2DUI* p, int no, int* n1, int* n2, int* n3) => E(p).GetArc(no, out *n1, out *n2, out *n3);
        public static void biu(CAutomesh2DUI* p, int no, double* x, double* y, double* r) => E(p).GetCircle(no, out *x, out *y, out *r);
        public static void biu(CAutomesh2DUI* p, int no, int* n, double* r) => E(p).GetCircle(no, out *n, out *r);
        public static void bjd(CAutomesh2DUI* p, int no, double* x, double* y, double* r1, double* r2, double* ang, double* a1, double* a2) => E(p).GetEllipse(no, out *x, out *y, out *r1, out *r2, out *ang, out *a1, out *a2);
        public static void bjd(CAutomesh2DUI* p, int no, int* n, double* r1, double* r2, double* ang, double* a1, double* a2) => E(p).GetEllipse(no, out *n, out *r1, out *r2, out *ang, out *a1, out *a2);
        public static int bjc(CAutomesh2DUI* p, int no) => E(p).GetNumptOnPolyline(no);
        public static int bja(CAutomesh2DUI* p, int no) => E(p).GetNumptOnSpline(no);
        public static int biy(CAutomesh2DUI* p, int no) => E(p).GetNumlnOnVtpline(no);
        public static void bix(CAutomesh2DUI* p, int no, int* n1, int* n2, int* lineno, double* rs, double* re) => E(p).GetSptline(no, out *n1, out *n2, out *lineno, out *rs, out *re);
        public static void bir(CAutomesh2DUI* p, int no, sbyte* str) => Copy(E(p).LineProperty(no), str);
        public static int biq(CAutomesh2DUI* p, int l1, int l2) => E(p).IsLineInterSection(l1, l2);
        public static int bin(CAutomesh2DUI* p, bool split) => E(p).AutoDefineDomains(split);
        public static void bim(CAutomesh2DUI* p) => E(p).AutoDefineDomainsByLayer();
        public static void bil(CAutomesh2DUI* p) => E(p).RemoveInnerDomains();
        public static int bik(CAutomesh2DUI* p) => E(p).CheckCoincidentDomains();
        public static void bij(CAutomesh2DUI* p, double ang) => E(p).SimplifyLines(ang);
        public static void bii(CAutomesh2DUI* p, double ang) => E(p).CompositeCurves(ang);
        public static void bih(CAutomesh2DUI* p) => E(p).DelCompCurves();
        public static int big(CAutomesh2DUI* p) => E(p).AddADomain();
        public static int big(CAutomesh2DUI* p, sbyte* pntfile) => E(p).AddADomain(new string(pntfile));
        public static void bie(CAutomesh2DUI* p, CAutomesh2DUI* amg) => E(p).AddDomainsFrom(E(amg));
        public static void bid(CAutomesh2DUI* p, sbyte* layer, CAutomesh2DUI* amg) => E(p).MoveLayerTo(new string(layer), E(amg));
        public static void bid(CAutomesh2DUI* p, int ilayer, CAutomesh2DUI* amg) => E(p).MoveLayerTo(ilayer, E(amg));
        public static int bib(CAutomesh2DUI* p, int dno) => E(p).GetNumOfLoopInDomain(dno);
        public static void bia(CAutomesh2DUI* p, int dno) => E(p).RemoveADomain(dno);
        public static int bhz(CAutomesh2DUI* p) => E(p).GetNumOfDomains();
        public static void bhy(CAutomesh2DUI* p) => E(p).RemoveAllDomains();
        public static void bhx(CAutomesh2DUI* p, int dno, int type) => E(p).SetDomainType(dno, type);
        public static int bhw(CAutomesh2DUI* p, int dno) => E(p).GetDomainType(dno);
        public static void bhv(CAutomesh2DUI* p, int dno, sbyte* name) => E(p).SetDomainName(dno, new string(name));
        public static sbyte* bhu(CAutomesh2DUI* p, int dno) => Ansi(E(p).GetDomainName(dno));
        public static bool bht(CAutomesh2DUI* p, int dno) => E(p).isSimplyPolygon(dno);
        public static int bhs(CAutomesh2DUI* p, int dno) => E(p).GetVertexNum(dno);
        public static void bhr(CAutomesh2DUI* p, int dno) => E(p).AutoCalVertexType(dno);
        public static int bho(CAutomesh2DUI* p, int dno) => E(p).CheckVertexType(dno);
        public static int bhn(CAutomesh2DUI* p, int dno) => E(p).AutoAdjustVertexType(dno);
        public static int bhm(CAutomesh2DUI* p, int dno) => E(p).DomainIsOutmost(dno);
        public static int bhl(CAutomesh2DUI* p, int dno, int lno) => E(p).DomainHasLine(dno, lno);
        public static int bhk(CAutomesh2DUI* p, int dno, double size, int iopt) => E(p).GenerateStructuredMesh(dno, size, iopt);
        public static int bhj(CAutomesh2DUI* p, double size, int iopt) => E(p).GenerateAllStructuredMesh(size, iopt);
        public static int bhi(CAutomesh2DUI* p, int dno, double size) => E(p).GenerateMeshForThinWall(dno, size);
        public static int bhh(CAutomesh2DUI* p, int dno, double size) => E(p).GenerateMeshForConcrete(dno, size);
        public static int bhg(CAutomesh2DUI* p, int dno) => E(p).GetDomainLnsArraySize(dno);
        public static double bhe(CAutomesh2DUI* p, int dno) => E(p).GetDomainArea(dno);
        public static double bhd(CAutomesh2DUI* p, int dno) => E(p).GetDomainPerimeter(dno);
        public static double bhc(CAutomesh2DUI* p, int dno) => E(p).GetDomainOutPerimeter(dno);
        public static double bhb(CAutomesh2DUI* p, int dno) => E(p).GetDomainApprThickness(dno);
        public static void bha(CAutomesh2DUI* p, int dno, double* cx, double* cy) => E(p).GetDomainCentroid(dno, out *cx, out *cy);
        public static void bgz(CAutomesh2DUI* p, double* cx, double* cy) => E(p).GetCentroid(out *cx, out *cy);
        public static int bgy(CAutomesh2DUI* p, int dno, double tol) => E(p).NumOfRightAngleInDomain(dno, tol);
        public static int bgx(CAutomesh2DUI* p, int dno, double tol) => E(p).NumOfFlatAngleInDomain(dno, tol);
        public static int bgw(CAutomesh2DUI* p, int dno) => E(p).NumOfLinesInDomain(dno);
        public static int bgu(CAutomesh2DUI* p, double x, double y, int dno) => E(p).IsPointInDomain(x, y, dno);
        public static bool bgs(CAutomesh2DUI* p, int no) => E(p).GetFixedOption(no);
        public static void bgo(CAutomesh2DUI* p, int no, int ninterval, double ratio) => E(p).MeshALine(no, ninterval, ratio);
        public static void bgr(CAutomesh2DUI* p, int no) => E(p).RemoveNodesOnLine(no);
        public static void bgp(CAutomesh2DUI* p) => E(p).RemoveAllNodesOnLines();
        public static int bgn(CAutomesh2DUI* p, int dno) => E(p).AutoEvenNodesAdjust(dno);
        public static int bgn(CAutomesh2DUI* p) => E(p).AutoEvenNodesAdjust();
        public static int bgl(CAutomesh2DUI* p, int no) => E(p).GetNumNodesOnLine(no);
        public static double bgi(CAutomesh2DUI* p, int no) => E(p).GetLineLen(no);
        public static void bgh(CAutomesh2DUI* p, double* max, double* min) => E(p).GetMaxMinLineLen(out *max, out *min);
        public static void bgf(CAutomesh2DUI* p, double size) => E(p).SetInternalMeshsize(size);
        public static void bge(CAutomesh2DUI* p, double size) => E(p).SetMeshSize(size);
        public static int bgd(CAutomesh2DUI* p, int dno, int alg) => E(p).GenMeshInDomain(dno, alg);
        public static int bgc(CAutomesh2DUI* p, int alg) => E(p).GenMeshAllDomains(alg);
        public static int bft(CAutomesh2DUI* p) => E(p).GetNumOfNodes();
        public static int bft(CAutomesh2DUI* p, int dno) => E(p).GetNumOfNodes(dno);
        public static int bfs(CAutomesh2DUI* p) => E(p).GetNumOfElements();
        public static int bfs(CAutomesh2DUI* p, int dno) => E(p).GetNumOfElements(dno);
        public static void bfu(CAutomesh2DUI* p) => E(p).MeshTopologyCleanUp();
        public static void bfu(CAutomesh2DUI* p, int dno) => E(p).MeshTopologyCleanUp(dno);
        public static void bgb(CAutomesh2DUI* p, int dno, int alg) => E(p).LocalImprove(dno, alg);
        public static void bga(CAutomesh2DUI* p, int dno, int alg) => E(p).SmoothMesh(dno, alg);
        public static void bfz(CAutomesh2DUI* p) => E(p).MergeMeshes();
        public static int bfx(CAutomesh2DUI* p) => E(p).GetNumOfNodes8();
        public static bool bfp(CAutomesh2DUI* p, int dno) => E(p).CheckMeshValid(dno);
        public static bool bfp(CAutomesh2DUI* p) => E(p).CheckMeshValid();
        public static double bfo(CAutomesh2DUI* p, int iQtype, int elno) => E(p).GetElementQuality(iQtype, elno);
        public static double bfo(CAutomesh2DUI* p, int dno, int iQtype, int elno) => E(p).GetElementQuality(dno, iQtype, elno);
        public static void bfn(CAutomesh2DUI* p, int dno, int eno, double* cx, double* cy) => E(p).GetElementCentroid(dno, eno, out *cx, out *cy);
        public static void bfn(CAutomesh2DUI* p, int eno, double* cx, double* cy) => E(p).GetElementCentroid(eno, out *cx, out *cy);
        public static double bfm(CAutomesh2DUI* p, int dno, int eno) => E(p).GetElementArea(dno, eno);
        public static double bfm(CAutomesh2DUI* p, int eno) => E(p).GetElementArea(eno);
        public static int bfl(CAutomesh2DUI* p, sbyte* dxffile, double meshsize) => E(p).AutoMeshForBeam1(new string(dxffile), meshsize);
        public static int bfk(CAutomesh2DUI* p, sbyte* dxffile, double meshsize) => E(p).AutoMeshForBeam2(new string(dxffile), meshsize);
        public static void bgm(CAutomesh2DUI* p, double ang, double dis, bool keepEnd) => E(p).SetPolylineMeshPars(ang, dis, keepEnd);
        public static void bgq(CAutomesh2DUI* p, double size, bool bEven) => E(p).MeshAllLines(size, bEven);
        public static void bgt(CAutomesh2DUI* p, int no, bool bfixed) => E(p).SetFixedOption(no, bfixed);
        public static void bgo(CAutomesh2DUI* p, int no, double size, bool bEven) => E(p).MeshALine(no, size, bEven);
        public static int big(CAutomesh2DUI* p, int n, int* lines) => E(p).AddADomain(n, Arr(lines, n));
        public static void GetMeshNodes(CAutomesh2DUI* p, int dno, double* xy) => Copy(E(p).GetMeshNodes(dno), xy);
        public static void GetMeshNodes(CAutomesh2DUI* p, double* xy) => Copy(E(p).GetMeshNodes(), xy);
        public static void GetMeshElements(CAutomesh2DUI* p, int dno, int* elements) => Copy(E(p).GetMeshElements(dno), elements);
        public static void GetMeshElements(CAutomesh2DUI* p, int* elements, int* elementDomains) => Copy(E(p).GetMeshElements(), elements, elementDomains);
        public static int GenMeshByBoundaryNodes(CAutomesh2DUI* p, int nloops, int* counts, double* xy, int alg) => E(p).GenMeshByBoundaryNodes(nloops, Arr(counts, nloops), Arr(xy, 2 * Arr(counts, nloops).Sum()), alg);
        public static void SetMesh(CAutomesh2DUI* p, int numnp, double* xy, int numel, int* elements) => E(p).SetMesh(numnp, Arr(xy, 2 * numnp), numel, Arr(elements, 4 * numel));
        public static void Get8NodeMesh(CAutomesh2DUI* p, double* xy, int* elements) => Copy(E(p).Get8NodeMesh(), xy, elements);
    }
}
