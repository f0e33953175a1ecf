/*
 * Stores each building element in one document object's user strings and rebuilds its geometry
 * from them. Add writes the kind, the points and default parameters, then adds the built object.
 * Save rewrites the data and replaces the geometry of a wall together with every insert it hosts.
 * Build turns axes, reference lines, spaces and openings into curves and every other kind into a
 * Brep of the prisms from Prisms, which cuts a wall into pieces around its inserts' holes using
 * Hole. The command handlers collect points or picks, fill attributes through prompt callbacks,
 * and all go through Draw, Change or Insert, so every change reaches Add or Save.
 */
using Rhino.DocObjects;
namespace TalreRen;

/// <summary>The element model: an element is one document object whose user strings hold its kind (CFX.Type), its points (CFX.Path),
/// one CFX.Param per parameter and, for an insert, CFX.Host and CFX.Offset. Its geometry is rebuilt from these alone.</summary>
public partial class CfPlugin
{
    static readonly Vector3d Up = Vector3d.ZAxis;
    /// <summary>
    /// An empty user string counts as absent and gives null.
    /// </summary>
    static string U(ObjectAttributes a, string key) => a.GetUserString("CFX." + key) is string v && v != "" ? v : null;
    internal static string Kind(ObjectAttributes a) => U(a, "Type");
    /// <summary>
    /// A missing parameter reads as 0; parsing uses the invariant culture to match what F writes.
    /// </summary>
    internal static double Get(ObjectAttributes a, string param) => double.Parse(U(a, param) ?? "0", CultureInfo.InvariantCulture);
    static void Set(ObjectAttributes a, string param, double v) => a.SetUserString("CFX." + param, F(v));
    /// <summary>
    /// CFX.Path is semicolon-separated x,y,z triples; an object with no path throws here.
    /// </summary>
    internal static Point3d[] Path(ObjectAttributes a) => a.GetUserString("CFX.Path").Split(';').Select(s => s.Split(',').Select(x => double.Parse(x, CultureInfo.InvariantCulture)).ToArray()).Select(v => new Point3d(v[0], v[1], v[2])).ToArray();
    static void SetPath(ObjectAttributes a, IEnumerable<Point3d> pts) => a.SetUserString("CFX.Path", string.Join(";", pts.Select(p => F(p.X) + "," + F(p.Y) + "," + F(p.Z))));
    /// <summary>
    /// For example, "Window" gives Width, Height and Sill in the order of the defaults, "Wall"
    /// gives Thickness and Height, and "Axis" gives none.
    /// </summary>
    internal static string[] Params(string kind) => Cfg.Keys.Where(k => k.StartsWith(kind + ".")).Select(k => k.Substring(kind.Length + 1)).ToArray();
    static bool IsInsert(string kind) => kind == "Door" || kind == "Window" || kind == "Opening";
    static Guid HostOf(ObjectAttributes a) => Guid.TryParse(U(a, "Host"), out Guid g) ? g : Guid.Empty;
    /// <summary>
    /// Matches the host by its Guid string and scans every document object.
    /// </summary>
    static IEnumerable<RhinoObject> Inserts(RhinoDoc doc, Guid wall) => doc.Objects.Where(o => o.Attributes.GetUserString("CFX.Host") == wall.ToString());
    static Vector3d Dir(Point3d a, Point3d b) { Vector3d d = b - a; d.Unitize(); return d; }
    // Twice the signed plan area: positive when the polygon runs anticlockwise.
    static double Area2(IList<Point3d> p) => p.Select((q, i) => q.X * p[(i + 1) % p.Count].Y - p[(i + 1) % p.Count].X * q.Y).Sum();

    /// <summary>
    /// The four corners o, o+x, o+x+y and o+y, with z as the extrusion vector.
    /// </summary>
    static (Point3d[] P, Vector3d V) Box(Point3d o, Vector3d x, Vector3d y, Vector3d z) => (new[] { o, o + x, o + x + y, o + y }, z);
    // A bar along the unit horizontal d from a: u0..u1 along it, w wide across it, z0..z1 high.
    static (Point3d[] P, Vector3d V) Bar(Point3d a, Vector3d d, double u0, double u1, double w, double z0, double z1)
        => Box(a + d * u0 - Vector3d.CrossProduct(Up, d) * w / 2 + Up * z0, d * (u1 - u0), Vector3d.CrossProduct(Up, d) * w, Up * (z1 - z0));

