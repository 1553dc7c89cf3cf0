/*
 * Console driver that runs one of eleven meshing examples, chosen by a number typed at start-up,
 * each on fresh automesh2d, automesh2dui or quadopt objects that no other example shares. Most
 * examples follow the same order: set parameters and geometry, run the generator or cleanup, query
 * the node and element counts, size arrays from those counts, fill them, and write the results.
 * Nodes travel as consecutive x,y pairs, quadrilaterals as four node ids and beams as two. Text
 * meshes read or written here share one layout: a count line, then lines of a 1-based sequence
 * number followed by the fields, first for nodes and then for elements.
 */
using System;
using System.IO;
using System.Collections.Generic;
using automesh2dcs;

namespace automesh2dtest
{
    class Program
    {
        /// <summary>
        /// Builds a two-by-two block of 100-unit squares from twelve straight lines, adding each
        /// shared edge only once. It then runs the automesh2dui steps from geometry export to
        /// merged mesh and reads the results back, first per domain and then for the whole mesh.
        /// </summary>
        static void automesh2duitest1()
        {
            automesh2dui autoTest = new automesh2dui();

            // Add lines
            autoTest.AddAStLine(0.0, 0.0, 100.0, 0.0);
            autoTest.AddAStLine(100.0, 0.0, 100.0, 100.0);
            autoTest.AddAStLine(100.0, 100.0, 0.0, 100.0);
            autoTest.AddAStLine(0.0, 100.0, 0.0, 0.0);

            // These three lines close a second square to the right of the first, reusing the edge
            // from (100,0) to (100,100) added above.
            autoTest.AddAStLine(100.0, 0.0, 200.0, 0.0);
            autoTest.AddAStLine(200.0, 0.0, 200.0, 100.0);
            autoTest.AddAStLine(200.0, 100.0, 100.0, 100.0);

            // Third square, above the second, reusing the edge from (200,100) to (100,100).
            autoTest.AddAStLine(200.0, 100.0, 200.0, 200.0);
            autoTest.AddAStLine(200.0, 200.0, 100.0, 200.0);
            autoTest.AddAStLine(100.0, 200.0, 100.0, 100.0);

            // Only two lines are needed for the upper-left square, because its edges along y = 100
            // and x = 100 already exist.
            autoTest.AddAStLine(100.0, 200.0, 0.0, 200.0);
            autoTest.AddAStLine(0.0, 200.0, 0.0, 100.0);

            // AddADomain
            int[] List = { 1, 2, 3, 4 };
            // The count passed first equals the length of the id list. This domain is defined by
            // hand before AutoDefineDomains runs.
            autoTest.AddADomain(4, List);

            // Exported before domains are auto-defined and lines are meshed, so test1a.geo and
            // test1b.geo bracket those two steps.
            autoTest.ExportGeoFile("test1a.geo");

            // AutoDefineDomains: automatically define domains;
            autoTest.AutoDefineDomains();

            // Line meshing runs after domains exist and before GenMeshAllDomains, so the domain
            // meshes are generated after the lines are divided.
            double meshHeight = 10.0;
            autoTest.MeshAllLines(meshHeight, true);
            autoTest.ExportGeoFile("test1b.geo");

            int alg = 0;
            // Algorithm selector passed unchanged to domain meshing; automesh2duitest2 uses the
            // same value 0.
            autoTest.GenMeshAllDomains(alg);

            // Merging happens after every domain has a mesh and before saving, so test1.msh is
            // written after the merge.
            autoTest.MergeMeshes(); // merge meshes of all domains;
            autoTest.SaveMshToFile("test1.msh");

            // get mesh and domain info
            int numofdomains = autoTest.GetNumOfDomains();
            Console.WriteLine("num of domains: " + numofdomains.ToString());

            int numnp, numel;
            double[] nodes;
            int[] elements;

            // Domains are addressed from 1 up to the count inclusive, so for a count of 4 the loop
            // asks for domains 1, 2, 3 and 4.
            for (int i = 1; i <= numofdomains; i++)
            {
                numnp = autoTest.GetNumOfNodes(i);
                numel = autoTest.GetNumOfElements(i);

                Console.WriteLine("numnp = " + numnp.ToString());
                Console.WriteLine("numel = " + numel.ToString());

                // Sizes follow the flat layout of two doubles per node and four ids per element,
                // so 121 nodes and 100 elements need 242 and 400 slots. The arrays are replaced on
                // each pass, and the variables are reused for the whole mesh below.
                nodes = new double[numnp * 2];
                elements = new int[numel * 4];

                autoTest.GetMeshNodes(i, nodes);
                autoTest.GetMeshElements(i, elements);
            }

            // The overloads without a domain id are used here for the whole mesh after the
            // per-domain loop.
            numnp = autoTest.GetNumOfNodes();
            numel = autoTest.GetNumOfElements();
            Console.WriteLine("numnp = " + numnp.ToString());
            Console.WriteLine("numel = " + numel.ToString());
            nodes = new double[numnp * 2];
            elements = new int[numel * 4];
            // One int per element, filled in the same call as the connectivity.
            int[] elementDomains = new int[numel];

            autoTest.GetMeshNodes(nodes);
            autoTest.GetMeshElements(elements, elementDomains);
        }

