/*
 * Measures elements and reports on the model, with a few editing tools, all reading each element's
 * stored data rather than its geometry. Measure derives length, area and volume from the path and
 * prisms for Info and Schedule; Section cuts the same prisms with a horizontal plane, ExportIFC
 * writes them as extruded solids in an IFC4 STEP file, and Repair rebuilds geometry from the data.
 * MoveArray copies through Copy, which re-adds each element from moved points and recurses from a
 * wall into its inserts.
 */
using Rhino.DocObjects;
using System.Numerics;
using System.Text;

namespace TalreRen;

/// <summary>Spaces, model tools and reports, on the element model's data and prisms.</summary>
public partial class CfPlugin
{
    // Path length (closed for slabs and spaces); plan area of slabs, spaces and roofs, else length × height; the prisms' volume.
    internal static (double Length, double Area, double Volume) Measure(RhinoDoc doc, RhinoObject o)
    {
        ObjectAttributes a = o.Attributes;
        Point3d[] p = Path(a);
        // Only slabs and spaces add the closing edge back to the first point, so the slab 0,0
        // 5000,0 5000,4000 0,4000 measures 18000.
        bool closed = Kind(a) == "Slab" || Kind(a) == "Space";
        double len = p.Select((q, i) => i + 1 < p.Length ? q.DistanceTo(p[i + 1]) : closed ? q.DistanceTo(p[0]) : 0).Sum();
        // Area2 is twice the signed area, hence the halved absolute value; a roof takes the
        // rectangle of its first two points (0,0 to 6000,4000 gives 24,000,000); anything else is
        // length × Height, which is 0 for a kind without Height, as the schedule's beam row shows.
        double area = closed ? Math.Abs(Area2(p)) / 2 : Kind(a) == "Roof" ? Math.Abs((p[1].X - p[0].X) * (p[1].Y - p[0].Y)) : len * Get(a, "Height");
        // The summed fan cross products from P[0] give twice a planar base's area, times the
        // length of V for the volume: a 5000 × 200 × 3000 wall gives 3,000,000,000, and a base of
        // under three points gives 0.
        return (len, area, Prisms(doc, a, o.Id).Sum(r => r.P.Skip(1).Zip(r.P.Skip(2), (b, c) => Vector3d.CrossProduct(b - r.P[0], c - r.P[0])).Aggregate(Vector3d.Zero, (s, v) => s + v).Length / 2 * r.V.Length));
    }

    static bool AskName(ObjectAttributes a, string prompt, string name)
    {
        bool ok = RhinoGet.GetString(prompt, true, ref name) != Result.Cancel;
        a.Name = name;
        return ok;
    }

    /// <summary>
    /// A cancelled name stops the chain before the area prints; the points 0,0 4000,0 4000,3000
    /// print area 6000000.
    /// </summary>
    static Result SpaceCreate(RhinoDoc doc) => Draw(doc, "Space", 3, int.MaxValue, 0, (a, p) => AskName(a, "Name", "Space") && Tell(a.Name + ": area " + F(Math.Abs(Area2(p)) / 2)));
    static bool Tell(string message) { RhinoApp.WriteLine(message); return true; }

    // The nearest edge moves outward, to the right of the anticlockwise polygon.
    static Result EdgeEdit(RhinoDoc doc)
    {
        RhinoObject o = Pick("Pick a slab or space", 1, "Slab", "Space")?[0];
        double dist = 0;
        if (o == null || RhinoGet.GetPoint("Point near the edge", false, out Point3d at) != Result.Success || RhinoGet.GetNumber("Distance outward", false, ref dist) != Result.Success) return Result.Cancel;
        Point3d[] p = Path(o.Attributes);
        // Picks the nearest edge by distance to the finite segment; edge e runs from p[e] to p[(e
        // + 1) % n], the last one closing back to p[0].
        int n = p.Length, e = Enumerable.Range(0, n).OrderBy(i => new Line(p[i], p[(i + 1) % n]).DistanceTo(at, true)).First();
        // Turns the edge direction to its right, which is outward for an anticlockwise path: from
        // 5000,4000 to 0,4000 that is +Y, so 1000 moves the edge to y 5000 and the area to
        // 25,000,000; a negative distance moves it inward.
        Vector3d d = Vector3d.CrossProduct(Dir(p[e], p[(e + 1) % n]), Up) * dist;
        p[e] += d;
        p[(e + 1) % n] += d;
        Change(doc, o, a => { SetPath(a, p); return true; });
        RhinoApp.WriteLine("Area: " + F(Area2(p) / 2));
        return Result.Success;
    }