    // An insert's hole along its wall (u) and in height (z); throws when it does not fit inside the wall.
    static (double U0, double U1, double Z0, double Z1) Hole(RhinoDoc doc, ObjectAttributes a, out Point3d[] wall)
    {
        // An insert whose host Guid is empty or no longer found throws, which stops any build that
        // needs it.
        ObjectAttributes w = doc.Objects.Find(HostOf(a))?.Attributes ?? throw new InvalidOperationException("The wall of this " + Kind(a) + " is gone.");
        wall = Path(w);
        double o = Get(a, "Offset"), half = Get(a, "Width") / 2, sill = Get(a, "Sill");
        // For example, offset 1000 and width 900 give a hole from 550 to 1450, which must lie
        // within the wall's length; sill plus height must not pass the wall's height.
        if (o - half < 0 || o + half > wall[0].DistanceTo(wall[1]) || sill < 0 || sill + Get(a, "Height") > Get(w, "Height"))
            throw new InvalidOperationException("The " + Kind(a) + " does not fit in its wall.");
        return (o - half, o + half, sill, sill + Get(a, "Height"));
    }

    // The solids of an element as prisms: a closed planar polygon and an extrusion vector square to it.
    internal static List<(Point3d[] P, Vector3d V)> Prisms(RhinoDoc doc, ObjectAttributes a, Guid id)
    {
        var r = new List<(Point3d[] P, Vector3d V)>();
        Point3d[] p = Path(a), wall;
        double G(string n) => Get(a, n);
        // Length and direction come from the first two points only; single-point kinds get 0 and
        // the X axis.
        double len = p.Length > 1 ? p[0].DistanceTo(p[1]) : 0, h = G("Height");
        Vector3d d = p.Length > 1 ? Dir(p[0], p[1]) : Vector3d.XAxis;
        switch (Kind(a))
        {
            case "Wall":
                double x = 0;
                // Spans with no length or height are dropped, so a door with sill 0 leaves no
                // piece under it.
                void Piece(double u0, double u1, double z0, double z1) { if (u1 > u0 && z1 > z0) r.Add(Bar(p[0], d, u0, u1, G("Thickness"), z0, z1)); }
                // Walks along the wall from x = 0 with the holes sorted by start, adding the
                // full-height piece before each hole and the pieces below and above it. For
                // example, a 5000-long, 3000-high wall with a window from 1000 to 2200, sill 900
                // and height 1500 gives 0–1000 full, 1000–2200 from 0 to 900, 1000–2200 from 2400
                // to 3000, and then 2200–5000 full.
                foreach (var (u0, u1, z0, z1) in Inserts(doc, id).Select(o => Hole(doc, o.Attributes, out wall)).OrderBy(o => o.U0))
                { Piece(x, u0, 0, h); Piece(u0, u1, 0, z0); Piece(u0, u1, z1, h); x = u1; }
                Piece(x, len, 0, h);
                break;
            case "Door":
            case "Window":
                var hole = Hole(doc, a, out wall);
                // The panel is centred on the wall's line: 40 thick for a door and 20 for a
                // window.
                r.Add(Bar(wall[0], Dir(wall[0], wall[1]), hole.U0, hole.U1, Kind(a) == "Door" ? 40 : 20, hole.Z0, hole.Z1));
                break;
            // The column is centred on its point, Width along X and Depth along Y, whatever
            // direction was drawn.
            case "Column": r.Add(Bar(p[0], Vector3d.XAxis, -G("Width") / 2, G("Width") / 2, G("Depth"), 0, h)); break;
            case "Beam":
                // s is horizontal and across the beam, and u = d × s points upward, square to d.
                // So the drawn line runs along the top centre of the beam, which hangs Depth below
                // it.
                Vector3d s = Vector3d.CrossProduct(Up, d), u = Vector3d.CrossProduct(d, s);
                s.Unitize(); u.Unitize();
                r.Add(Box(p[0] - s * G("Width") / 2 - u * G("Depth"), s * G("Width"), u * G("Depth"), p[1] - p[0]));
                break;
            // The polygon is extruded downward by Thickness, so the drawn points form the top
            // face; Add has made them anticlockwise.
            case "Slab": r.Add((p, -Up * G("Thickness"))); break;
            case "Roof":
                // The two points are plan corners of an axis-aligned rectangle; c is its minimum
                // corner.
                var c = new Point3d(Math.Min(p[0].X, p[1].X), Math.Min(p[0].Y, p[1].Y), p[0].Z);
                Vector3d along = new Vector3d(Math.Abs(p[1].X - p[0].X), 0, 0), span = new Vector3d(0, Math.Abs(p[1].Y - p[0].Y), 0);
                // The longer side becomes the ridge direction, and the gable triangle spans the
                // shorter side.
                if (along.Length < span.Length) { Vector3d t = along; along = span; span = t; }
                // The apex rises half the span times tan(slope); for example, a 6000 span at slope
                // 30 gives 3000 × tan 30° ≈ 1732.
                r.Add((new[] { c, c + span, c + span / 2 + Up * (span.Length / 2 * Math.Tan(G("Slope") * Math.PI / 180)) }, along));
                break;
            case "Railing":
                for (int i = 0; i + 1 < p.Length; i++)
                {
                    Vector3d di = Dir(p[i], p[i + 1]);
                    double li = p[i].DistanceTo(p[i + 1]);
                    // Posts 50 square are set every Spacing from each segment's start and stop 50
                    // short of the top, where the 50-high rail runs along the segment.
                    for (double t = 0; t < li; t += G("Spacing")) r.Add(Bar(p[i], di, t - 25, t + 25, 50, 0, h - 50));
                    r.Add(Bar(p[i], di, 0, li, 50, h - 50, h));
                }
                // The last point gets its own post; a square post only rotates with d.
                r.Add(Bar(p[p.Length - 1], d, -25, 25, 50, 0, h - 50));
                break;
            case "Stair":
                // For example, height 3000 with riser 175 gives ceil(17.14) = 18 steps, each
                // len/18 deep and each a solid from the floor up to its own tread height
                // h·(i+1)/18.
                int n = (int)Math.Ceiling(h / G("Riser"));
                for (int i = 0; i < n; i++) r.Add(Bar(p[0], d, len * i / n, len * (i + 1) / n, G("Width"), 0, h * (i + 1) / n)); break;
            case "Curtain":
                // Mullions 50 wide sit at (len−50)·i/bays, so the last one ends at len; panels 20
                // thick fill each bay between the 50-high sill and head rails. For example, len
                // 4000 with spacing 1500 gives 3 bays and mullions at 0, 1316.67, 2633.33 and
                // 3950.
                int bays = (int)Math.Ceiling(len / G("Spacing"));
                for (int i = 0; i <= bays; i++)
                {
                    double m = (len - 50) * i / bays;
                    r.Add(Bar(p[0], d, m, m + 50, 50, 0, h));
                    if (i < bays) r.Add(Bar(p[0], d, m + 50, (len - 50) * (i + 1) / bays, 20, 50, h - 50));
                }
                r.Add(Bar(p[0], d, 0, len, 50, 0, 50)); r.Add(Bar(p[0], d, 0, len, 50, h - 50, h)); break;
        }
        return r;
    }