        /// <summary>
        /// Reads several boundary polygons from Nodes.txt and concatenates their points into one
        /// flat x,y array. It then has automesh2dui generate a mesh from those boundary nodes,
        /// clean its topology and save BoundaryNodes.msh.
        /// </summary>
        static void automesh2duitest2()
        {
            automesh2dui autoTest = new automesh2dui();
            try
            {
                // Nodes.txt starts with the polygon count. Each polygon then gives its point count
                // on one line, followed by that many lines of "index x y", and the index is
                // skipped. A file that ends early makes the method return without meshing, and a
                // missing file is caught and ends it the same way.
                StreamReader streamReader = new StreamReader("Nodes.txt");
                string readString = streamReader.ReadLine();
                if (readString == null) return;

                int numOfPolygons = Convert.ToInt32(readString);
                double[][] coords = new double[numOfPolygons][];
                int[] numOfEachPolygon = new int[numOfPolygons];
                int wholeNodeNum = 0, i, j;

                for (i = 0; i < numOfPolygons; i++)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null) return;

                    // wholeNodeNum sums all point counts; for two polygons of 4 and 3 points it
                    // reaches 7.
                    int number = Convert.ToInt32(readString);
                    numOfEachPolygon[i] = number;
                    wholeNodeNum += number;

                    double[] singlePolygonCoords = new double[number * 2];
                    coords[i] = singlePolygonCoords;

                    for (j = 0; j < number; j++)
                    {
                        readString = streamReader.ReadLine();
                        if (readString == null) return;

                        // Splitting on single spaces with empty entries removed tolerates runs of
                        // spaces but not tabs. double.Parse reads the decimal separator of the
                        // current culture.
                        string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                        singlePolygonCoords[j * 2] = double.Parse(strs[1]);
                        singlePolygonCoords[j * 2 + 1] = double.Parse(strs[2]);
                    }
                }
                streamReader.Close();

                // Copies polygon by polygon in file order, so each polygon's points stay
                // contiguous; in the 4-and-3 example the second polygon begins at wholeNodes[8].
                // itor counts points, not doubles.
                double[] wholeNodes = new double[wholeNodeNum * 2];
                int itor = 0;
                for (i = 0; i < numOfPolygons; i++)
                {
                    double[] singlePolygonCoords = coords[i];
                    for (j = 0; j < numOfEachPolygon[i]; j++)
                    {
                        wholeNodes[itor * 2] = singlePolygonCoords[j * 2];
                        wholeNodes[itor * 2 + 1] = singlePolygonCoords[j * 2 + 1];
                        itor++;
                    }
                }

                int alg = 0;
                // The per-polygon counts travel with the flat array, because wholeNodes alone
                // carries no polygon boundaries.
                autoTest.GenMeshByBoundaryNodes(numOfPolygons, numOfEachPolygon, wholeNodes, alg);
                // Cleanup runs after generation and before saving, so BoundaryNodes.msh is written
                // after cleanup.
                autoTest.MeshTopologyCleanUp();