    // A copy moved by v: an element is added anew from its moved data, a wall with copies of its inserts.
    static void Copy(RhinoDoc doc, RhinoObject o, Vector3d v, Guid host)
    {
        ObjectAttributes a = o.Attributes.Duplicate();
        if (Kind(a) == null) { GeometryBase g = o.Geometry.Duplicate(); g.Translate(v); doc.Objects.Add(g, a); return; }
        Point3d[] w = IsInsert(Kind(a)) ? Path(doc.Objects.Find(HostOf(a)).Attributes) : null;
        // Copied with its wall, an insert is re-hosted on the new wall and keeps its offset, since
        // the wall moved by the same vector.
        if (host != Guid.Empty) a.SetUserString("CFX.Host", host.ToString());
        else if (w != null) Set(a, "Offset", Get(a, "Offset") + v * Dir(w[0], w[1]));
        Guid id = Add(doc, Kind(a), Path(a).Select(p => p + v), a);
        // Inserts are listed from the original id before any copy is added, and hosted on the new
        // id.
        foreach (RhinoObject i in Inserts(doc, o.Id).ToList()) Copy(doc, i, v, id);
    }

    static Result MoveArray(RhinoDoc doc)
    {
        List<RhinoObject> objs = Pick("Objects to copy", 0);
        // The loop makes copies 1 to n: 2 gives offsets of one and two times to − from, such as y
        // 3000 and 6000, and 0 gives none.
        double n = 1;
        if (objs == null || RhinoGet.GetPoint("Base point", false, out Point3d from) != Result.Success || RhinoGet.GetPoint("Target point", false, out Point3d to) != Result.Success
            || RhinoGet.GetNumber("Count", false, ref n) != Result.Success) return Result.Cancel;
        // An insert whose wall is also picked is skipped, since copying the wall already copies
        // it.
        foreach (RhinoObject o in objs.Where(o => !objs.Any(w => w.Id == HostOf(o.Attributes))))
            for (int i = 1; i <= n; i++) Copy(doc, o, (to - from) * i, Guid.Empty);
        return Result.Success;
    }

    static Result Info(RhinoDoc doc)
    {
        RhinoObject o = Pick("Pick an element", 1)?[0];
        if (o == null) return Result.Cancel;
        string kind = Kind(o.Attributes);
        if (kind == null) { RhinoApp.WriteLine("Not an element."); return Result.Failure; }
        var m = Measure(doc, o);
        RhinoApp.WriteLine((kind + " " + o.Attributes.Name).Trim() + ": " + string.Concat(Params(kind).Select(p => p + " " + F(Get(o.Attributes, p)) + ", ")) + "length " + F(m.Length) + ", area " + F(m.Area) + ", volume " + F(m.Volume));
        return Result.Success;
    }

    static Result Schedule(RhinoDoc doc)
    {
        var rows = doc.Objects.Where(o => Kind(o.Attributes) != null).GroupBy(o => Kind(o.Attributes)).Select(g =>
        {
            var m = g.Select(o => Measure(doc, o)).ToList();
            return string.Join(",", g.Key, g.Count(), F(m.Sum(x => x.Length)), F(m.Sum(x => x.Area)), F(m.Sum(x => x.Volume)));
        }).Prepend("Kind,Count,Length,Area,Volume").ToList();
        rows.ForEach(RhinoApp.WriteLine);
        string path = null;
        if (RhinoGet.GetString("CSV file (Enter skips)", true, ref path) == Result.Success) File.WriteAllLines(path, rows);
        return Result.Success;
    }