    static GeometryBase Build(RhinoDoc doc, ObjectAttributes a, Guid id)
    {
        Point3d[] p = Path(a), wall;
        switch (Kind(a))
        {
            case "Axis":
            case "RefLine":
                // Up × d points to the left of the drawn direction; for example, a line from (0,0)
                // to (1000,0) with offset 100 lies at y = 100. Axes have no Offset parameter, so
                // Get gives 0 for them.
                Vector3d off = Vector3d.CrossProduct(Up, Dir(p[0], p[1])) * Get(a, "Offset");
                return new LineCurve(p[0] + off, p[1] + off);
            case "Space":
                // Closed by repeating the first point.
                return new PolylineCurve(p.Append(p[0]));
            case "Opening":
                var (u0, u1, z0, z1) = Hole(doc, a, out wall);
                Vector3d d = Dir(wall[0], wall[1]);
                return new PolylineCurve(new[] { u0, u1, u1, u0, u0 }.Select((u, i) => wall[0] + d * u + Up * (i == 1 || i == 2 ? z1 : z0)));
        }
        var b = new Brep();
        // Each prism's polygon is closed, extruded along V from a plane whose normal is V, and
        // capped, so V must be square to the polygon.
        foreach (var (P, V) in Prisms(doc, a, id)) b.Append(Extrusion.Create(new PolylineCurve(P.Append(P[0])), new Plane(P[0], V), V.Length, true).ToBrep(true));
        return b;
    }