                autoTest.SaveMshToFile("BoundaryNodes.msh");
            }
            catch (FileNotFoundException exc)
            {
            }
        }

        /// <summary>
        /// Loads a quadrilateral mesh from BeforeCleanup.msh into automesh2dui, runs its topology
        /// cleanup and saves AfterCleanup.msh. The using block disposes the reader on every return
        /// path, including the early ones.
        /// </summary>
        static void automesh2duitest3()
        {
            automesh2dui autoTest = new automesh2dui();
            using (StreamReader streamReader = new StreamReader("BeforeCleanup.msh"))
            {
                string readString = streamReader.ReadLine();
                if (readString == null) return;

                // Layout is a node count, then "index x y" lines, then an element count, then
                // "index n1 n2 n3 n4" lines, and the leading index is skipped on every line. Any
                // missing line ends the method before SetMesh.
                int numnp = Convert.ToInt32(readString);
                double[] nodes = new double[numnp * 2];
                for (int i = 0; i < numnp; i++)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null) return;

                    string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    nodes[i * 2] = double.Parse(strs[1]);
                    nodes[i * 2 + 1] = double.Parse(strs[2]);
                }

                readString = streamReader.ReadLine();
                if (readString == null) return;

                int numnel = Convert.ToInt32(readString);
                // Four node ids per element, stored in the order they appear in the file.
                int[] elements = new int[numnel * 4];
                for (int i = 0; i < numnel; i++)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null) return;

                    string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                    // element index starts from 0
                    elements[i * 4] = Convert.ToInt32(strs[1]);
                    elements[i * 4 + 1] = Convert.ToInt32(strs[2]);
                    elements[i * 4 + 2] = Convert.ToInt32(strs[3]);
                    elements[i * 4 + 3] = Convert.ToInt32(strs[4]);
                }

                // Each count is passed together with its array, which was sized exactly from it.
                autoTest.SetMesh(numnp, nodes, numnel, elements);
                autoTest.MeshTopologyCleanUp();

                autoTest.SaveMshToFile("AfterCleanup.msh");
            }
        }

        /// <summary>
        /// Error callback matching MyCallBack; Test0 hands it to native code as a function pointer.
        /// It prints only the type and x1, ignores the other coordinates, and waits for a console
        /// line before returning.
        /// </summary>
        static void PrintError(int type, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            Console.WriteLine("type=" + type.ToString());
            Console.WriteLine("x1=" + x1.ToString());
            Console.ReadLine();
        }

        /// <summary>
        /// Progress callback matching MyPrgCallBack, in which only the first two values get labels.
        /// Called with 1, 2, 3, 4, 5, 6 it prints "a1 = 1; a2 = 2; 3; 4 ; 5; 6".
        /// </summary>
        static void PrintPrgoress(int a1, int a2, int a3, int a4, int a5, int a6)
        {
            string strBuffer = "a1 = {0}; a2 = {1}; {2}; {3} ; {4}; {5}";
            // The collection expression builds an object[] of boxed ints, which WriteLine takes as
            // its format arguments.
            object[] intArray = [a1, a2, a3, a4, a5, a6];

            Console.WriteLine(strBuffer, intArray);
        }

        /// <summary>
        /// Reads parameter overrides from control1.dat and a boundary description from input.msd,
        /// then runs automesh2d with console callbacks attached. It writes the quadrilateral mesh
        /// with its beams, and also an 8-node mesh derived from it.
        /// </summary>
        static void Test0()
        {
            automesh2d amg = new automesh2d();;
            // GetFunctionPointerForDelegate gives native code a raw pointer that does not keep the
            // delegate alive. For that reason both delegates are held in locals and passed to
            // GC.KeepAlive after Run.
            MyCallBack onError = PrintError; MyPrgCallBack onProgress = PrintPrgoress;
            amg.SetCallback(System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(onError));
            amg.SetPrgCallback(System.Runtime.InteropServices.Marshal.GetFunctionPointerForDelegate(onProgress));
            
            // set the parameters;
            int[] param = new int[15];
            // These are the defaults for all fifteen slots; a value from control1.dat replaces one
            // only if it lies in that slot's accepted range.
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 1;
            param[9] = 100;
            param[10] = 0;
            param[11] = 1;
            param[12] = 0;
            param[13] = 0;
            param[14] = 175;

            try
            {
                StreamReader streamReader = new StreamReader("control1.dat");

                int[] parameters = new int[15];
                // Only the first line is read, and up to fifteen integer tokens are taken from it
                // while extra tokens are ignored. A non-integer token throws a FormatException,
                // which the catch below does not handle.
                string[] lineStrs = streamReader.ReadLine().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                int len = lineStrs.GetLength(0);

                for (int i = 0; i < (len > 15 ? 15 : len); i++)
                {
                    parameters[i] = int.Parse(lineStrs[i]);
                }

                // Slots the line leaves out stay 0 in parameters, and 0 passes the range checks
                // for slots 1-4, 6, 7 and 10-14 but not for 0, 5, 8 or 9. So the line "2 50" sets
                // param[0] = 2 and param[1] = 50, zeroes slots 2-4, 6, 7 and 10-14, and keeps the
                // defaults 4, 1 and 100 in slots 5, 8 and 9.
                if (parameters[0] >= 1 && parameters[0] <= 3) param[0] = parameters[0];
                if (parameters[1] >= 0 && parameters[1] <= 100) param[1] = parameters[1];
                if (parameters[2] >= 0 && parameters[2] <= 100) param[2] = parameters[2];
                if (parameters[3] >= 0 && parameters[3] <= 100) param[3] = parameters[3];
                if (parameters[4] >= 0 && parameters[4] <= 100) param[4] = parameters[4];
                if (parameters[5] >= 3 && parameters[5] <= 4) param[5] = parameters[5];
                if (parameters[6] >= 0 && parameters[6] <= 1) param[6] = parameters[6];
                if (parameters[7] >= 0 && parameters[7] <= 1) param[7] = parameters[7];
                if (parameters[8] >= 1 && parameters[8] <= 3) param[8] = parameters[8];
                if (parameters[9] >= 15 && parameters[9] <= 200) param[9] = parameters[9];
                if (parameters[10] >= 0 && parameters[10] <= 1) param[10] = parameters[10];
                if (parameters[11] >= 0 && parameters[11] <= 1) param[11] = parameters[11];
                if (parameters[12] >= 0 && parameters[12] <= 1) param[12] = parameters[12];
                if (parameters[13] >= 0 && parameters[13] <= 1) param[13] = parameters[13];
                if (parameters[14] >= 0 && parameters[14] <= 180) param[14] = parameters[14];

                streamReader.Close();
            }
            catch (FileNotFoundException exc)
            {
            }

            // Applied whether or not control1.dat exists, since a missing file only skips the
            // override block.
            amg.SetParameters(param);

            Console.WriteLine("Read input.msd...");

            try
            {
                StreamReader streamReader = new StreamReader("input.msd");
                // The first token of the first line is the mesh size. If it does not parse,
                // TryParse leaves meshH at 0 and that value is still passed on to both calls.
                string readString = streamReader.ReadLine();
                if (readString == null) return;

                string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                double meshH;
                double.TryParse(strs[0], out meshH);

                amg.SetMeshSize(meshH);
                amg.SetInodgen(1, meshH); // all nodes;

                bool getOuterBdnPtsAlready = false;

                // The rest of the file is a series of blocks, each a signed point count followed
                // by that many point lines. A count of 0, a non-integer count line or end of file
                // stops reading.
                while (streamReader.EndOfStream != true)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null || !int.TryParse(readString, out int numOfPts) || numOfPts == 0) break;

                    // Initialize pts: better to allocate arrary of structure first;
                    PtDef[] pts = new PtDef[numOfPts > 0 ? numOfPts : -numOfPts];
                    // The array length is the absolute count, so "-3" gives three slots, and every
                    // slot gets its own instance before it is filled.
                    for(int i = 0; i < (numOfPts > 0 ? numOfPts : -numOfPts); i++)
                    {
                        pts[i] = new PtDef();
                    }

                    // The first positive block becomes the outer boundary, and every later
                    // positive block becomes an inner boundary.
                    if (numOfPts > 0 && !getOuterBdnPtsAlready)
                    {
                        getOuterBdnPtsAlready = true;

                        for (int i = 0; i < numOfPts; i++)
                        {
                            readString = streamReader.ReadLine();
                            if (readString == null) return;

                            strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                            // Point lines are "index x y size flag", and the index is skipped.
                            pts[i].x = double.Parse(strs[1]);
                            pts[i].y = double.Parse(strs[2]);
                            pts[i].size = double.Parse(strs[3]);

                            // Only the flag's first character is checked: L or l gives type 1, and
                            // anything else gives type 2.
                            if (strs[4][0] == 'L' || strs[4][0] == 'l')
                                pts[i].type = 1;
                            else
                                pts[i].type = 2;
                        }

                        amg.SetOuterBoundary1(numOfPts, pts);
                    }
                    else if (numOfPts > 0 && getOuterBdnPtsAlready != false)
                    {
                        for (int i = 0; i < numOfPts; i++)
                        {
                            readString = streamReader.ReadLine();
                            if (readString == null) return;

                            strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                            pts[i].x = double.Parse(strs[1]);
                            pts[i].y = double.Parse(strs[2]);
                            pts[i].size = double.Parse(strs[3]);

                            if (strs[4][0] == 'L' || strs[4][0] == 'l')
                                pts[i].type = 1;
                            else
                                pts[i].type = 2;
                        }

                        amg.SetInnerBoundary1(numOfPts, pts);
                    }
                    else if (numOfPts == -1)
                    {
                        // A count of -1 reads one point line of "index x y size" without a flag,
                        // sets its type to 1, and passes it as a single constraint point.
                        for (int i = 0; i < -numOfPts; i++)
                        {
                            readString = streamReader.ReadLine();
                            if (readString == null) return;

                            strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                            pts[i].x = double.Parse(strs[1]);
                            pts[i].y = double.Parse(strs[2]);
                            pts[i].size = double.Parse(strs[3]);
                            pts[i].type = 1; // a point;
                        }

                        amg.SetConstraintPoint(pts[0]);
                    }
                    else if(numOfPts < -1)
                    {
                        // Any count below -1 reads that many flagged point lines and passes the
                        // positive count as one constraint line, so "-3" leads to
                        // SetConstraintLine1(3, pts).
                        for (int i = 0; i < -numOfPts; i++)
                        {
                            readString = streamReader.ReadLine();
                            if (readString == null) return;

                            strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                            pts[i].x = double.Parse(strs[1]);
                            pts[i].y = double.Parse(strs[2]);
                            pts[i].size = double.Parse(strs[3]);

                            if (strs[4][0] == 'L' || strs[4][0] == 'l')
                                pts[i].type = 1;
                            else
                                pts[i].type = 2;
                        }

                        amg.SetConstraintLine1(-numOfPts, pts);
                    }
                }
                
                Console.WriteLine("Calling amg.Run()...");
                // The return value is printed, and any nonzero value ends the test before anything
                // is read back or written.
                int rtValue = amg.Run();
                GC.KeepAlive(onError); GC.KeepAlive(onProgress);
                Console.WriteLine("After Calling amg.Run() = {0}", rtValue);

                if (rtValue != 0)
                {
                    Console.WriteLine("Mesh generation failed!");
                    return;
                }

                // The counts are fetched first because every output array below is sized from
                // them.
                int numnp = amg.GetNumOfNodes();
                int numel = amg.GetNumOfElements();
                int numbm = amg.GetNumOfBeams();

                NodeDef[] nodedef = new NodeDef[numnp];
                for (int i = 0; i < numnp; i++)
                {
                    nodedef[i] = new NodeDef();
                }

                ElementDef[] edef = new ElementDef[numel];
                for (int i = 0; i < numel; i++)
                {
                    edef[i] = new ElementDef();
                }

                BeamDef[] bdef = new BeamDef[numbm];
                for (int i = 0; i < numbm; i++)
                {
                    bdef[i] = new BeamDef();
                }

                amg.GetMeshNodes(nodedef);
                amg.GetMeshElements(edef);
                amg.GetMeshBeams(bdef);

                // nodes8
                automesh2dui mshui = new automesh2dui();
                // The quadrilateral mesh is copied into a separate automesh2dui object to derive
                // the 8-node mesh. GetNumOfNodes8 is called after SetMesh, and its result sizes
                // nodedef8.
                mshui.SetMesh(numnp, nodedef, numel, edef);
                int numnp8 = mshui.GetNumOfNodes8();

                // the following codes are for converting quadrilateral mesh into 8-node element mesh;
                NodeDef[] nodedef8 = new NodeDef[numnp8];
                for (int i = 0; i < numnp8; i++)
                {
                    nodedef8[i] = new NodeDef();
                }

                // There is one 8-node element per quadrilateral, so this array reuses numel while
                // the node array uses numnp8.
                Element8Def[] edef8 = new Element8Def[numel];
                for (int i = 0; i < numel; i++)
                {
                    edef8[i] = new Element8Def();
                }

                mshui.Get8NodeMesh(nodedef8, edef8);

                Console.WriteLine("numnp8=" + numnp8.ToString());

                // save the quadractic mesh into a file;
                StreamWriter sw8 = new StreamWriter("outmesh8.msh");

                // Same layout as outmesh.msh, except each element has eight node ids and there is
                // no beam section.
                sw8.WriteLine(numnp8);
                for (int i = 0; i < numnp8; i++)
                {
                    sw8.WriteLine((i + 1).ToString() + " " + nodedef8[i].x.ToString() + " " + nodedef8[i].y.ToString());
                }

                sw8.WriteLine(numel);
                for (int i = 0; i < numel; i++)
                {
                    sw8.WriteLine((i + 1).ToString() + " " + edef8[i].n1.ToString() + " " + edef8[i].n2.ToString()
                        + " " + edef8[i].n3.ToString() + " " + edef8[i].n4.ToString()
                        + " " + edef8[i].n5.ToString() + " " + edef8[i].n6.ToString()
                        + " " + edef8[i].n7.ToString() + " " + edef8[i].n8.ToString());
                }

                sw8.Close();

                Console.WriteLine("numnp=" + numnp.ToString());
                Console.WriteLine("numel=" + numel.ToString());
                Console.WriteLine("numbm=" + numbm.ToString());

                // The node and element sections follow the layout that automesh2duitest3 and
                // quadopttest read from BeforeCleanup.msh. A trailing beam section of "index n1
                // n2" lines follows, which those readers never reach.
                StreamWriter sw = new StreamWriter("outmesh.msh");

                sw.WriteLine(numnp);
                for (int i = 0; i < numnp; i++)
                {
                    sw.WriteLine((i + 1).ToString() + " " + nodedef[i].x.ToString() + " " + nodedef[i].y.ToString());
                }

                sw.WriteLine(numel);
                for (int i = 0; i < numel; i++)
                {
                    sw.WriteLine((i + 1).ToString() + " " + edef[i].n1.ToString() + " " + edef[i].n2.ToString()
                        + " " + edef[i].n3.ToString() + " " + edef[i].n4.ToString());
                }

                sw.WriteLine(numbm);
                for (int i = 0; i < numbm; i++)
                {
                    sw.WriteLine((i + 1).ToString() + " " + bdef[i].n1.ToString() + " " + bdef[i].n2.ToString());
                }

                sw.Close();
            }
            catch (FileNotFoundException exc)
            {
            }
        }

        /// <summary>
        /// Meshes a 100-by-100 square crossed by two constraint lines at a uniform density, reads
        /// the results through flat arrays and writes outmesh.msh.
        /// </summary>
        static void Test1()
        {
            automesh2d amg = new automesh2d();   
            
            // set the parameters;
            int[] param = new int[14];
            // Only fourteen slots are used here, against fifteen in Test0 and Test6, and slots 8
            // and 10 hold 3 and 1 instead of Test0's defaults.
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 3;
            param[9] = 100;
            param[10] = 1;
            param[11] = 0;
            param[12] = 0;
            param[13] = 0;

            amg.SetParameters(param);

            // the outer boundary contour: a square;
            double[] outer = new double[8]{0.0, 0.0, 100.0, 0.0, 
                100.0, 100.0,0.0,100.0};

            // Four corners given as x,y pairs in counterclockwise order: (0,0), (100,0),
            // (100,100), (0,100).
            amg.SetOuterBoundary2(4, outer);

            // a line will be add into the filed: just for testing;
            double[] line = new double[4]{-1.0, 50.0, 101.0, 50.0};
            double[] line2 = new double[4] { 50.0, -1.0, 50.0, 101.0 };

            // The lines run from -1 to 101, one unit past the square on each side, and cross at
            // (50,50); each call passes 2 points.
            amg.SetConstraintLine2(2, line);
            amg.SetConstraintLine2(2, line2);

            // generate a uniform density;
            amg.dst_GenUniformDen(10.0);

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return ;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            // Flat buffers hold two doubles per node, four ids per element and two ids per beam,
            // so 50 beams need a bm of length 100.
            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            // Tests 0 to 6 all write outmesh.msh, so each run replaces the file left by the
            // previous one.
            StreamWriter sw = new StreamWriter("outmesh.msh");

            sw.WriteLine(numnp);
            for (int i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (int i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (int i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }

        /// <summary>
        /// Runs automesh2d with parameters and a uniform density of 5.0 only, setting no outer
        /// boundary, constraint or window. It then writes the result the same way as Test1.
        /// </summary>
        static void Test2()
        {
            automesh2d amg = new automesh2d();

            int[] param = new int[14];
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 3;
            param[9] = 100;
            param[10] = 1;
            param[11] = 0;
            param[12] = 0;
            param[13] = 0;

            amg.SetParameters(param);
            amg.dst_GenUniformDen(5.0);

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            StreamWriter sw = new StreamWriter("outmesh.msh");

            sw.WriteLine(numnp);
            for (int i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (int i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (int i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }

        /// <summary>
        /// Uses the same square and crossing lines as Test1, with two rectangular density windows
        /// in place of a uniform density.
        /// </summary>
        static void Test3()
        {
            automesh2d amg = new automesh2d();;

            int[] param = new int[14];
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 3;
            param[9] = 100;
            param[10] = 1;
            param[11] = 0;
            param[12] = 0;
            param[13] = 0;

            amg.SetParameters(param);

            // the outer boundary contour: a square;
            double[] outer = new double[8]{0.0, 0.0, 100.0, 0.0, 
                100.0, 100.0,0.0,100.0};

            amg.SetOuterBoundary2(4, outer);

            // a line will be add into the filed: just for testing;
            double[] line = new double[4]{-1.0, 50.0, 101.0, 50.0};
            double[] line2 = new double[4] { 50.0, -1.0, 50.0, 101.0 };

            amg.SetConstraintLine2(2, line);
            amg.SetConstraintLine2(2, line2);

            // the first density windown: a rectangle;
            double[] wnd1 = new double[] { -20.0, 110.0, -20.0, 50.0, 40.0, 50.0, 40.0, 110.0 };

            // wnd1 spans x from -20 to 40 and y from 50 to 110, covering the square's upper-left
            // part and reaching outside it, and it carries 2.0.
            amg.dst_AddADensityWindow(2.0, 4, wnd1);

            // the second density windown: a rectangle;
            double[] wnd2 = new double[] { 50.0, 30.0, 50.0, -10.0, 110.0, -10.0, 110.0, 30.0 };
            // wnd2 spans x from 50 to 110 and y from -10 to 30, covering the lower-right part, and
            // it carries 5.0. Both windows are added before the density is generated from them.
            amg.dst_AddADensityWindow(5.0, 4, wnd2);

            amg.dst_GenDenByWnd(3.0);

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            StreamWriter sw = new StreamWriter("outmesh.msh"); 

            sw.WriteLine(numnp);
            for (int i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (int i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (int i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }

        /// <summary>
        /// Uses the same square and lines as Test1, with the density set from two explicit points
        /// instead of windows.
        /// </summary>
        static void Test4()
        {
            automesh2d amg = new automesh2d();;

            int[] param = new int[14];
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 3;
            param[9] = 100;
            param[10] = 1;
            param[11] = 0;
            param[12] = 0;
            param[13] = 0;

            amg.SetParameters(param);

            // the outer boundary contour: a square;
            double[] outer = new double[8]{0.0, 0.0, 100.0, 0.0, 
                100.0, 100.0,0.0,100.0};

            amg.SetOuterBoundary2(4, outer);

            // a line will be add into the filed: just for testing;
            double[] line = new double[4]{-1.0, 50.0, 101.0, 50.0};
            double[] line2 = new double[4] { 50.0, -1.0, 50.0, 101.0 };

            amg.SetConstraintLine2(2, line);
            amg.SetConstraintLine2(2, line2);

            // Two records of four doubles each, matching the count 2 passed below: 0, -1, 50, 2
            // and then 1, 50, 50, 5.
            double[] ptExt = new double[8];
            ptExt[0] = 0.0;
            ptExt[1] = -1.0;
            ptExt[2] = 50.0;
            ptExt[3] = 2.0;
            ptExt[4] = 1.0;
            ptExt[5] = 50.0;
            ptExt[6] = 50.0;
            ptExt[7] = 5.0;

            // add two density points into the field;
            amg.dst_SetDensityPoints(2, ptExt);

            // generate the density by the points;
            amg.dst_GenDenByPts();

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            StreamWriter sw = new StreamWriter("outmesh.msh");

            sw.WriteLine(numnp);
            for (int i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (int i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (int i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }

        /// <summary>
        /// Uses the same geometry and windows as Test3, but the density comes from
        /// dst_GenDenByNum(1000) instead of dst_GenDenByWnd(3.0).
        /// </summary>
        static void Test5()
        {
            automesh2d amg = new automesh2d();

            int[] param = new int[14];
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 3;
            param[9] = 100;
            param[10] = 1;
            param[11] = 0;
            param[12] = 0;
            param[13] = 0;

            amg.SetParameters(param);

            // the outer boundary contour: a square;
            double[] outer = new double[8]{0.0, 0.0, 100.0, 0.0, 
                100.0, 100.0,0.0,100.0};

            amg.SetOuterBoundary2(4, outer);

            // a line will be add into the filed: just for testing;
            double[] line = new double[4]{-1.0, 50.0, 101.0, 50.0};
            double[] line2 = new double[4] { 50.0, -1.0, 50.0, 101.0 };

            amg.SetConstraintLine2(2, line);
            amg.SetConstraintLine2(2, line2);

            // the first density windown: a rectangle;
            double[] wnd1 = new double[] { -20.0, 110.0, -20.0, 50.0, 40.0, 50.0, 40.0, 110.0 };

            amg.dst_AddADensityWindow(2.0, 4, wnd1);

            // the second density windown: a rectangle;
            double[] wnd2 = new double[] { 50.0, 30.0, 50.0, -10.0, 110.0, -10.0, 110.0, 30.0 };
            amg.dst_AddADensityWindow(5.0, 4, wnd2);

            amg.dst_GenDenByNum(1000);

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            StreamWriter sw = new StreamWriter("outmesh.msh");

            sw.WriteLine(numnp);
            for (int i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (int i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (int i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }

        /// <summary>
        /// Meshes the same square given as forty boundary points, ten per side, with no constraint
        /// or density call, using the fifteen-slot parameter set.
        /// </summary>
        static void Test6()
        {
            automesh2d amg = new automesh2d();;

            int[] param = new int[15];
            param[0] = 1;
            param[1] = 40;
            param[2] = 40;
            param[3] = 10;
            param[4] = 10;
            param[5] = 4;
            param[6] = 0;
            param[7] = 1;
            param[8] = 1;
            param[9] = 100;
            param[10] = 1;
            param[11] = 1;
            param[12] = 0;
            param[13] = 0;
            param[14] = 175;

            amg.SetParameters(param);

            // the outer boundary contour: a square; counter clock-wise direction;
            double[] outer = new double[80];
            // k counts points across all four sides and reaches 40, filling every one of the 80
            // slots in outer.
            int k = 0, i;

            // Each side starts at its corner and stops one step short of the next corner: bottom
            // (0,0) to (90,0), right (100,0) to (100,90), top (100,100) to (10,100), left (0,100)
            // to (0,10). As a result no corner appears twice.
            for (i = 0; i < 10; i++)
            {
                outer[k * 2] = 10 * i;
                outer[k * 2 + 1] = 0.0;
                k++;
            }

            for (i = 0; i < 10; i++)
            {
                outer[k * 2] = 100.0;
                outer[k * 2 + 1] = 10 * i;
                k++;
            }

            for (i = 0; i < 10; i++)
            {
                outer[k * 2] = 100 - i * 10.0;
                outer[k * 2 + 1] = 100.0;
                k++;
            }

            for (i = 0; i < 10; i++)
            {
                outer[k * 2] = 0.0;
                outer[k * 2 + 1] = 100 - i*10.0;
                k++;
            }


            amg.SetOuterBoundary2(40, outer);

            if (amg.Run() != 0)
            {
                Console.WriteLine("Mesh generation failed!");
                return;
            }

            int numnp = amg.GetNumOfNodes();
            int numel = amg.GetNumOfElements();
            int numbm = amg.GetNumOfBeams();

            double[] nodexy = new double[numnp * 2];
            int[] ele = new int[numel * 4];
            int[] bm = new int[numbm * 2];

            amg.GetMeshNodes(nodexy);
            amg.GetMeshElements(ele);
            amg.GetMeshBeams(bm);


            Console.WriteLine("numnp=" + numnp.ToString());
            Console.WriteLine("numel=" + numel.ToString());
            Console.WriteLine("numbm=" + numbm.ToString());

            StreamWriter sw = new StreamWriter("outmesh.msh");

            sw.WriteLine(numnp);
            for (i = 0; i < numnp; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + nodexy[i * 2].ToString() + " " + nodexy[i * 2 + 1].ToString());
            }

            sw.WriteLine(numel);
            for (i = 0; i < numel; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + ele[i * 4].ToString() + " " + ele[i * 4 + 1].ToString()
                    + " " + ele[i * 4 + 2].ToString() + " " + ele[i * 4 + 3].ToString());
            }

            sw.WriteLine(numbm);
            for (i = 0; i < numbm; i++)
            {
                sw.WriteLine((i + 1).ToString() + " " + bm[i * 2].ToString() + " " + bm[i * 2 + 1].ToString());
            }

            sw.Close();
        }


        /// <summary>
        /// Reads one integer and runs the matching example: 0-6 are Test0-Test6, 7-9 are the
        /// automesh2dui tests, 10 is quadopttest, and any other value does nothing. A non-numeric
        /// line throws a FormatException, while end of input gives null, which Convert.ToInt32
        /// turns into 0 so Test0 runs.
        /// </summary>
        static void Main(string[] args)
        {
            Console.WriteLine("Please input the exmpale no (0-9):");
            int exampleNo = Convert.ToInt32(Console.ReadLine());

            switch (exampleNo)
            {
                case 0: Test0();
                    break;
                case 1: Test1();
                    break;
                case 2: Test2();
                    break;
                case 3: Test3();
                    break;
                case 4: Test4();
                    break;
                case 5: Test5();
                    break;
                case 6: Test6();
                    break;
                case 7:
                    automesh2duitest1();
                    break;
                case 8:
                    automesh2duitest2();
                    break;
                case 9:
                    automesh2duitest3();
                    break;
                case 10:
                    quadopttest();
                    break;
                default: break;
            }
        }

        /// <summary>
        /// Loads BeforeCleanup.msh the same way as automesh2duitest3 but cleans it with quadopt. It
        /// then writes the cleaned mesh itself to AfterCleanup.msh, the same file that case 9
        /// produces.
        /// </summary>
        static void quadopttest()
        {
            quadopt quadTest = new quadopt();
            using (StreamReader streamReader = new StreamReader("BeforeCleanup.msh"))
            {
                string readString = streamReader.ReadLine();
                if (readString == null) return;

                int numnp = Convert.ToInt32(readString);
                double[] nodes = new double[numnp * 2];
                for (int i = 0; i < numnp; i++)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null) return;

                    string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    nodes[i * 2] = double.Parse(strs[1]);
                    nodes[i * 2 + 1] = double.Parse(strs[2]);
                }

                readString = streamReader.ReadLine();
                if (readString == null) return;

                int numnel = Convert.ToInt32(readString);
                int[] elements = new int[numnel * 4];
                for (int i = 0; i < numnel; i++)
                {
                    readString = streamReader.ReadLine();
                    if (readString == null) return;

                    string[] strs = readString.Split(' ', StringSplitOptions.RemoveEmptyEntries);

                    // element index starts from 0
                    elements[i * 4] = Convert.ToInt32(strs[1]);
                    elements[i * 4 + 1] = Convert.ToInt32(strs[2]);
                    elements[i * 4 + 2] = Convert.ToInt32(strs[3]);
                    elements[i * 4 + 3] = Convert.ToInt32(strs[4]);
                }

                // The same 2 is passed to GetNdCoords below, and it equals the number of doubles
                // per node in nodes.
                quadTest.SetMesh(numnp, nodes, numnel, elements, 2);
                quadTest.QuadCleanUp();

                // The output arrays are re-sized from the counts reported after QuadCleanUp, not
                // from the counts read from the file.
                numnp = quadTest.GetNP();
                numnel = quadTest.GetNE();

                Console.WriteLine("numnp=" + numnp.ToString());
                Console.WriteLine("numel=" + numnel.ToString());

                nodes = new double[numnp * 2];
                elements = new int[numnel * 4];

                quadTest.GetNdCoords(nodes, 2);
                quadTest.GetElConnects(elements);

                // Written with the same node and element layout as the file read above, so the
                // output can be fed back in as BeforeCleanup.msh.
                StreamWriter sw = new StreamWriter("AfterCleanup.msh");

                sw.WriteLine(numnp);
                for (int i = 0; i < numnp; i++)
                {
                    sw.WriteLine((i + 1).ToString() + " " + nodes[i * 2].ToString() + " " + nodes[i * 2 + 1].ToString());
                }

                sw.WriteLine(numnel);
                for (int i = 0; i < numnel; i++)
                {
                    sw.WriteLine((i + 1).ToString() + " " + elements[i * 4].ToString() + " " + 
                        elements[i * 4 + 1].ToString() + " " + elements[i * 4 + 2].ToString() + 
                        " " + elements[i * 4 + 3].ToString());
                }

                sw.Close();
            }
        }
    }
}
