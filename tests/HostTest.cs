using System;
using System.IO;
using Rhino;
using Rhino.Commands;
using TalreRen.Licensing;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalreRen.Tests;

// Each test has its own settings and licence folder and a fresh document, and types answers as the host reads them.
public abstract class HostTest : IDisposable
{
    protected readonly string Dir = Path.Combine(Path.GetTempPath(), "cfx-" + Guid.NewGuid().ToString("N"));
    protected string Out;
    protected RhinoDoc Doc = RhinoDoc.ActiveDoc = new RhinoDoc();
    protected HostTest() { Environment.SetEnvironmentVariable("APPDATA", Dir); LicenseManager.ResetForTests(); }
    public void Dispose() => LicenseManager.ResetForTests();

    // "CFXWallDraw|0,0|5000,0|": the command, then one answer per prompt ("" is Enter).
    protected Result Cmd(string line)
    {
        TextWriter old = Console.Out;
        var o = new StringWriter();
        Console.SetOut(o);
        string[] parts = line.Split('|');
        Console.SetIn(new StringReader(string.Join("\n", parts, 1, parts.Length - 1) + "\n"));
        try { return CfPlugin.Run(parts[0]); }
        finally { Console.SetOut(old); Out = o.ToString(); }
    }
    protected void Has(params string[] parts) { foreach (string p in parts) Assert.Contains(p, Out); }
}
