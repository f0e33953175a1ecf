/*
 * Maps each command name to a help text and a handler taking the active document, and sends every
 * call through Run. Run checks the licence status first, then dispatches, redraws the views on
 * success and turns any exception into a console line and a failure. Toolbar calls Run again with
 * the chosen name, so the licence check repeats for that command. Choose wraps Rhino's option
 * prompt for the menus in all the partial files, and F formats numbers both for the console and
 * for stored text. Cfg merges the built-in Kind.Param=value defaults with the user's settings
 * file.
 */
using System.Runtime.InteropServices;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using TalreRen.Licensing;

[assembly: Guid("BA26A135-3B4F-4405-B3A2-F5B52C3F8E19")]

namespace TalreRen;

public partial class CfPlugin : PlugIn
{
    /// <summary>
    /// The Draw arguments are the minimum points, the maximum points and the grouping per element.
    /// For example, Wall takes two or more points and makes one wall per consecutive pair, Column
    /// makes one per point, and Slab makes a single element from three or more points.
    /// </summary>
    static readonly Dictionary<string, (string Help, Func<RhinoDoc, Result> Go)> Commands = new Dictionary<string, (string, Func<RhinoDoc, Result>)>
    {
        { "CFXToolbar", ("All commands in one list", Toolbar) },
        { "CFXHelp", ("This list", Help) },
        { "CFXSettings", ("Default sizes", Settings) },
        { "CFXRegister", ("Licence status and import", Register) },
        { "CFXLayerStd", ("Create the standard layers", LayerStd) },
        { "CFXLayerLang", ("Layer names English/Chinese", LayerLang) },
        { "CFXLayerMatch", ("Elements to their layers", LayerMatch) },
        { "CFXLayerMgr", ("List, show, hide, lock layers", LayerMgr) },
        { "CFXMaterialMgr", ("List, add, delete materials", MaterialMgr) },
        { "CFXPaint", ("Give objects a material", Paint) },
        { "CFXPurge", ("Delete unused layers, materials", Purge) },
        { "CFXAxisDraw", ("Draw an axis", AxisDraw) },
        { "CFXAxisEdit", ("Relabel an axis", AxisEdit) },
        { "CFXRefLine", ("Offset reference line", RefLine) },
        { "CFXWallDraw", ("Draw walls", d => Draw(d, "Wall", 2, int.MaxValue, 2)) },
        { "CFXWallFromGrid", ("Walls on axes", WallFromGrid) },
        { "CFXWallOutline", ("Walls on a polyline", WallOutline) },
        { "CFXWallEdit", ("Edit a wall", d => Edit(d, "Wall")) },
        { "CFXWallJoin", ("Join two walls", WallJoin) },
        { "CFXColumnDraw", ("Draw columns", d => Draw(d, "Column", 1, int.MaxValue, 1)) },
        { "CFXColumnEdit", ("Edit a column", d => Edit(d, "Column")) },
        { "CFXBeamDraw", ("Draw a beam", d => Draw(d, "Beam", 2, 2, 0)) },
        { "CFXBeamEdit", ("Edit a beam", d => Edit(d, "Beam")) },
        { "CFXSlabDraw", ("Draw a slab", d => Draw(d, "Slab", 3, int.MaxValue, 0)) },
        { "CFXSlabEdit", ("Edit a slab", d => Edit(d, "Slab")) },
        { "CFXRoofDraw", ("Draw a gable roof", d => Draw(d, "Roof", 2, 2, 0)) },
        { "CFXRoofEdit", ("Edit a roof", d => Edit(d, "Roof")) },
        { "CFXRailingDraw", ("Draw a railing", d => Draw(d, "Railing", 2, int.MaxValue, 0)) },
        { "CFXRailingEdit", ("Edit a railing", d => Edit(d, "Railing")) },
        { "CFXStairDraw", ("Draw a stair", d => Draw(d, "Stair", 2, 2, 0)) },
        { "CFXStairEdit", ("Edit a stair", d => Edit(d, "Stair")) },
        { "CFXCurtainDraw", ("Draw a curtain wall", d => Draw(d, "Curtain", 2, 2, 0)) },
        { "CFXCurtainEdit", ("Edit a curtain wall", d => Edit(d, "Curtain")) },
        { "CFXOpeningDraw", ("Openings in a wall", d => InsertDraw(d, "Opening")) },
        { "CFXDoorDraw", ("Doors in a wall", d => InsertDraw(d, "Door")) },
        { "CFXDoorEdit", ("Edit a door", d => Edit(d, "Door")) },
        { "CFXDoorCurve", ("Door from a curve", d => CurveInsert(d, "Door")) },
        { "CFXWindowDraw", ("Windows in a wall", d => InsertDraw(d, "Window")) },
        { "CFXWindowEdit", ("Edit a window", d => Edit(d, "Window")) },
        { "CFXWindowCurve", ("Window from a curve", d => CurveInsert(d, "Window")) },
        { "CFXPrecisionWindow", ("Window by typed sizes", PrecisionWindow) },
        { "CFXEdgeEdit", ("Move a slab or space edge", EdgeEdit) },
        { "CFXSpaceCreate", ("Create a space", SpaceCreate) },
        { "CFXMoveArray", ("Copy along a vector", MoveArray) },
        { "CFXInfo", ("Element data and measures", Info) },
        { "CFXSchedule", ("Table per kind, CSV", Schedule) },
        { "CFXSection", ("Plan section at a height", Section) },
        { "CFXExportIFC", ("Export IFC4", ExportIFC) },
        { "CFXRepair", ("Rebuild all elements", Repair) },
    };

