// A plain stand-in for the host program Rhino (not Rhino itself): only the members TalreRen calls,
// in Rhino's own namespaces, and the host's start. Geometry types come from the Rhino3dm package.
using System.Collections;
using System.Reflection;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;

namespace Rhino
{
    public static class RhinoApp
    {
        public static void WriteLine(string message) => Console.WriteLine(message);
        // Each prompt reads the next line of standard input and echoes it; null is end of input.
        internal static string Ask(string prompt) { string s = Console.In.ReadLine()?.Trim(); WriteLine(prompt + ": " + (s ?? "(cancel)")); return s; }
    }

    public class RhinoDoc
    {
        public static RhinoDoc ActiveDoc { get; set; } = new RhinoDoc();
        public RhinoDoc() { Objects = new ObjectTable(this); Layers.Add(new Layer { Name = "Default" }); }
        public ObjectTable Objects { get; }
        public Table<Layer> Layers { get; } = new Table<Layer>();
        public Table<Material> Materials { get; } = new Table<Material>();
        public Display.ViewTable Views { get; } = new Display.ViewTable();
    }

    // The host's start: loads the plug-in named on the command line and reads standard input as Rhino's command line.
    static class Host
    {
        static void Main(string[] args)
        {
            var cmds = new Dictionary<string, Command>(StringComparer.OrdinalIgnoreCase);
            foreach (Type t in Assembly.LoadFrom(args[0]).GetTypes().Concat(new[] { typeof(PolylineCommand), typeof(DeleteCommand) }).Where(t => !t.IsAbstract))
                if (typeof(PlugIns.PlugIn).IsAssignableFrom(t)) Activator.CreateInstance(t);
                else if (typeof(Command).IsAssignableFrom(t)) { var c = (Command)Activator.CreateInstance(t, true); cmds[c.EnglishName] = c; }
            Console.WriteLine("Commands: " + string.Join(" ", cmds.Keys));
            for (string s; (s = Console.In.ReadLine()) != null;)
                if ((s = s.Trim()) != "") { Console.WriteLine("Command: " + s); Console.WriteLine(cmds.TryGetValue(s, out Command c) ? s + ": " + c.Run(RhinoDoc.ActiveDoc) : "Unknown command: " + s); }
        }
    }

    // Rhino's own Polyline and Delete commands, to draw the curves that some commands pick and to delete objects.
    class PolylineCommand : Command
    {
        public override string EnglishName => "Polyline";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var pts = new List<Point3d>();
            while (RhinoGet.GetPoint("Point", pts.Count > 1, out Point3d p) == Result.Success) pts.Add(p);
            return pts.Count > 1 && doc.Objects.Add(new PolylineCurve(pts), null) != Guid.Empty ? Result.Success : Result.Cancel;
        }
    }

    class DeleteCommand : Command
    {
        public override string EnglishName => "Delete";
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            => RhinoGet.GetMultipleObjects("Objects to delete", false, ObjectType.AnyObject, out ObjRef[] refs) == Result.Success && refs.All(o => doc.Objects.Delete(o.ObjectId, true)) ? Result.Success : Result.Cancel;
    }
}

namespace Rhino.Display { public class ViewTable { public void Redraw() { } } }
namespace Rhino.PlugIns { public abstract class PlugIn { } }
namespace Rhino.UI { public static class Dialogs { public static void ShowMessage(string message, string title) => RhinoApp.WriteLine(title + ": " + message); } }

namespace Rhino.Commands
{
    public enum Result { Success, Cancel, Nothing, Failure }
    public enum RunMode { Interactive, Scripted }
    public abstract class Command
    {
        public abstract string EnglishName { get; }
        protected abstract Result RunCommand(RhinoDoc doc, RunMode mode);
        internal Result Run(RhinoDoc doc) => RunCommand(doc, RunMode.Interactive);
    }
}

namespace Rhino.DocObjects
{
    public class RhinoObject
    {
        internal int Number;
        public Guid Id { get; } = Guid.NewGuid();
        public GeometryBase Geometry { get; internal set; }
        public ObjectAttributes Attributes { get; set; }
    }

    public class ObjRef
    {
        readonly RhinoObject o;
        internal ObjRef(RhinoObject obj) { o = obj; }
        public Guid ObjectId => o.Id;
        public RhinoObject Object() => o;
    }
}

namespace Rhino.DocObjects.Tables
{
    public class ObjectTable : IEnumerable<RhinoObject>
    {
        readonly RhinoDoc doc; readonly List<RhinoObject> list = new List<RhinoObject>(); int last;
        internal ObjectTable(RhinoDoc d) { doc = d; }
        public Guid Add(GeometryBase geometry, ObjectAttributes attributes)
        { var o = new RhinoObject { Number = ++last, Geometry = geometry, Attributes = attributes?.Duplicate() ?? new ObjectAttributes() }; list.Add(o); Tell("added", o); return o.Id; }
        public bool Replace(Guid objectId, GeometryBase geometry) { var o = Find(objectId); if (o != null) { o.Geometry = geometry; Tell("replaced", o); } return o != null; }
        public bool ModifyAttributes(Guid objectId, ObjectAttributes newAttributes, bool quiet)
        { var o = Find(objectId); if (o != null) { o.Attributes = newAttributes.Duplicate(); if (!quiet) Tell("modified", o); } return o != null; }
        public bool Delete(Guid objectId, bool quiet) { var o = Find(objectId); if (list.Remove(o)) Tell("deleted", o); return o != null; }
        public RhinoObject Find(Guid id) => list.FirstOrDefault(o => o.Id == id);
        internal RhinoObject Find(int number) => list.FirstOrDefault(o => o.Number == number);
        public IEnumerator<RhinoObject> GetEnumerator() => list.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        /// <summary>
        /// Every add, replace, change and delete is printed here, with layer and bounding box,
        /// which Rhino's object table does not do; the tests read these lines.
        /// </summary>
        void Tell(string what, RhinoObject o) => RhinoApp.WriteLine(string.Format(CultureInfo.InvariantCulture, "{0} #{1} {2} [{3}] {4}", what, o.Number, o.Geometry.ObjectType,
            doc.Layers[o.Attributes.LayerIndex]?.Name, o.Geometry is Brep b ? new BoundingBox(b.DuplicateVertices()) : o.Geometry.GetBoundingBox(false)));
    }

