/*
 * Drives the licensing rules through LicenseManager and Cmd with a pinned clock: the trial length
 * and its cutoff, tolerance for small clock rollbacks, refusal on corrupt trial state, and
 * importing a signed licence. Each test sets the time with At before acting, and Has checks the
 * command's output. The licence test signs the file with a fresh RSA key whose public half
 * LicenseManager is told to trust.
 */
using System.Security.Cryptography;
using System.Text;

namespace TalreRen.Tests;

public class LicenceTests : HostTest
{
    /// <summary>
    /// Pins the instant LicenseManager treats as now, so every step below runs at a fixed,
    /// repeatable time.
    /// </summary>
    static void At(string utc) => LicenseManager.SetTestNowForTests(utc);

    [Fact]
    public void TrialStartsThenExpiresAfterSevenDaysLeavingRegisterAndHelp()
    {
        At("2026-01-01T00:00:00Z");
        Assert.Equal(Result.Success, Cmd("CFXSettings|"));
        Assert.Equal(7, LicenseManager.GetStatus().RemainingDays);
        At("2026-01-07T23:59:59Z");
        // Remaining days round up: one second before the seventh day ends still counts as 1.
        Assert.Equal(1, LicenseManager.GetStatus().RemainingDays);
        At("2026-01-08T00:00:00Z");
        Assert.Equal(Result.Failure, Cmd("CFXSettings|"));
        Has("trial ended on 2026-01-08T00:00:00Z");
        // Help and Register stay usable after expiry; Register with no path returns Nothing and
        // prints the machine code.
        Assert.Equal(Result.Success, Cmd("CFXHelp"));
        Assert.Equal(Result.Nothing, Cmd("CFXRegister|"));
        Has("Machine code: CFA1-");
    }

    [Fact]
    public void RolledBackClockPausesAndUnreadableTrialRefuses()
    {
        At("2026-01-02T12:00:00Z");
        LicenseManager.GetStatus();
        // The first GetStatus records the later time; stepping back four minutes is still allowed,
        // while six minutes is refused as rollback.
        At("2026-01-02T11:56:00Z");
        Assert.True(LicenseManager.GetStatus().Allowed);
        At("2026-01-02T11:54:00Z");
        Assert.Equal(Result.Failure, Cmd("CFXWallDraw"));
        Has("rollback");
        At("2026-01-03T00:00:00Z");
        // Unreadable stored trial state makes commands refuse rather than restart the trial.
        File.WriteAllText(Path.Combine(Dir, "TalreRen", "licensing", "trial.bin"), "garbage");
        Assert.Equal(Result.Failure, Cmd("CFXSettings|"));
        Has("Failed to read trial state");
    }

    [Fact]
    public void RegisterImportsOnlyAValidLicenceAndKeepsIt()
    {
        At("2026-01-01T00:00:00Z");
        using (var rsa = new RSACryptoServiceProvider(2048))
        {
            RSAParameters key = rsa.ExportParameters(false);
            LicenseManager.SetTestPublicKeyForTests(key.Modulus, key.Exponent);
            string file = Path.Combine(Dir, "my.cfalic"), code = LicenseManager.GetStatus().MachineCode;
            string body = "version=1\nkey_id=CFA-2026-01\nmachine_code=" + code + "\nissued_utc=2026-01-01T00:00:00Z\n";
            string signed = body + "signature=" + Convert.ToBase64String(rsa.SignData(Encoding.ASCII.GetBytes(body), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) + "\n";
            Assert.Equal(Result.Failure, Cmd("CFXRegister|" + file));
            Has("does not exist");
            // Changing the issued time after signing must fail verification.
            File.WriteAllText(file, signed.Replace("01T", "02T"));
            Assert.Equal(Result.Failure, Cmd("CFXRegister|" + file));
            Has("signature is not valid");
            Assert.False(LicenseManager.GetStatus().Licensed);
            File.WriteAllText(file, signed);
            Assert.Equal(Result.Success, Cmd("CFXRegister|" + file));
            // A later invalid file is rejected without dropping the imported licence, which still
            // holds after the trial would have ended.
            File.WriteAllText(file, "version=1\n");
            Assert.Equal(Result.Failure, Cmd("CFXRegister|" + file));
            Has("not a license");
            At("2026-02-01T00:00:00Z");
            Assert.True(LicenseManager.GetStatus().Licensed);
            Assert.Equal(Result.Success, Cmd("CFXSettings|"));
        }
    }
}
