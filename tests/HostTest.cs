using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using TalreRen.Licensing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalreRen.Tests
{
    /// <summary>Each test gets its own settings and licence folder, a fresh document, and types its answers as the host reads them.</summary>
    public abstract class HostTest : IDisposable
    {
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "cfx-" + Guid.NewGuid().ToString("N"));
        protected string Out;
        protected RhinoDoc Doc = RhinoDoc.ActiveDoc = new RhinoDoc();

        protected HostTest() { Environment.SetEnvironmentVariable("APPDATA", Dir); LicenseManager.ResetForTests(); }
        public void Dispose() { LicenseManager.ResetForTests(); }

        protected Result Cmd(string name, params string[] answers)
        {
            TextWriter old = Console.Out;
            var o = new StringWriter();
            Console.SetOut(o);
            Console.SetIn(new StringReader(string.Join("\n", answers) + "\n"));
            try { return CfPlugin.Run(name); }
            finally { Console.SetOut(old); Out = o.ToString(); }
        }
    }
}