    // The layer and material tables. Rhino keeps a deleted item's index, and so does this table, with a null in its place;
    // layer 0 is the current layer, which Rhino does not delete.
    public class Table<T> : IEnumerable<T> where T : ModelComponent
    {
        readonly List<T> list = new List<T>();
        public int Count => list.Count;
        public T this[int index] => index >= 0 && index < list.Count ? list[index] : null;
        public int Add(T item) { list.Add(item); return list.Count - 1; }
        /// <summary>
        /// ignoreDeleted is not read, and a deleted item, held as null, is never found; in Rhino,
        /// false lets a deleted item be found.
        /// </summary>
        public int Find(string name, bool ignoreDeleted) => list.FindIndex(x => x != null && x.Name == name);
        public bool Delete(int index, bool quiet) => DeleteAt(index);
        public bool DeleteAt(int index) => this[index] != null && (index > 0 || typeof(T) != typeof(Layer)) && (list[index] = null) == null;
        public IEnumerator<T> GetEnumerator() => list.Where(x => x != null).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Rhino.Input
{
    public static class RhinoGet
    {
        // The parsed answer or null; Enter is Nothing where accepted, else a cancel, as is end of input.
        internal static T Ask<T>(string prompt, bool acceptNothing, Func<string, T> parse, ref Result r) where T : class
        {
            string s = RhinoApp.Ask(prompt);
            T v = string.IsNullOrEmpty(s) ? null : parse(s);
            r = v != null ? Result.Success : s == "" && acceptNothing ? Result.Nothing : Result.Cancel;
            if (v == null && !string.IsNullOrEmpty(s)) RhinoApp.WriteLine("Not understood: " + s);
            return v;
        }

        static double[] Numbers(string s, int min, int max)
        {
            double[] v = s.Split(',').Select(x => double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : double.NaN).ToArray();
            return v.Length < min || v.Length > max || v.Any(double.IsNaN) ? null : v;
        }

        public static Result GetPoint(string prompt, bool acceptNothing, out Point3d point)
        {
            Result r = Result.Cancel;
            double[] v = Ask(prompt + " (x,y,z)", acceptNothing, s => Numbers(s, 2, 3), ref r);
            point = v == null ? Point3d.Unset : new Point3d(v[0], v[1], v.Length > 2 ? v[2] : 0);
            return r;
        }

        public static Result GetNumber(string prompt, bool acceptNothing, ref double outputNumber)
        {
            Result r = Result.Cancel;
            double[] v = Ask(prompt + " <" + outputNumber.ToString(CultureInfo.InvariantCulture) + ">", acceptNothing, s => Numbers(s, 1, 1), ref r);
            if (v != null) outputNumber = v[0];
            return r;
        }

        public static Result GetString(string prompt, bool acceptNothing, ref string outputString)
        {
            Result r = Result.Cancel;
            outputString = Ask(prompt + (string.IsNullOrEmpty(outputString) ? "" : " <" + outputString + ">"), acceptNothing, s => s, ref r) ?? outputString;
            return r;
        }

        // Object numbers as the host prints them, separated by spaces.
        public static Result GetMultipleObjects(string prompt, bool acceptNothing, ObjectType filter, out ObjRef[] rhObjects)
        {
            Result r = Result.Cancel;
            rhObjects = Ask(prompt + " (numbers)", acceptNothing, s =>
            {
                // The filter is not applied, so any object may be named, where Rhino lets only
                // objects of the filtered types be selected.
                var objs = s.Split(' ').Select(x => int.TryParse(x, out int n) ? RhinoDoc.ActiveDoc.Objects.Find(n) : null).ToList();
                return objs.Contains(null) ? null : objs.Select(o => new ObjRef(o)).ToArray();
            }, ref r);
            return r;
        }
    }

    public enum GetResult { Cancel, Nothing, Option }
}

namespace Rhino.Input.Custom
{
    public class GetOption
    {
        string prompt; bool nothing; int index;
        readonly List<string> options = new List<string>();
        public void SetCommandPrompt(string prompt) => this.prompt = prompt;
        public void AcceptNothing(bool enable) => nothing = enable;
        public int AddOption(string englishOption) { options.Add(englishOption); return options.Count; }
        public int OptionIndex() => index;
        public GetResult Get()
        {
            Result r = Result.Cancel;
            string s = RhinoGet.Ask(prompt + " (" + string.Join(" ", options) + ")", nothing, x => options.Any(o => o.Equals(x, StringComparison.OrdinalIgnoreCase)) ? x : null, ref r);
            index = options.FindIndex(o => o.Equals(s, StringComparison.OrdinalIgnoreCase)) + 1;
            return r == Result.Success ? GetResult.Option : r == Result.Nothing ? GetResult.Nothing : GetResult.Cancel;
        }
    }
}