    // Adds an element on its kind's standard layer, with the settings' defaults for the parameters it has not been given.
    internal static Guid Add(RhinoDoc doc, string kind, IEnumerable<Point3d> pts, ObjectAttributes a = null)
    {
        a = a ?? new ObjectAttributes();
        var s = Cfg.Load();
        a.SetUserString("CFX.Type", kind);
        // Slabs and spaces are stored anticlockwise, reversed when Area2 is negative, so a slab's
        // polygon always winds the same way.
        SetPath(a, (kind == "Slab" || kind == "Space") && Area2(pts.ToList()) < 0 ? pts.Reverse() : pts);
        a.LayerIndex = StdLayer(doc, kind, s);
        // Parameters already on the given attributes, such as Insert's sizes or the RefLine
        // offset, are kept; only missing ones get the defaults, and other keys such as Offset on
        // an insert are left alone.
        foreach (string p in Params(kind)) if (U(a, p) == null) Set(a, p, s[kind + "." + p]);
        // Guid.Empty is enough for a new element, since nothing can name it as host yet.
        Guid id = doc.Objects.Add(Build(doc, a, Guid.Empty), a);
        // A new insert's hole must be cut into its wall, which Save does now that the insert is in
        // the document.
        if (IsInsert(kind)) Save(doc, id, a);
        return id;
    }

    // Stores an element's new data and rebuilds it with its wall and that wall's inserts; nothing changes when a build fails.
    internal static void Save(RhinoDoc doc, Guid id, ObjectAttributes a)
    {
        ObjectAttributes old = doc.Objects.Find(id).Attributes;
        // The new data is written first because Build reads each element back from the document.
        doc.Objects.ModifyAttributes(id, a, true);
        try
        {
            Guid wall = IsInsert(Kind(a)) ? HostOf(a) : id;
            // The wall comes first, then every insert it hosts; an element that is neither a wall
            // nor an insert matches no inserts and rebuilds alone.
            var ids = new[] { wall }.Concat(Inserts(doc, wall).Select(o => o.Id)).ToList();
            // All geometry is built before anything is replaced, so a throw leaves every object's
            // geometry as it was.
            var built = ids.Select(i => Build(doc, doc.Objects.Find(i).Attributes, i)).ToList();
            for (int i = 0; i < ids.Count; i++) doc.Objects.Replace(ids[i], built[i]);
        }
        catch { doc.Objects.ModifyAttributes(id, old, true); throw; }
    }

    static List<Point3d> Points(int min, int max)
    {
        var pts = new List<Point3d>();
        // Enter is accepted only once min points exist, input stops at max, and a cancel before
        // that returns null.
        for (Result r; pts.Count < max && (r = RhinoGet.GetPoint("Point " + (pts.Count + 1), pts.Count >= min, out Point3d p)) != Result.Nothing; pts.Add(p))
            if (r != Result.Success) { RhinoApp.WriteLine("At least " + min + " points are needed."); return null; }
        return pts;
    }

    // One element per point (per 1), per segment (per 2) or of all the points (per 0); ask completes its data.
    static Result Draw(RhinoDoc doc, string kind, int min, int max, int per, Func<ObjectAttributes, List<Point3d>, bool> ask = null)
    {
        List<Point3d> pts = Points(min, max);
        var a = new ObjectAttributes();
        if (pts == null || ask != null && !ask(a, pts)) return Result.Cancel;
        if (per == 0) Add(doc, kind, pts, a);
        else for (int i = 0; i + per <= pts.Count; i++) Add(doc, kind, pts.GetRange(i, per));
        return Result.Success;
    }

    // Picked objects, count of them (0: any number) and each of one of the kinds (none: any object); else null.
    static List<RhinoObject> Pick(string prompt, int count, params string[] kinds)
    {
        if (RhinoGet.GetMultipleObjects(prompt, false, ObjectType.AnyObject, out ObjRef[] refs) != Result.Success) return null;
        var objs = refs.Select(r => r.Object()).ToList();
        // The count and the kinds are both checked; with kinds given, an object with no CFX.Type
        // fails.
        if ((count == 0 || objs.Count == count) && (kinds.Length == 0 || objs.All(o => kinds.Contains(Kind(o.Attributes))))) return objs;
        RhinoApp.WriteLine("Wrong pick: needs " + (count > 0 ? count + " × " : "") + (kinds.Length > 0 ? string.Join("/", kinds) : "object"));
        return null;
    }

    static Result Change(RhinoDoc doc, RhinoObject o, Func<ObjectAttributes, bool> change)
    {
        ObjectAttributes a = o?.Attributes.Duplicate();
        // No pick or a false answer from change cancels without saving anything.
        if (o == null || !change(a)) return Result.Cancel;
        Save(doc, o.Id, a);
        return Result.Success;
    }

