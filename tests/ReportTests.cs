namespace TalreRen.Tests;

public class ReportTests : HostTest
{
    // A wall with a window (#1, #2), a slab (#3), a beam (#4) and a plain wall (#5).
    public ReportTests() => Cmd("CFXWallDraw|0,0|5000,0|", "CFXWindowDraw|1|2500,0|", "CFXSlabDraw|0,0|5000,0|5000,4000|0,4000|", "CFXBeamDraw|0,0,3000|4000,0,3000", "CFXWallDraw|0,6000|5000,6000|");

    [Theory]
    [InlineData("CFXInfo|5", "Wall: Thickness 200, Height 3000, length 5000, area 15000000, volume 3000000000")]
    [InlineData("CFXInfo|1", "volume 2640000000")]
    [InlineData("CFXSpaceCreate|0,0|4000,0|4000,3000||Living", "Living: area 6000000|[Space] 0,0,0 - 4000,3000,0")]
    [InlineData("CFXEdgeEdit|3|2500,4100|1000", "Area: 25000000|[Slab] 0,0,-120 - 5000,5000,0")]
    [InlineData("CFXSection|2700", "5 section outlines added|[Section] 1900,-100,2700 - 3100,100,2700|[Section] 0,-100,2700 - 4000,100,2700")]
    [InlineData("CFXSchedule|", "Wall,2,10000,30000000,5640000000\nWindow,1,0,0,36000000\nSlab,1,18000,20000000,2400000000\nBeam,1,4000,0,400000000")]
    public void ReportsAndEdits(string command, string expected)
    {
        Assert.Equal(Result.Success, Cmd(command));
        Has(expected.Split('|'));
    }

    [Fact]
    public void InfoOfAPlainObjectIsTold()
    {
        Doc.Objects.Add(new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)), null);
        Assert.Equal(Result.Failure, Cmd("CFXInfo|6"));
        Has("Not an element");
    }

    [Fact]
    public void ScheduleWritesCsv()
    {
        string csv = Dir + ".csv";
        Cmd("CFXSchedule|" + csv);
        Assert.Equal(Out.Split('\n').Take(5), File.ReadAllLines(csv));
    }

    [Fact]
    public void MoveArrayCopiesAWallWithItsWindowAndCopiesStillEdit()
    {
        Assert.Equal(Result.Success, Cmd("CFXMoveArray|1|0,0|0,3000|2"));
        Has("added #9 Brep [Window] 1900,5990,900 - 3100,6010,2400");
        Assert.Equal(Result.Success, Cmd("CFXWindowEdit|9|1000||"));
        Has("replaced #9 Brep [Window] 2000,5990,900 - 3000,6010,2400");
    }

    [Fact]
    public void ExportIfcWritesEachSolidElement()
    {
        string ifc = Dir + ".ifc";
        Assert.Equal(Result.Success, Cmd("CFXExportIFC|" + ifc));
        string text = File.ReadAllText(ifc);
        Assert.Contains("FILE_SCHEMA(('IFC4'))", text);
        Assert.Contains(".MILLI.,.METRE.", text);
        var entities = text.Split('\n').Where(l => l.StartsWith("#")).Select(l => l.Split('=', '(')[1]).ToList();
        Assert.Equal(new[] { "IFCWALL", "IFCWINDOW", "IFCSLAB", "IFCBEAM", "IFCWALL" }, entities.Where(e => e == "IFCWALL" || e == "IFCWINDOW" || e == "IFCSLAB" || e == "IFCBEAM"));
        Assert.Equal(4 + 1 + 1 + 1 + 1, entities.Count(e => e == "IFCEXTRUDEDAREASOLID"));
    }

    [Fact]
    public void RepairRebuildsChangedGeometryAndDeletesOrphanInserts()
    {
        Doc.Objects.Replace(Doc.Objects.Last().Id, new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)));
        Doc.Objects.Delete(Doc.Objects.First().Id, true);
        Cmd("CFXRepair");
        Has("3 rebuilt, 1 deleted, 0 unreadable", "replaced #5 Brep [Wall] 0,5900,0 - 5000,6100,3000");
    }
}
