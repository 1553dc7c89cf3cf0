/*
 * Declares two void callback delegate types that handler methods must match.
 */
namespace automesh2dtest;

public delegate void MyCallBack(int type,
    double x1,
    double y1,
    double x2,
    double y2,
    double x3,
    double y3,
    double x4,
    double y4);

/// <summary>
/// Takes six integers, unlike the coordinate-pair callback above.
/// </summary>
public delegate void MyPrgCallBack(int a1, int a2, int a3, int a4, int a5, int a6);
