using Rhino.DocObjects;
namespace TalreRen.Tests;

public class ElementTests : HostTest
{
    RhinoObject Obj(int i) => Doc.Objects.ElementAt(i - 1);

    [Theory]
    [InlineData("CFXWallDraw", "0,0|5000,0|5000,4000|", "[Wall] 0,-100,0 - 5000,100,3000|[Wall] 4900,0,0 - 5100,4000,3000")]
    [InlineData("CFXColumnDraw", "0,0|4000,0,500|", "[Column] -200,-200,0 - 200,200,3000|[Column] 3800,-200,500 - 4200,200,3500")]
    [InlineData("CFXBeamDraw", "0,0,3000|4000,0,3000", "[Beam] 0,-100,2500 - 4000,100,3000")]
    [InlineData("CFXSlabDraw", "0,0|5000,0|5000,4000|0,4000|", "[Slab] 0,0,-120 - 5000,4000,0")]
    [InlineData("CFXRoofDraw", "0,0,3000|6000,4000,3000", "[Roof] 0,0,3000 - 6000,4000,4154.7005")]
    [InlineData("CFXRailingDraw", "0,0|2500,0|2500,1000|", "[Railing] -25,-25,0 - 2525,1025,1100")]
    [InlineData("CFXStairDraw", "0,0|3000,0", "[Stair] 0,-600,0 - 3000,600,3000")]
    [InlineData("CFXCurtainDraw", "0,0|3000,0", "[Curtain Wall] 0,-25,0 - 3000,25,3000")]
    [InlineData("CFXRefLine", "0,0|1000,0|500", "[Reference] 0,500,0 - 1000,500,0")]
    [InlineData("CFXAxisDraw", "0,0|0,6000|", "[Axis] 0,0,0 - 0,6000,0")]
    public void DrawAddsElementsOfTheRightSizeOnTheirLayer(string command, string input, string expected)
    {
        Assert.Equal(Result.Success, Cmd(command + "|" + input));
        Has(expected.Split('|'));
    }

    [Theory]
    [InlineData("CFXWall", "0,0|5000,0|", "300|2800", "[Wall] 0,-150,0 - 5000,150,2800")]
    [InlineData("CFXColumn", "0,0|", "600||", "[Column] -300,-200,0 - 300,200,3000")]
    [InlineData("CFXBeam", "0,0,3000|4000,0,3000", "|700", "[Beam] 0,-100,2300 - 4000,100,3000")]
    [InlineData("CFXSlab", "0,0|5000,0|5000,4000|", "250", "[Slab] 0,0,-250 - 5000,4000,0")]
    [InlineData("CFXRoof", "0,0,3000|6000,4000,3000", "45", "[Roof] 0,0,3000 - 6000,4000,5000")]
    [InlineData("CFXRailing", "0,0|2500,0|", "900|", "[Railing] -25,-25,0 - 2525,25,900")]
    [InlineData("CFXStair", "0,0|3000,0", "1000|2000|", "[Stair] 0,-500,0 - 3000,500,2000")]
    [InlineData("CFXCurtain", "0,0|3000,0", "2000|", "[Curtain Wall] 0,-25,0 - 3000,25,2000")]
    public void EditChangesAParameterAndTheGeometryFollows(string kind, string input, string answers, string expected)
    {
        Assert.Equal(Result.Success, Cmd(kind + "Draw|" + input, kind + "Edit|1|" + answers));
        Has("replaced #1 Brep " + expected);
    }

    [Fact]
    public void EditOfAnotherKindIsToldAndChangesNothing()
    {
        Assert.Equal(Result.Cancel, Cmd("CFXColumnDraw|0,0|", "CFXWallEdit|1|300"));
        Has("Wrong pick: needs 1 × Wall");
        Assert.Equal(400, CfPlugin.Get(Obj(1).Attributes, "Width"));
    }

    [Fact]
    public void AxisLabelsDefaultToTheNextNumberAndAxisEditRelabels()
    {
        Cmd("CFXAxisDraw|0,0|0,6000|", "CFXAxisDraw|1000,0|1000,6000|");
        Has("Label <2>: ");
        Assert.Equal(Result.Success, Cmd("CFXAxisEdit|1|A"));
        Assert.Equal(new[] { "A", "2" }, Doc.Objects.Select(o => o.Attributes.Name));
    }

    [Fact]
    public void WallsFromGridAndOutline()
    {
        Assert.Equal(Result.Success, Cmd("CFXAxisDraw|0,0|0,6000|", "CFXAxisDraw|4000,0|4000,6000|", "CFXWallFromGrid|1 2"));
        Has("[Wall] -100,0,0 - 100,6000,3000", "[Wall] 3900,0,0 - 4100,6000,3000");
        Assert.Equal(Result.Cancel, Cmd("CFXWallFromGrid|3"));
        Doc.Objects.Add(new PolylineCurve(new[] { new Point3d(0, 0, 0), new Point3d(4000, 0, 0), new Point3d(4000, 3000, 0) }), null);
        Assert.Equal(Result.Success, Cmd("CFXWallOutline|5"));
        Has("[Wall] 0,-100,0 - 4000,100,3000", "[Wall] 3900,0,0 - 4100,3000,3000");
    }

    [Fact]
    public void WallJoinMeetsAtTheCrossingAndRefusesParallelWalls()
    {
        Assert.Equal(Result.Success, Cmd("CFXWallDraw|0,5000|3000,5000|", "CFXWallDraw|6000,1000|6000,8000|", "CFXWallDraw|0,0|3000,0|", "CFXWallJoin|1 2"));
        Has("[Wall] 0,4900,0 - 6000,5100,3000", "[Wall] 5900,1000,0 - 6100,5000,3000");
        Assert.Equal(Result.Failure, Cmd("CFXWallJoin|1 3"));
        Has("Parallel");
    }

    [Fact]
    public void LayerMatchMovesElementsBackToTheirLayer()
    {
        Cmd("CFXColumnDraw|0,0|1000,0|");
        foreach (RhinoObject o in Doc.Objects) { var a = o.Attributes.Duplicate(); a.LayerIndex = 0; Doc.Objects.ModifyAttributes(o.Id, a, true); }
        Assert.Equal(Result.Success, Cmd("CFXLayerMatch|1 2"));
        Has("2 elements moved");
        Assert.All(Doc.Objects, o => Assert.Equal("Column", Doc.Layers[o.Attributes.LayerIndex].Name));
    }

    [Fact]
    public void BuilderRules()
    {
        Cmd("CFXStairDraw|0,0|3000,0", "CFXSettings|StairRiser|150|", "CFXStairDraw|0,0|3000,0");
        Assert.Equal(new[] { 18, 20 }, Doc.Objects.Select(o => CfPlugin.Prisms(Doc, o.Attributes, o.Id).Count));
        Cmd("CFXSlabDraw|0,0|0,4000|5000,4000|");
        Assert.Equal(new Point3d(5000, 4000, 0), CfPlugin.Path(Obj(3).Attributes)[0]);
    }
}