    // The generic edit: each parameter with its current value as default; Enter keeps it.
    static Result Edit(RhinoDoc doc, string kind) => Change(doc, Pick("Pick a " + kind, 1, kind)?[0],
        a => Params(kind).All(p => { double v = Get(a, p); bool ok = RhinoGet.GetNumber(p, true, ref v) != Result.Cancel; Set(a, p, v); return ok; }));

    /// <summary>
    /// The default label is one more than the number of axes in the document.
    /// </summary>
    static Result AxisDraw(RhinoDoc doc) => Draw(doc, "Axis", 2, 2, 0, (a, p) => AskName(a, "Label", (doc.Objects.Count(o => Kind(o.Attributes) == "Axis") + 1).ToString()));
    static Result AxisEdit(RhinoDoc doc) => Change(doc, Pick("Pick an axis", 1, "Axis")?[0], a => AskName(a, "Label", a.Name));

    static Result RefLine(RhinoDoc doc) => Draw(doc, "RefLine", 2, 2, 0, (a, p) =>
    {
        double off = Cfg.Load()["RefLine.Offset"];
        // Enter keeps the default; only Cancel stops the command, though the offset is still set
        // first.
        bool ok = RhinoGet.GetNumber("Offset to the left", true, ref off) != Result.Cancel;
        Set(a, "Offset", off);
        return ok;
    });

    static Result WallFromGrid(RhinoDoc doc)
    {
        List<RhinoObject> axes = Pick("Pick axes", 0, "Axis");
        axes?.ForEach(o => Add(doc, "Wall", Path(o.Attributes)));
        return axes == null ? Result.Cancel : Result.Success;
    }

    static Result WallOutline(RhinoDoc doc)
    {
        if (!(Pick("Pick a polyline", 1)?[0].Geometry is Curve c && c.TryGetPolyline(out Polyline pl))) { RhinoApp.WriteLine("No polyline."); return Result.Cancel; }
        // A polyline of n points gives n−1 walls; a closed one repeats its first point, so its
        // last segment closes the outline.
        for (int i = 0; i + 1 < pl.Count; i++) Add(doc, "Wall", new[] { pl[i], pl[i + 1] });
        return Result.Success;
    }

    // Two walls are extended or trimmed to the crossing of their lines; inserts keep their place in the model.
    static Result WallJoin(RhinoDoc doc)
    {
        List<RhinoObject> w = Pick("Pick two walls", 2, "Wall");
        if (w == null) return Result.Cancel;
        Point3d[] p = Path(w[0].Attributes), q = Path(w[1].Attributes);
        Vector3d d = p[1] - p[0], e = q[1] - q[0];
        // den is the plan cross product d × e; it is near zero when the walls are parallel, with a
        // tolerance scaled by both lengths.
        double den = d.X * e.Y - d.Y * e.X;
        if (Math.Abs(den) < 1e-9 * d.Length * e.Length) { RhinoApp.WriteLine("Parallel walls can't be joined."); return Result.Failure; }
        // Crossing of the two infinite lines in plan: x = p0 + d·t with t = ((q0−p0) × e)/den. For
        // example, p from (0,0) to (4000,0) and q from (5000,−1000) to (5000,2000) give t = 1.25
        // and x = (5000,0).
        Point3d x = p[0] + d * (((q[0].X - p[0].X) * e.Y - (q[0].Y - p[0].Y) * e.X) / den);
        foreach (RhinoObject o in w)
            Change(doc, o, a =>
            {
                Point3d[] ends = Path(a);
                Point3d xi = new Point3d(x.X, x.Y, ends[0].Z);
                // Whichever end is nearer the crossing moves to it and keeps its own height.
                int end = xi.DistanceTo(ends[0]) < xi.DistanceTo(ends[1]) ? 0 : 1;
                foreach (RhinoObject i in end == 0 ? Inserts(doc, o.Id) : new RhinoObject[0])
                {
                    ObjectAttributes ia = i.Attributes.Duplicate();
                    // Offsets are measured from the start, so moving the start shifts each
                    // insert's offset by (old start − new start)·direction. For example, a start
                    // moved 500 back raises every offset by 500, and the inserts stay in place.
                    Set(ia, "Offset", Get(ia, "Offset") + (ends[0] - xi) * Dir(ends[0], ends[1]));
                    // The inserts are updated before Change saves the wall, so the rebuild in Save
                    // already uses their new offsets.
                    doc.Objects.ModifyAttributes(i.Id, ia, true);
                }
                ends[end] = xi;
                SetPath(a, ends);
                return true;
            });
        return Result.Success;
    }