    // Each prism that the cut plane crosses adds its outline: a vertical prism its polygon, another (convex) one
    // the crossings of its edges ordered around their centre.
    static Result Section(RhinoDoc doc)
    {
        double z = 1000;
        if (RhinoGet.GetNumber("Cut height", false, ref z) != Result.Success) return Result.Cancel;
        var a = new ObjectAttributes { LayerIndex = StdLayer(doc, "Section") };
        int n = 0;
        // The list is taken first because outlines are added during the loop; they have no kind,
        // so they are never cut themselves.
        foreach (RhinoObject o in doc.Objects.Where(o => Kind(o.Attributes) != null).ToList())
            foreach (var (P, V) in Prisms(doc, o.Attributes, o.Id))
            {
                // Side edges from each base point along V, then the base polygon's edges, then the
                // top polygon's edges.
                var edges = P.Select(q => (q, q + V)).Concat(P.Select((q, i) => (q, P[(i + 1) % P.Length]))).Concat(P.Select((q, i) => (q + V, P[(i + 1) % P.Length] + V)));
                // Only edges whose ends lie strictly on opposite sides count, crossed at the
                // fraction (z − z1) / (z2 − z1); an end exactly at z gives no point from that
                // edge.
                var pts = edges.Where(e => (e.Item1.Z - z) * (e.Item2.Z - z) < 0).Select(e => e.Item1 + (e.Item2 - e.Item1) * ((z - e.Item1.Z) / (e.Item2.Z - e.Item1.Z))).ToList();
                if (pts.Count < 3) continue;
                Point3d c = new Point3d(pts.Average(q => q.X), pts.Average(q => q.Y), z);
                // A vertical prism's crossings come only from its side edges, already in outline
                // order; others are sorted by angle around their centre, which orders only convex
                // sections correctly.
                if (V.X != 0 || V.Y != 0) pts = pts.OrderBy(q => Math.Atan2(q.Y - c.Y, q.X - c.X)).ToList();
                doc.Objects.Add(new PolylineCurve(pts.Append(pts[0])), a);
                n++;
            }
        RhinoApp.WriteLine(n + " section outlines added.");
        return Result.Success;
    }

    // The 22-character IFC GlobalId of a Guid: its 128 bits in IFC's base-64 alphabet.
    static string Gid(Guid g)
    {
        // The leading 0 keeps the value positive, since hex parsing reads a top digit of 8 or more
        // as negative.
        BigInteger n = BigInteger.Parse("0" + g.ToString("N"), NumberStyles.HexNumber);
        // Digit i takes six bits from 6 × (21 − i), most significant first; 22 digits hold 132
        // bits, so the first digit is only 0 to 3.
        return new string(Enumerable.Range(0, 22).Select(i => "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$"[(int)(n >> 6 * (21 - i) & 63)]).ToArray());
    }

