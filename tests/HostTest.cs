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

    // Runs each "CFXWallDraw|0,0|5000,0|": a command and its answers ("" is Enter); Out is all they print.
    protected Result Cmd(params string[] lines)
    {
        Result r = Result.Nothing;
        TextWriter old = Console.Out;
        var o = new StringWriter();
        Console.SetOut(o);
        try
        {
            foreach (string[] parts in lines.Select(l => l.Split('|')))
            {
                Console.SetIn(new StringReader(string.Join("\n", parts, 1, parts.Length - 1) + "\n"));
                r = CfPlugin.Run(parts[0]);
            }
        }
        finally { Console.SetOut(old); Out = o.ToString(); }
        return r;
    }
    protected void Has(params string[] parts) { foreach (string p in parts) Assert.Contains(p, Out); }
}
