namespace automesh2dcs;

// Cleans up a quad mesh given as arrays; a node has ndim numbers (x, y and, where ndim is 3, z, which is read past and not kept: the mesh is planar).
public class quadopt
{
    private readonly Mesh msh = new Mesh();

    /// <summary>
    /// nodes holds numnp * ndim numbers and elements numel * 4 indices; both lists are replaced,
    /// not added to.
    /// </summary>
    public void SetMesh(int numnp, double[] nodes, int numel, int[] elements, int ndim)
    {
        msh.N.Clear();
        msh.E.Clear();
        for (int i = 0; i < numnp; i++)
        {
            msh.N.Add(new V2(nodes[i * ndim], nodes[i * ndim + 1]));
        }
        for (int i = 0; i < numel; i++)
        {
            // The range copies each element's four indices into a new array.
            msh.E.Add(elements[(i * 4)..(i * 4 + 4)]);
        }
    }

    public void QuadCleanUp()
    {
        MeshOps.CleanUp(msh);
    }

    public int GetNP()
    {
        return msh.N.Count;
    }

    public int GetNE()
    {
        return msh.E.Count;
    }

    /// <summary>
    /// nodes must hold GetNP() * ndim numbers; only x and y are written, so a z slot keeps what it
    /// held.
    /// </summary>
    public void GetNdCoords(double[] nodes, int ndim)
    {
        for (int i = 0; i < msh.N.Count; i++)
        {
            nodes[i * ndim] = msh.N[i].X;
            nodes[i * ndim + 1] = msh.N[i].Y;
        }
    }

    /// <summary>
    /// elements must hold GetNE() * 4 entries.
    /// </summary>
    public void GetElConnects(int[] elements)
    {
        for (int i = 0; i < msh.E.Count; i++)
        {
            msh.E[i].CopyTo(elements, i * 4);
        }
    }
}
