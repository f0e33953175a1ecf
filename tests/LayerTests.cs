using Rhino.DocObjects;
namespace TalreRen.Tests;

public class LayerTests : HostTest
{
    bool Layer(string name) => Doc.Layers.Any(l => l.Name == name);
    void Line(string layer = null) => Doc.Objects.Add(new LineCurve(Point3d.Origin, new Point3d(1, 0, 0)), new ObjectAttributes { LayerIndex = layer == null ? 0 : Doc.Layers.Find(layer, true) });

    [Fact]
    public void LayerStdCreatesTheFifteenOnce()
    {
        Cmd("CFXLayerStd");
        Has("15 standard layers created");
        Cmd("CFXLayerStd");
        Has("0 standard layers created");
    }

    [Fact]
    public void LayerLangRenamesAndIsKeptForTheNextRun()
    {
        Cmd("CFXLayerStd", "CFXLayerLang");
        Assert.True(Layer("墙体") && !Layer("Wall"));
        Doc = Rhino.RhinoDoc.ActiveDoc = new Rhino.RhinoDoc();
        Cmd("CFXLayerStd");
        Assert.True(Layer("幕墙"));
    }

    [Fact]
    public void LayerMgrListsHidesShowsLocksAndUnlocks()
    {
        Cmd("CFXLayerStd");
        Line("Wall");
        Cmd("CFXLayerMgr|Hide|Wall", "CFXLayerMgr|Lock|Wall", "CFXLayerMgr|List");
        Has("Wall: 1 objects, hidden, locked");
        Cmd("CFXLayerMgr|Show|Wall", "CFXLayerMgr|Unlock|Wall", "CFXLayerMgr|List");
        Has("Wall: 1 objects\n");
    }

    [Fact]
    public void MaterialMgrAddsListsAndDeletes()
    {
        Assert.Equal(Result.Success, Cmd("CFXMaterialMgr|Add|Brick|200,80,60"));
        Assert.Equal(Result.Success, Cmd("CFXMaterialMgr|Add|Glass|0,0,255", "CFXMaterialMgr|Delete|Glass"));
        Cmd("CFXMaterialMgr|List");
        Assert.Equal("Brick: 200,80,60, used by 0", Out.Split('\n')[1]);
    }

    [Fact]
    public void PaintGivesMaterialAndColour()
    {
        Line();
        Assert.Equal(Result.Success, Cmd("CFXMaterialMgr|Add|Brick|200,80,60", "CFXPaint|1|Brick"));
        ObjectAttributes a = Doc.Objects.First().Attributes;
        Assert.True(a.MaterialIndex == 0 && a.ObjectColor.R == 200 && a.ColorSource == ObjectColorSource.ColorFromObject);
    }

    [Fact]
    public void PurgeDeletesEmptyLayersAndUnusedMaterials()
    {
        Cmd("CFXLayerStd", "CFXMaterialMgr|Add|Brick|1,2,3");
        Line("Wall");
        Cmd("CFXPurge");
        Has("14 layers and 1 materials purged");
        Assert.Equal(new[] { "Default", "Wall" }, Doc.Layers.Select(l => l.Name));
    }

    [Fact]
    public void UnknownNamesDuplicatesAndMaterialsInUseAreRefused()
    {
        Line();
        Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr|Add|Brick|1,2,3", "CFXPaint|1|Brick", "CFXLayerMgr|Hide|Nope"));
        Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr|Add|Brick|1,2,3"));
        Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr|Delete|Brick"));
        Assert.Equal(Result.Failure, Cmd("CFXPaint|1|Nope"));
        Assert.Single(Doc.Materials);
    }
}
