/*
 * Drives the plug-in through HostTest's scripted host. Cmd runs commands, each string a command
 * name followed by its answers after '|', with an empty answer standing for Enter, and returns a
 * Result; Out collects what was printed, and Has checks that each fragment appears in it. The
 * theory pairs scripts with printed fragments, mostly the object table's add and replace lines
 * with layer and bounding box. The facts check the document, a setting that outlives it, and the
 * CSV and IFC files directly.
 */
using Rhino.DocObjects;
namespace TalreRen.Tests;

public class CommandTests : HostTest
{
    // A script of commands with their answers, separated by '/', and what it must print.
    [Theory]
    [InlineData("CFXToolbar|Help", "CFXWallDraw: Draw walls")]
    [InlineData("CFXSettings|WallHeight|2800|/CFXSettings|", "Wall.Height=2800\n")]
    [InlineData("CFXLayerStd/CFXLayerStd", "15 standard layers created|0 standard layers created")]
    [InlineData("CFXLayerStd/CFXAxisDraw|0,0|1,0|/CFXLayerMgr|Hide|Axis/CFXLayerMgr|Lock|Axis/CFXLayerMgr|List/CFXLayerMgr|Show|Axis/CFXLayerMgr|Unlock|Axis/CFXLayerMgr|List",
        "Axis: 1 objects, hidden, locked|Axis: 1 objects\n")]
    [InlineData("CFXMaterialMgr|Add|Glass|0,0,255/CFXMaterialMgr|Add|Brick|200,80,60/CFXMaterialMgr|Delete|Glass/CFXMaterialMgr|List", "List\nBrick: 200,80,60, used by 0")]
    [InlineData("CFXLayerStd/CFXMaterialMgr|Add|Brick|1,2,3/CFXAxisDraw|0,0|1,0|/CFXPurge", "14 layers and 1 materials purged")]
    [InlineData("CFXWallDraw|0,0|5000,0|5000,4000|", "[Wall] 0,-100,0 - 5000,100,3000|[Wall] 4900,0,0 - 5100,4000,3000")]
    [InlineData("CFXColumnDraw|0,0|4000,0,500|", "[Column] -200,-200,0 - 200,200,3000|[Column] 3800,-200,500 - 4200,200,3500")]
    [InlineData("CFXBeamDraw|0,0,3000|4000,0,3000", "[Beam] 0,-100,2500 - 4000,100,3000")]
    [InlineData("CFXSlabDraw|0,0|5000,0|5000,4000|0,4000|", "[Slab] 0,0,-120 - 5000,4000,0")]
    [InlineData("CFXRoofDraw|0,0,3000|6000,4000,3000", "[Roof] 0,0,3000 - 6000,4000,4154.7005")]
    [InlineData("CFXRailingDraw|0,0|2500,0|2500,1000|", "[Railing] -25,-25,0 - 2525,1025,1100")]
    [InlineData("CFXStairDraw|0,0|3000,0", "[Stair] 0,-600,0 - 3000,600,3000")]
    [InlineData("CFXCurtainDraw|0,0|3000,0", "[Curtain Wall] 0,-25,0 - 3000,25,3000")]
    [InlineData("CFXRefLine|0,0|1000,0|500", "[Reference] 0,500,0 - 1000,500,0")]
    [InlineData("CFXAxisDraw|0,0|0,6000|/CFXAxisDraw|1000,0|1000,6000|/CFXAxisEdit|1|A/CFXInfo|1", "[Axis] 0,0,0 - 0,6000,0|Label <2>|Axis A: length 6000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWallEdit|1|300|2800", "replaced #1 Brep [Wall] 0,-150,0 - 5000,150,2800")]
    [InlineData("CFXColumnDraw|0,0|/CFXColumnEdit|1|600||", "replaced #1 Brep [Column] -300,-200,0 - 300,200,3000")]
    [InlineData("CFXBeamDraw|0,0,3000|4000,0,3000/CFXBeamEdit|1||700", "replaced #1 Brep [Beam] 0,-100,2300 - 4000,100,3000")]
    [InlineData("CFXSlabDraw|0,0|5000,0|5000,4000|/CFXSlabEdit|1|250", "replaced #1 Brep [Slab] 0,0,-250 - 5000,4000,0")]
    [InlineData("CFXRoofDraw|0,0,3000|6000,4000,3000/CFXRoofEdit|1|45", "replaced #1 Brep [Roof] 0,0,3000 - 6000,4000,5000")]
    [InlineData("CFXRailingDraw|0,0|2500,0|/CFXRailingEdit|1|900|", "replaced #1 Brep [Railing] -25,-25,0 - 2525,25,900")]
    [InlineData("CFXStairDraw|0,0|3000,0/CFXStairEdit|1|1000|2000|", "replaced #1 Brep [Stair] 0,-500,0 - 3000,500,2000")]
    [InlineData("CFXCurtainDraw|0,0|3000,0/CFXCurtainEdit|1|2000|", "replaced #1 Brep [Curtain Wall] 0,-25,0 - 3000,25,2000")]
    [InlineData("CFXColumnDraw|0,0|/CFXDoorDraw|1|0,0|/CFXWallEdit|1|300", "Wrong pick: needs 1 × Wall\nPick a Wall")]
    [InlineData("CFXAxisDraw|0,0|0,6000|/CFXAxisDraw|4000,0|4000,6000|/CFXWallFromGrid|1 2", "#3 Brep [Wall] -100,0,0 - 100,6000,3000|#4 Brep [Wall] 3900,0,0 - 4100,6000,3000")]
    [InlineData("CFXSpaceCreate|0,0|4000,0|4000,3000||Living/CFXWallOutline|1", "Living: area 6000000|[Space] 0,0,0 - 4000,3000,0|#2 Brep [Wall] 0,-100,0 - 4000,100,3000|#3 Brep [Wall] 3900,0,0 - 4100,3000,3000")]
    [InlineData("CFXWallDraw|0,5000|3000,5000|/CFXWallDraw|6000,1000|6000,8000|/CFXWallJoin|1 2", "#1 Brep [Wall] 0,4900,0 - 6000,5100,3000|#2 Brep [Wall] 5900,1000,0 - 6100,5000,3000")]
    [InlineData("CFXWallDraw|0,0|3000,0|/CFXWallDraw|0,1000|3000,1000|/CFXWallJoin|1 2", "Parallel walls can't be joined")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXDoorDraw|1|1000,0|3000,0|/CFXInfo|1", "[Door] 2550,-20,0 - 3450,20,2100|volume 2244000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWindowDraw|1|1000,0|3000,0|/CFXInfo|1", "[Window] 2400,-10,900 - 3600,10,2400|volume 2280000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXOpeningDraw|1|1000,0|3000,0|/CFXInfo|1", "[Opening] 2500,0,0 - 3500,0,2100|volume 2160000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXPrecisionWindow|1|3000|1000|1200|800", "[Window] 3000,-10,800 - 4000,10,2000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXRefLine|1500,0,1000|2500,0,2000||/CFXDoorCurve|1|2", "[Door] 1500,-20,0 - 2500,20,2000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXRefLine|1500,0,1000|2500,0,2000||/CFXWindowCurve|1|2", "[Window] 1500,-10,1000 - 2500,10,2000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXDoorDraw|1|1000,0|/CFXDoorEdit|2|1300|/CFXInfo|1", "[Door] 350,-20,0 - 1650,20,2100|volume 2454000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWindowDraw|1|1000,0|/CFXWindowEdit|2||1000|/CFXInfo|1", "[Window] 400,-10,900 - 1600,10,1900|volume 2760000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWindowDraw|1|4900,0|/CFXDoorDraw|1|1000,0|/CFXDoorEdit|2|900|3500/CFXInfo|1", "Window does not fit|Door does not fit|volume 2622000000")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXInfo|1/CFXWindowDraw|1|2500,0|/CFXInfo|1", "Wall: Thickness 200, Height 3000, length 5000, area 15000000, volume 3000000000|volume 2640000000")]
    [InlineData("CFXWallDraw|0,0|1000,0|/CFXSection|1000/CFXInfo|2", "Not an element")]
    [InlineData("CFXSlabDraw|0,0|5000,0|5000,4000|0,4000|/CFXEdgeEdit|1|2500,4100|1000", "Area: 25000000|[Slab] 0,0,-120 - 5000,5000,0")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWindowDraw|1|2500,0|/CFXBeamDraw|0,0,3000|4000,0,3000/CFXSection|2700", "4 section outlines added|[Section] 1900,-100,2700 - 3100,100,2700|[Section] 0,-100,2700 - 4000,100,2700")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXBeamDraw|0,0,3000|4000,0,3000/CFXSchedule|", "Kind,Count,Length,Area,Volume\nWall,1,5000,15000000,3000000000\nBeam,1,4000,0,400000000\n")]
    [InlineData("CFXWallDraw|0,0|5000,0|/CFXWindowDraw|1|2500,0|/CFXMoveArray|1|0,0|0,3000|2/CFXWindowEdit|6|1000||", "added #5 Brep [Wall] 0,5900,0|replaced #6 Brep [Window] 2000,5990,900 - 3000,6010,2400")]
    public void ScriptPrints(string script, string expected)
    {
        // Commands are separated by '/'. In the EdgeEdit case, 2500,4100 is nearest the top edge,
        // so moving it out 1000 prints area 25000000 and a slab box up to y 5000; in the MoveArray
        // case, the wall and window copies become objects 3 to 6, so object 6 is the window at y
        // 6000, edited to width 1000.
        Cmd(script.Split('/'));
        // Each '|' fragment must appear in the output; a \n inside one requires a line break at
        // that point.
        Has(expected.Split('|'));
    }

    [Fact]
    public void HelpListsEveryCommand()
    {
        Assert.Equal(Result.Success, Cmd("CFXHelp"));
        // Help prints one line per command starting with CFX, so adding or removing a command
        // changes 49.
        Assert.Equal(49, Out.Split('\n').Count(l => l.StartsWith("CFX")));
    }

    [Fact]
    public void LayerLangIsKeptForTheNextRun()
    {
        // After LayerLang, the standard layers carry names in the other language.
        Cmd("CFXLayerStd", "CFXLayerLang");
        Assert.Contains(Doc.Layers, l => l.Name == "墙体");
        // A new document replaces both Doc and ActiveDoc, so only a setting kept outside the
        // document can make the next LayerStd use the same names.
        Doc = Rhino.RhinoDoc.ActiveDoc = new Rhino.RhinoDoc();
        Cmd("CFXLayerStd");
        Assert.Contains(Doc.Layers, l => l.Name == "幕墙");
    }

    [Fact]
    public void PaintGivesMaterialAndColourAndRefusesUnknownNames()
    {
        Assert.Equal(Result.Success, Cmd("CFXAxisDraw|0,0|1,0|", "CFXMaterialMgr|Add|Brick|200,80,60", "CFXPaint|1|Brick"));
        ObjectAttributes a = Doc.Objects.First().Attributes;
        // Painting sets material 0, the only one, and takes the colour from the object, 200,80,60.
        Assert.True(a.MaterialIndex == 0 && a.ObjectColor.R == 200 && a.ColorSource == ObjectColorSource.ColorFromObject);
        // Each refusal returns Failure: an unknown layer, a duplicate material, Brick while used
        // by the axis, and an unknown material.
        Assert.Equal(Result.Failure, Cmd("CFXLayerMgr|Hide|Nope"));
        Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr|Add|Brick|1,2,3"));
        Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr|Delete|Brick"));
        Assert.Equal(Result.Failure, Cmd("CFXPaint|1|Nope"));
        // None of the refused calls added or removed a material.
        Assert.Single(Doc.Materials);
    }

    [Fact]
    public void LayerMatchMovesElementsBackToTheirLayer()
    {
        // Two column points give two columns, objects 1 and 2.
        Cmd("CFXColumnDraw|0,0|1000,0|");
        // Attributes are duplicated and written back through ModifyAttributes, moving both columns
        // to layer 0.
        foreach (RhinoObject o in Doc.Objects) { var a = o.Attributes.Duplicate(); a.LayerIndex = 0; Doc.Objects.ModifyAttributes(o.Id, a, true); }
        Cmd("CFXLayerMatch|1 2");
        Assert.All(Doc.Objects, o => Assert.Equal("Column", Doc.Layers[o.Attributes.LayerIndex].Name));
    }

    [Fact]
    public void BuilderRules()
    {
        Cmd("CFXStairDraw|0,0|3000,0", "CFXSettings|StairRiser|150|", "CFXStairDraw|0,0|3000,0");
        // The same 3000 rise gives 18 prisms by default and 20 with a 150 riser, and 3000 / 150 =
        // 20.
        Assert.Equal(new[] { 18, 20 }, Doc.Objects.Select(o => CfPlugin.Prisms(Doc, o.Attributes, o.Id).Count));
        Cmd("CFXSlabDraw|0,0|0,4000|5000,4000|");
        // The slab is drawn clockwise and stored anticlockwise, so its path now begins at
        // 5000,4000.
        Assert.Equal(new Point3d(5000, 4000, 0), CfPlugin.Path(Doc.Objects.Last().Attributes)[0]);
        Cmd("CFXBeamDraw|0,0,3000|4000,0,3000", "CFXSection|2700");
        // The beam cut at 2700 gives one closed outline around 4000 × 200: 2 × (4000 + 200) =
        // 8400.
        Assert.True(((Curve)Doc.Objects.Last().Geometry).TryGetPolyline(out Polyline pl) && Math.Abs(pl.Length - 8400) < 1e-6);
    }

    [Fact]
    public void ScheduleCsvAndIfcFilesMatchTheModel()
    {
        Cmd("CFXWallDraw|0,0|5000,0|", "CFXWindowDraw|1|2500,0|", "CFXSlabDraw|0,0|5000,0|5000,4000|", "CFXSchedule|" + Dir + ".csv", "CFXExportIFC|" + Dir + ".ifc");
        // The CSV must equal the printed header and its three rows for wall, window and slab.
        Assert.Equal(Out.Split('\n').SkipWhile(l => !l.StartsWith("Kind")).Take(4), File.ReadAllLines(Dir + ".csv"));
        // Entity names are taken from lines of the form '#n=NAME('.
        var entities = File.ReadAllLines(Dir + ".ifc").Where(l => l.StartsWith("#")).Select(l => l.Split('=', '(')[1]).ToList();
        Assert.Equal(new[] { "IFCWALL", "IFCWINDOW", "IFCSLAB" }, entities.Where(e => e == "IFCWALL" || e == "IFCWINDOW" || e == "IFCSLAB"));
        // Six solids: the wall's four prisms around the window, the window's one and the slab's
        // one.
        Assert.Equal(4 + 1 + 1, entities.Count(e => e == "IFCEXTRUDEDAREASOLID"));
        Assert.Contains(".MILLI.,.METRE.", File.ReadAllText(Dir + ".ifc"));
    }

    [Fact]
    public void RepairRebuildsChangedGeometryAndDeletesOrphanInserts()
    {
        Cmd("CFXWallDraw|0,0|5000,0|", "CFXWindowDraw|1|2500,0|", "CFXWallDraw|0,6000|5000,6000|");
        // The second wall, added last, gets a line for geometry; deleting the first wall next
        // leaves the window without its wall.
        Doc.Objects.Replace(Doc.Objects.Last().Id, new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)));
        Doc.Objects.Delete(Doc.Objects.First().Id, true);
        Cmd("CFXRepair");
        // Repair deletes the window and rebuilds the second wall, which is a Brep again.
        Assert.Contains("1 rebuilt, 1 deleted, 0 unreadable", Out);
        Assert.IsType<Brep>(Doc.Objects.Last().Geometry);
    }
}
