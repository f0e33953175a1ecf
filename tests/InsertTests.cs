using Rhino.DocObjects;
namespace TalreRen.Tests;

public class InsertTests : HostTest
{
    // The wall's pieces as bounding boxes.
    List<string> Wall()
    {
        RhinoObject w = Doc.Objects.First();
        return CfPlugin.Prisms(Doc, w.Attributes, w.Id).Select(p => new BoundingBox(p.P.Concat(p.P.Select(q => q + p.V))).ToString()).ToList();
    }

    public InsertTests() => Cmd("CFXWallDraw|0,0|5000,0|");

    [Theory]
    [InlineData("CFXDoorDraw", 5, "[Door] 2550,-20,0 - 3450,20,2100", "550,-100,2100 - 1450,100,3000")]
    [InlineData("CFXWindowDraw", 7, "[Window] 2400,-10,900 - 3600,10,2400", "400,-100,0 - 1600,100,900")]
    [InlineData("CFXOpeningDraw", 5, "[Opening] 2500,0,0 - 3500,0,2100", "1500,-100,0 - 2500,100,3000")]
    public void InsertsAtPickedPointsCutTheirWall(string command, int pieces, string insert, string piece)
    {
        Assert.Equal(Result.Success, Cmd(command + "|1|1000,0|3000,0|"));
        Has(insert);
        Assert.Equal(pieces, Wall().Count);
        Assert.Contains(piece, Wall());
    }

    [Fact]
    public void PrecisionWindowIsPlacedByItsDistanceAndSizes()
    {
        Assert.Equal(Result.Success, Cmd("CFXPrecisionWindow|1|3000|1000|1200|800"));
        Has("[Window] 3000,-10,800 - 4000,10,2000");
    }

    [Theory]
    [InlineData("CFXDoorCurve", "[Door] 1500,-20,0 - 2500,20,2000")]
    [InlineData("CFXWindowCurve", "[Window] 1500,-10,1000 - 2500,10,2000")]
    public void CurveOnTheWallGivesPlaceAndSize(string command, string insert)
    {
        Doc.Objects.Add(new PolylineCurve(new[] { new Point3d(1500, 0, 1000), new Point3d(2500, 0, 1000), new Point3d(2500, 0, 2000) }), null);
        Assert.Equal(Result.Success, Cmd(command + "|1|2"));
        Has(insert);
    }

    [Theory]
    [InlineData("CFXDoorDraw", "CFXDoorEdit|2|1300|", "350,-100,2100 - 1650,100,3000")]
    [InlineData("CFXWindowDraw", "CFXWindowEdit|2||1000|", "400,-100,1900 - 1600,100,3000")]
    public void EditChangesTheSizeAndTheHoleFollows(string draw, string edit, string piece)
    {
        Cmd(draw + "|1|1000,0|");
        Assert.Equal(Result.Success, Cmd(edit));
        Assert.Contains(piece, Wall());
    }

    [Fact]
    public void MisfitsAndPicksOtherThanWallsChangeNothing()
    {
        Assert.Equal(Result.Failure, Cmd("CFXWindowDraw|1|4900,0|"));
        Has("does not fit");
        Assert.Equal(Result.Failure, Cmd("CFXDoorDraw|1|1000,0|", "CFXDoorEdit|2|900|3500"));
        Assert.Equal(Result.Cancel, Cmd("CFXDoorDraw|2|1000,0|"));
        Assert.Equal(2100, CfPlugin.Get(Doc.Objects.ElementAt(1).Attributes, "Height"));
        Assert.Equal(2, Doc.Objects.Count());
    }
}
