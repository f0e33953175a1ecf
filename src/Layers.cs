/*
 * Keeps one standard layer per element kind, named from the row of the current language, which the
 * Layer.Chinese setting chooses, and offers console commands for layers and materials. Kinds,
 * LayerNames and LayerColors are parallel arrays, so a kind's position picks its name in either
 * language and its colour. StdLayer finds or creates that layer and serves element creation as
 * well as LayerStd and LayerMatch. Users counts the objects on a layer or using a material;
 * MaterialMgr and Purge use it to refuse or allow deletion.
 */
using Rhino.DocObjects;
using System.Drawing;

namespace TalreRen;

/// <summary>Standard layers (one per element kind, English or Chinese names), layers and materials.</summary>
public partial class CfPlugin
{
    /// <summary>
    /// Each of the fifteen kinds sits at the same index in both name rows and in LayerColors, so
    /// the three arrays must be reordered together.
    /// </summary>
    internal static readonly string[] Kinds = "Axis Wall Column Beam Slab Roof Railing Stair Curtain Door Window Opening Space Section RefLine".Split(' ');
    static readonly string[][] LayerNames =
    {
        "Axis,Wall,Column,Beam,Slab,Roof,Railing,Stair,Curtain Wall,Door,Window,Opening,Space,Section,Reference".Split(','),
        "轴网,墙体,柱,梁,楼板,屋顶,栏杆,楼梯,幕墙,门,窗,洞口,空间,剖面,参考线".Split(','),
    };
    static readonly int[] LayerColors = { 0xFF0000, 0x808080, 0x404040, 0x8B4513, 0xA0A0A0, 0xB22222, 0x4682B4, 0xDAA520, 0x00BFFF, 0xCD853F, 0x87CEEB, 0xFFA500, 0x32CD32, 0xFF00FF, 0x00A000 };

    /// <summary>
    /// Only a stored value of exactly 1 selects row 1; a missing key or any other value gives row
    /// 0.
    /// </summary>
    static int Lang(Dictionary<string, double> s) => s.TryGetValue("Layer.Chinese", out double v) && v == 1 ? 1 : 0;

    /// <summary>Index of the kind's standard layer in the current language, created when missing.</summary>
    internal static int StdLayer(RhinoDoc doc, string kind, Dictionary<string, double> s = null)
    {
        // A kind missing from Kinds gives -1 and makes the array lookups throw. Callers in a loop
        // pass s so the settings file is read only once.
        int i = Array.IndexOf(Kinds, kind), lang = Lang(s ?? Cfg.Load()), k = doc.Layers.Find(LayerNames[lang][i], true);
        // Color.FromArgb of a 0xRRGGBB integer has alpha 0, so the outer call forces alpha to 255.
        return k >= 0 ? k : doc.Layers.Add(new Layer { Name = LayerNames[lang][i], Color = Color.FromArgb(255, Color.FromArgb(LayerColors[i])) });
    }

    static Result LayerStd(RhinoDoc doc)
    {
        int before = doc.Layers.Count;
        var s = Cfg.Load();
        foreach (string kind in Kinds) StdLayer(doc, kind, s);
        // The difference in count reports only the newly created layers, since existing standard
        // layers are found and reused.
        RhinoApp.WriteLine((doc.Layers.Count - before) + " standard layers created.");
        return Result.Success;
    }

    static Result LayerLang(RhinoDoc doc)
    {
        var s = Cfg.Load();
        int from = Lang(s), n = 0;
        // The flipped language is saved before renaming, so later StdLayer calls look for the new
        // names.
        s["Layer.Chinese"] = 1 - from;
        Cfg.Save(s);
        for (int i = 0; i < Kinds.Length; i++)
            if (doc.Layers[doc.Layers.Find(LayerNames[from][i], true)] is Layer layer) { layer.Name = LayerNames[1 - from][i]; n++; }
        RhinoApp.WriteLine("Layer language: " + (from == 0 ? "Chinese" : "English") + "; " + n + " layers renamed.");
        return Result.Success;
    }

    /// <summary>
    /// Scans every document object on each call, so listing or purging costs layers (or materials)
    /// times objects.
    /// </summary>
    static int Users(RhinoDoc doc, int index, bool material) => doc.Objects.Count(o => (material ? o.Attributes.MaterialIndex : o.Attributes.LayerIndex) == index);

