using System;
using System.Linq;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Xunit;

namespace TalreRen.Tests
{
    public class LayerTests : HostTest
    {
        Layer Named(string name) => Doc.Layers.FirstOrDefault(l => l.Name == name);

        [Fact]
        public void LayerStdCreatesTheFifteenOnce()
        {
            Assert.Equal(Result.Success, Cmd("CFXLayerStd"));
            Assert.Contains("15 standard layers created", Out);
            Cmd("CFXLayerStd");
            Assert.Contains("0 standard layers created", Out);
        }

        [Fact]
        public void LayerLangRenamesAndIsKeptForTheNextRun()
        {
            Cmd("CFXLayerStd");
            Cmd("CFXLayerLang");
            Assert.NotNull(Named("墙体"));
            Assert.Null(Named("Wall"));
            Doc = Rhino.RhinoDoc.ActiveDoc = new Rhino.RhinoDoc();
            Cmd("CFXLayerStd");
            Assert.NotNull(Named("幕墙"));
            Cmd("CFXLayerLang");
            Assert.NotNull(Named("Curtain Wall"));
        }

        [Fact]
        public void LayerMgrListsHidesShowsLocksAndUnlocks()
        {
            Cmd("CFXLayerStd");
            Doc.Objects.Add(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new ObjectAttributes { LayerIndex = Doc.Layers.Find("Wall", true) });
            Cmd("CFXLayerMgr", "Hide", "Wall");
            Cmd("CFXLayerMgr", "Lock", "Wall");
            Cmd("CFXLayerMgr", "List");
            Assert.Contains("Wall: 1 objects, hidden, locked", Out);
            Cmd("CFXLayerMgr", "Show", "Wall");
            Cmd("CFXLayerMgr", "Unlock", "Wall");
            Assert.True(Named("Wall").IsVisible && !Named("Wall").IsLocked);
        }

        [Fact]
        public void MaterialsAreAddedListedPaintedAndDeleted()
        {
            Guid id = Doc.Objects.Add(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), null);
            Assert.Equal(Result.Success, Cmd("CFXMaterialMgr", "Add", "Brick", "200,80,60"));
            Cmd("CFXMaterialMgr", "Add", "Glass", "0,0,255");
            Assert.Equal(Result.Success, Cmd("CFXPaint", "1", "Brick"));
            RhinoObject o = Doc.Objects.Find(id);
            Assert.Equal(0, o.Attributes.MaterialIndex);
            Assert.Equal(200, o.Attributes.ObjectColor.R);
            Cmd("CFXMaterialMgr", "List");
            Assert.Contains("Brick: 200,80,60, used by 1", Out);
            Assert.Equal(Result.Success, Cmd("CFXMaterialMgr", "Delete", "Glass"));
            Assert.Equal(-1, Doc.Materials.Find("Glass", true));
        }

        [Fact]
        public void PurgeDeletesEmptyLayersAndUnusedMaterials()
        {
            Cmd("CFXLayerStd");
            Cmd("CFXMaterialMgr", "Add", "Brick", "1,2,3");
            Doc.Objects.Add(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), new ObjectAttributes { LayerIndex = Doc.Layers.Find("Wall", true) });
            Assert.Equal(Result.Success, Cmd("CFXPurge"));
            Assert.Contains("14 layers and 1 materials purged", Out);
            Assert.Equal(new[] { "Default", "Wall" }, Doc.Layers.Select(l => l.Name));
        }

        [Fact]
        public void UnknownNamesDuplicatesAndMaterialsInUseAreRefused()
        {
            Doc.Objects.Add(new LineCurve(new Point3d(0, 0, 0), new Point3d(1, 0, 0)), null);
            Cmd("CFXMaterialMgr", "Add", "Brick", "1,2,3");
            Cmd("CFXPaint", "1", "Brick");
            Assert.Equal(Result.Failure, Cmd("CFXLayerMgr", "Hide", "Nope"));
            Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr", "Add", "Brick", "1,2,3"));
            Assert.Equal(Result.Failure, Cmd("CFXMaterialMgr", "Delete", "Brick"));
            Assert.Equal(Result.Failure, Cmd("CFXPaint", "1", "Nope"));
            Assert.Single(Doc.Materials);
        }
    }
}