    static Result LayerMatch(RhinoDoc doc)
    {
        // Keeps only elements with a kind that are not on their standard layer, so the count
        // reports real moves.
        List<RhinoObject> objs = Pick("Pick elements", 0)?.Where(o => Kind(o.Attributes) != null && o.Attributes.LayerIndex != StdLayer(doc, Kind(o.Attributes))).ToList();
        if (objs == null) return Result.Cancel;
        objs.ForEach(o => Change(doc, o, a => { a.LayerIndex = StdLayer(doc, Kind(a)); return true; }));
        RhinoApp.WriteLine(objs.Count + " elements moved to their standard layer.");
        return Result.Success;
    }

    // Doors, windows and openings are inserts hosted by a wall, which is rebuilt in pieces around their holes.

    // Distance along the wall from its start to the point's foot.
    static double Along(RhinoObject wall, Point3d at) { Point3d[] w = Path(wall.Attributes); return (at - w[0]) * Dir(w[0], w[1]); }

    // An insert centred at offset along the wall, with the given sizes in its parameters' order (the rest from the settings).
    static void Insert(RhinoDoc doc, string kind, RhinoObject wall, Point3d at, double offset, params double[] sizes)
    {
        var a = new ObjectAttributes();
        a.SetUserString("CFX.Host", wall.Id.ToString());
        Set(a, "Offset", offset);
        // Sizes fill parameters in Params order, for example Width, Height and Sill for a window;
        // the remaining parameters come from the defaults in Add.
        for (int i = 0; i < sizes.Length && i < Params(kind).Length; i++) Set(a, Params(kind)[i], sizes[i]);
        // The point is stored as the path, but the insert's geometry comes from Offset and its
        // wall.
        Add(doc, kind, new[] { at }, a);
    }

    static Result InsertDraw(RhinoDoc doc, string kind)
    {
        RhinoObject w = Pick("Pick a wall", 1, "Wall")?[0];
        List<Point3d> pts = w == null ? null : Points(1, int.MaxValue);
        // Along projects each point onto the wall's line, and the insert is centred there.
        pts?.ForEach(p => Insert(doc, kind, w, p, Along(w, p)));
        return pts == null ? Result.Cancel : Result.Success;
    }

    static Result PrecisionWindow(RhinoDoc doc)
    {
        RhinoObject w = Pick("Pick a wall", 1, "Wall")?[0];
        var s = Cfg.Load();
        // v[0] is the window's left edge from the wall's start, so its centre is v[0] + width/2;
        // for example, 600 and 1200 give offset 1200.
        double[] v = { 0, s["Window.Width"], s["Window.Height"], s["Window.Sill"] };
        string[] prompts = { "Distance from the wall's start", "Width", "Height", "Sill" };
        // The distance has no default (Enter is refused only for i = 0), and Any stops asking at
        // the first cancel.
        if (w == null || Enumerable.Range(0, 4).Any(i => RhinoGet.GetNumber(prompts[i], i > 0, ref v[i]) == Result.Cancel)) return Result.Cancel;
        Point3d[] p = Path(w.Attributes);
        Insert(doc, "Window", w, p[0] + Dir(p[0], p[1]) * (v[0] + v[1] / 2), v[0] + v[1] / 2, v[1], v[2], v[3]);
        return Result.Success;
    }

    // The curve's extent along the wall and in height gives the insert's place and size.
    static Result CurveInsert(RhinoDoc doc, string kind)
    {
        RhinoObject w = Pick("Pick a wall", 1, "Wall")?[0];
        if (w == null) return Result.Cancel;
        if (!(Pick("Pick a curve on its face", 1)?[0].Geometry is Curve c && c.TryGetPolyline(out Polyline pl))) { RhinoApp.WriteLine("No polyline."); return Result.Cancel; }
        // Heights are taken relative to the wall's first point; u0 and u1 are the curve's extent
        // along the wall.
        double z = Path(w.Attributes)[0].Z, u0 = pl.Min(q => Along(w, q)), u1 = pl.Max(q => Along(w, q)), z0 = pl.Min(q => q.Z) - z, z1 = pl.Max(q => q.Z) - z;
        // A door has only Width and Height, so it gets z1 as its height from the wall's base and
        // z0 is ignored. A window or an opening gets z1−z0 as its height and z0 as its sill.
        Insert(doc, kind, w, pl[0], (u0 + u1) / 2, u1 - u0, kind == "Door" ? z1 : z1 - z0, z0);
        return Result.Success;
    }
}