    static Result LayerMgr(RhinoDoc doc)
    {
        int op = Choose("Layers", new[] { "List", "Show", "Hide", "Lock", "Unlock" });
        if (op < 0) return Result.Cancel;
        if (op == 0)
        {
            for (int i = 0; i < doc.Layers.Count; i++)
                if (doc.Layers[i] is Layer l) RhinoApp.WriteLine(l.Name + ": " + Users(doc, i, false) + " objects" + (l.IsVisible ? "" : ", hidden") + (l.IsLocked ? ", locked" : ""));
            return Result.Success;
        }
        string name = null;
        if (RhinoGet.GetString("Layer name", false, ref name) != Result.Success) return Result.Cancel;
        Layer layer = doc.Layers[doc.Layers.Find(name, true)];
        if (layer is null) { RhinoApp.WriteLine("No layer named " + name + "."); return Result.Failure; }
        // Options 1 and 2 set visibility (Show true, Hide false); options 3 and 4 set the lock
        // (Lock true, Unlock false).
        if (op < 3) layer.IsVisible = op == 1;
        else layer.IsLocked = op == 3;
        return Result.Success;
    }

    static Result MaterialMgr(RhinoDoc doc)
    {
        int op = Choose("Materials", new[] { "List", "Add", "Delete" });
        if (op < 0) return Result.Cancel;
        if (op == 0)
        {
            for (int i = 0; i < doc.Materials.Count; i++)
                if (doc.Materials[i] is Material m) RhinoApp.WriteLine(m.Name + ": " + m.DiffuseColor.R + "," + m.DiffuseColor.G + "," + m.DiffuseColor.B + ", used by " + Users(doc, i, true));
            return Result.Success;
        }
        string name = null, rgb = null;
        if (RhinoGet.GetString("Material name", false, ref name) != Result.Success) return Result.Cancel;
        int k = doc.Materials.Find(name, true);
        // Add refuses a name that exists already; Delete refuses a missing name or a material any
        // object still uses.
        string refusal = op == 1 ? (k >= 0 ? "A material named " + name + " exists already." : null)
            : k < 0 ? "No material named " + name + "." : Users(doc, k, true) > 0 ? "Material " + name + " is in use." : null;
        if (refusal != null) { RhinoApp.WriteLine(refusal); return Result.Failure; }
        if (op == 2) { doc.Materials.DeleteAt(k); return Result.Success; }
        if (RhinoGet.GetString("Colour r,g,b", false, ref rgb) != Result.Success) return Result.Cancel;
        // Expects three comma-separated integers such as "200,150,90"; other text makes int.Parse
        // or the indexing throw, and Run reports it.
        int[] c = rgb.Split(',').Select(int.Parse).ToArray();
        doc.Materials.Add(new Material { Name = name, DiffuseColor = Color.FromArgb(c[0], c[1], c[2]) });
        return Result.Success;
    }

    static Result Paint(RhinoDoc doc)
    {
        string name = null;
        List<RhinoObject> objs = Pick("Objects to paint", 0);
        if (objs == null || RhinoGet.GetString("Material name", false, ref name) != Result.Success) return Result.Cancel;
        int k = doc.Materials.Find(name, true);
        if (k < 0) { RhinoApp.WriteLine("No material named " + name + "."); return Result.Failure; }
        foreach (RhinoObject o in objs)
        {
            // The edits go on a copy that ModifyAttributes then applies to the document object.
            ObjectAttributes a = o.Attributes.Duplicate();
            a.MaterialIndex = k;
            a.MaterialSource = ObjectMaterialSource.MaterialFromObject;
            // The object's own colour is set to the material's diffuse colour, so its display
            // colour follows the material.
            a.ObjectColor = doc.Materials[k].DiffuseColor;
            a.ColorSource = ObjectColorSource.ColorFromObject;
            doc.Objects.ModifyAttributes(o.Id, a, false);
        }
        return Result.Success;
    }

    static Result Purge(RhinoDoc doc)
    {
        // The && short-circuit deletes only layers with no objects, and Count counts only the
        // deletions that succeed; the same holds for materials below.
        int layers = Enumerable.Range(0, doc.Layers.Count).Count(i => Users(doc, i, false) == 0 && doc.Layers.Delete(i, true));
        int materials = Enumerable.Range(0, doc.Materials.Count).Count(i => Users(doc, i, true) == 0 && doc.Materials.DeleteAt(i));
        RhinoApp.WriteLine(layers + " layers and " + materials + " materials purged.");
        return Result.Success;
    }
}