    /// <summary>The licence boundary and the dispatcher of all commands; CFXRegister and CFXHelp run whatever the status.</summary>
    public static Result Run(string name)
    {
        LicenseStatus status = LicenseManager.GetStatus();
        // Only these two commands get past a refused status, so a user without a licence can still
        // read the machine code and import a licence file.
        if (!status.Allowed && name != "CFXRegister" && name != "CFXHelp") { Dialogs.ShowMessage(status.Message, "TalreRen"); return Result.Failure; }
        RhinoDoc doc = RhinoDoc.ActiveDoc;
        try
        {
            // An unknown name throws KeyNotFoundException here, which the catch below reports like
            // any handler's exception.
            Result result = Commands[name].Go(doc);
            // Cancel and failure leave the views as they are; only a success redraws them.
            if (result == Result.Success) doc.Views.Redraw();
            return result;
        }
        catch (Exception ex) { RhinoApp.WriteLine(ex.Message); return Result.Failure; }
    }

    /// <summary>
    /// Rounds to three decimals and formats with the invariant culture, so stored values parse back
    /// with the invariant double.Parse on any locale; for example, 1234.56789 becomes "1234.568".
    /// </summary>
    internal static string F(double v) => Math.Round(v, 3).ToString(CultureInfo.InvariantCulture);

    /// <summary>Index of the option chosen; -1 for Enter, -2 for cancel.</summary>
    internal static int Choose(string prompt, IEnumerable<string> options)
    {
        var go = new GetOption();
        go.SetCommandPrompt(prompt);
        go.AcceptNothing(true);
        foreach (string o in options) go.AddOption(o);
        GetResult r = go.Get();
        // OptionIndex counts from 1, so the first option returns 0; Enter (allowed by
        // AcceptNothing) returns -1, and cancel or any other result returns -2.
        return r == GetResult.Option ? go.OptionIndex() - 1 : r == GetResult.Nothing ? -1 : -2;
    }

    static Result Toolbar(RhinoDoc doc)
    {
        // The toolbar leaves itself out, so it can't open itself.
        var names = Commands.Keys.Where(n => n != "CFXToolbar").ToList();
        // Substring(3) drops the "CFX" prefix, so "CFXWallDraw" is offered as "WallDraw"; the
        // index still points into names.
        int i = Choose("Command", names.Select(n => n.Substring(3)));
        // The nested Run checks the licence again and handles redraw and errors for the chosen
        // command.
        return i < 0 ? Result.Cancel : Run(names[i]);
    }

    static Result Help(RhinoDoc doc)
    {
        foreach (var c in Commands) RhinoApp.WriteLine(c.Key + ": " + c.Value.Help);
        return Result.Success;
    }

