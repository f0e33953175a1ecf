using Rhino.DocObjects;
namespace TalreRen;

/// <summary>Doors, windows and openings: inserts hosted by a wall, which is rebuilt in pieces around their holes.</summary>
public partial class CfPlugin
{
    // Distance along the wall from its start to the point's foot.
    static double Along(RhinoObject wall, Point3d at) { Point3d[] w = Path(wall.Attributes); return (at - w[0]) * Dir(w[0], w[1]); }

    // An insert centred at offset along the wall, with the given sizes in its parameters' order (the rest from the settings).
    static void Insert(RhinoDoc doc, string kind, RhinoObject wall, Point3d at, double offset, params double[] sizes)
    {
        var a = new ObjectAttributes();
        a.SetUserString("CFX.Host", wall.Id.ToString());
        Set(a, "Offset", offset);
        for (int i = 0; i < sizes.Length && i < Params(kind).Length; i++) Set(a, Params(kind)[i], sizes[i]);
        Add(doc, kind, new[] { at }, a);
    }

    static Result InsertDraw(RhinoDoc doc, string kind)
    {
        RhinoObject w = Pick("Pick a wall", 1, "Wall")?[0];
        List<Point3d> pts = w == null ? null : Points(1, int.MaxValue);
        pts?.ForEach(p => Insert(doc, kind, w, p, Along(w, p)));
        return pts == null ? Result.Cancel : Result.Success;
    }

    static Result PrecisionWindow(RhinoDoc doc)
    {
        RhinoObject w = Pick("Pick a wall", 1, "Wall")?[0];
        var s = Cfg.Load();
        double[] v = { 0, s["Window.Width"], s["Window.Height"], s["Window.Sill"] };
        string[] prompts = { "Distance from the wall's start to the window's edge", "Width", "Height", "Sill" };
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
        double z = Path(w.Attributes)[0].Z, u0 = pl.Min(q => Along(w, q)), u1 = pl.Max(q => Along(w, q)), z0 = pl.Min(q => q.Z) - z, z1 = pl.Max(q => q.Z) - z;
        Insert(doc, kind, w, pl[0], (u0 + u1) / 2, u1 - u0, kind == "Door" ? z1 : z1 - z0, z0);
        return Result.Success;
    }
}