    static Result ExportIFC(RhinoDoc doc)
    {
        string path = null;
        if (RhinoGet.GetString("IFC file", false, ref path) != Result.Success) return Result.Cancel;
        var b = new StringBuilder();
        int last = 0;
        // Invariant culture, with at least one decimal: 5000 is written 5000.0.
        string R(double v) => v.ToString("0.0###", CultureInfo.InvariantCulture);
        // Appends '#n=…;' and returns '#n'; arguments are built before E runs, so every referenced
        // entity is written before its user.
        string E(string s) { b.Append("#" + ++last + "=" + s + ";\n"); return "#" + last; }
        string Pt(params double[] c) => E("IFCCARTESIANPOINT((" + string.Join(",", c.Select(R)) + "))");
        string D(Vector3d v) => E("IFCDIRECTION((" + R(v.X) + "," + R(v.Y) + "," + R(v.Z) + "))");
        string world = E("IFCAXIS2PLACEMENT3D(" + Pt(0, 0, 0) + ",$,$)"), ctx = E("IFCGEOMETRICREPRESENTATIONCONTEXT($,'Model',3,1.E-05," + world + ",$)");
        string units = E("IFCUNITASSIGNMENT((" + E("IFCSIUNIT(*,.LENGTHUNIT.,.MILLI.,.METRE.)") + "))"), place = E("IFCLOCALPLACEMENT($," + world + ")");
        // Project, building and relations get new GlobalIds on each export; elements reuse their
        // object ids.
        string project = E($"IFCPROJECT('{Gid(Guid.NewGuid())}',$,'TalreRen',$,$,$,$,({ctx}),{units})");
        string building = E($"IFCBUILDING('{Gid(Guid.NewGuid())}',$,'Building',$,$,{place},$,$,.ELEMENT.,$,$,$)");
        E($"IFCRELAGGREGATES('{Gid(Guid.NewGuid())}',$,$,$,{project},({building}))");
        var elements = new List<string>();
        // Only kinds at positions 1 to 10 of Kinds are exported; an object without a kind gives −1
        // and is left out.
        foreach (RhinoObject o in doc.Objects.Where(o => Array.IndexOf(Kinds, Kind(o.Attributes)) is int k && k >= 1 && k <= 10))
        {
            string kind = Kind(o.Attributes), solids = string.Join(",", Prisms(doc, o.Attributes, o.Id).Select(r =>
            {
                Vector3d x = r.P[1] - r.P[0], z = r.V;
                x.Unitize();
                z.Unitize();
                // Profile points are the dot products of each point's offset from P[0] with x and
                // with z × x.
                var outline = r.P.Select(q => Pt((q - r.P[0]) * x, (q - r.P[0]) * Vector3d.CrossProduct(z, x))).ToList();
                string profile = E("IFCARBITRARYCLOSEDPROFILEDEF(.AREA.,$," + E("IFCPOLYLINE((" + string.Join(",", outline.Append(outline[0])) + "))") + ")");
                // Placed at P[0] with axis z and reference x, and extruded along local Z, which is
                // V's direction, by V's length.
                return E($"IFCEXTRUDEDAREASOLID({profile},{E($"IFCAXIS2PLACEMENT3D({Pt(r.P[0].X, r.P[0].Y, r.P[0].Z)},{D(z)},{D(x)})")},{D(Vector3d.ZAxis)},{R(r.V.Length)})");
            }));
            string shape = E($"IFCPRODUCTDEFINITIONSHAPE($,$,({E($"IFCSHAPEREPRESENTATION({ctx},'Body','SweptSolid',({solids}))")}))");
            // Curtain becomes CURTAINWALL and other kinds are capitalised; doors and windows take
            // four more unset attributes.
            elements.Add(E($"IFC{(kind == "Curtain" ? "CURTAINWALL" : kind.ToUpperInvariant())}('{Gid(o.Id)}',$,'{kind}',$,$,{place},{shape},$,${(kind == "Door" || kind == "Window" ? ",$,$,$,$" : "")})"));
        }
        E($"IFCRELCONTAINEDINSPATIALSTRUCTURE('{Gid(Guid.NewGuid())}',$,$,$,({string.Join(",", elements)}),{building})");
        File.WriteAllText(path, "ISO-10303-21;\nHEADER;\nFILE_DESCRIPTION((''),'2;1');\nFILE_NAME('','',(''),(''),'TalreRen','TalreRen','');\nFILE_SCHEMA(('IFC4'));\nENDSEC;\nDATA;\n" + b + "ENDSEC;\nEND-ISO-10303-21;\n");
        RhinoApp.WriteLine(elements.Count + " elements exported.");
        return Result.Success;
    }

    // Rebuilds every element from its data; an insert whose wall is gone is deleted.
    static Result Repair(RhinoDoc doc)
    {
        int built = 0, deleted = 0, bad = 0;
        foreach (RhinoObject o in doc.Objects.Where(o => Kind(o.Attributes) != null))
            try
            {
                // An insert whose wall is gone is deleted, not rebuilt; an element that throws is
                // counted as unreadable and the loop goes on.
                if (IsInsert(Kind(o.Attributes)) && doc.Objects.Find(HostOf(o.Attributes)) == null) deleted += doc.Objects.Delete(o.Id, true) ? 1 : 0;
                else built += doc.Objects.Replace(o.Id, Build(doc, o.Attributes, o.Id)) ? 1 : 0;
            }
            catch (Exception) { bad++; }
        RhinoApp.WriteLine(built + " rebuilt, " + deleted + " deleted, " + bad + " unreadable.");
        return Result.Success;
    }
}