    static Result Settings(RhinoDoc doc)
    {
        // The values come from the defaults overlaid with the file, so every key in Cfg.Keys has
        // an entry.
        Dictionary<string, double> s = Cfg.Load();
        foreach (string k in Cfg.Keys) RhinoApp.WriteLine(k + "=" + F(s[k]));
        int i;
        // The dots are dropped only from the shown option names; i still indexes Cfg.Keys because
        // both lists keep the same order. The loop ends on Enter (-1) or cancel (-2).
        while ((i = Choose("Setting to change (Enter saves)", Cfg.Keys.Select(k => k.Replace(".", "")))) >= 0)
        {
            double v = s[Cfg.Keys[i]];
            // A cancelled number ends the command before anything is saved, which discards every
            // change made so far in this run.
            if (RhinoGet.GetNumber(Cfg.Keys[i], false, ref v) != Result.Success) return Result.Cancel;
            s[Cfg.Keys[i]] = v;
        }
        // Only cancel (-2) returns here; Enter (-1) falls through and saves.
        if (i < -1) return Result.Cancel;
        // Every entry of s is written, including keys outside Cfg.Keys such as Layer.Chinese, so
        // they survive a save.
        Cfg.Save(s);
        RhinoApp.WriteLine("Settings saved.");
        return Result.Success;
    }

    static Result Register(RhinoDoc doc)
    {
        LicenseStatus status = LicenseManager.GetStatus();
        RhinoApp.WriteLine(status.Message + "\nMachine code: " + status.MachineCode);
        string path = null;
        // A skip or any other non-success ends with Result.Nothing, and nothing is imported.
        if (RhinoGet.GetString("License file to import (Enter skips)", true, ref path) != Result.Success) return Result.Nothing;
        LicenseImportResult r = LicenseManager.ImportLicense(path);
        RhinoApp.WriteLine(r.Message);
        return r.Success ? Result.Success : Result.Failure;
    }
}

/// <summary>Settings and the layer language in TalreRen/settings.txt beside the licensing folder: Kind.Param=value lines.</summary>
static class Cfg
{
    /// <summary>
    /// These pairs fix the key list and seed every Load, so each key always has a value. Params in
    /// Model derives a kind's parameters from the prefixes here, so adding a key adds a prompted
    /// parameter for that kind.
    /// </summary>
    const string Defaults = "Wall.Thickness=200 Wall.Height=3000 Column.Width=400 Column.Depth=400 Column.Height=3000 Beam.Width=200 Beam.Depth=500 Slab.Thickness=120 Roof.Slope=30 Railing.Height=1100 Railing.Spacing=1000 Stair.Width=1200 Stair.Height=3000 Stair.Riser=175 Curtain.Height=3000 Curtain.Spacing=1500 Door.Width=900 Door.Height=2100 Window.Width=1200 Window.Height=1500 Window.Sill=900 Opening.Width=1000 Opening.Height=2100 Opening.Sill=0 RefLine.Offset=0";
    /// <summary>
    /// The key order is kept, which is the option order in Settings and the order in which Insert's
    /// sizes fill parameters.
    /// </summary>
    internal static readonly string[] Keys = Defaults.Split(' ').Select(d => d.Split('=')[0]).ToArray();

    // APPDATA, else the per-user application data folder, as the licensing folder's root.
    static string FilePath => Path.Combine(Environment.GetEnvironmentVariable("APPDATA") is string d && d != "" ? d : Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TalreRen", "settings.txt");

    internal static Dictionary<string, double> Load()
    {
        var s = new Dictionary<string, double>();
        // The defaults come first and the file lines after them, so a value in the file overrides
        // its default.
        foreach (string line in Defaults.Split(' ').Concat(File.Exists(FilePath) ? File.ReadAllLines(FilePath) : new string[0]))
        {
            string[] kv = line.Split('=');
            // A line needs exactly one '=' and a number after it, or it is skipped. Keys are
            // trimmed and kept even when unknown, such as Layer.Chinese.
            if (kv.Length == 2 && double.TryParse(kv[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double v)) s[kv[0].Trim()] = v;
        }
        return s;
    }

    internal static void Save(Dictionary<string, double> s)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
        // Writes every entry through F, so stored values keep at most three decimals.
        File.WriteAllLines(FilePath, s.Select(kv => kv.Key + "=" + CfPlugin.F(kv.Value)));
    }
}
