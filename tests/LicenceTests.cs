using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Rhino.Commands;
using TalreRen.Licensing;
using Xunit;

namespace TalreRen.Tests
{
    public class LicenceTests : HostTest
    {
        string TrialFile => Path.Combine(Dir, "TalreRen", "licensing", "trial.bin");

        [Fact]
        public void TrialStartsThenExpiresAfterSevenDaysLeavingRegisterAndHelp()
        {
            LicenseManager.SetTestNowForTests("2026-01-01T00:00:00Z");
            LicenseStatus s = LicenseManager.GetStatus();
            Assert.True(s.Allowed && s.State == "trial" && s.RemainingDays == 7 && File.Exists(TrialFile));
            Assert.Equal(Result.Success, Cmd("CFXSettings"));
            LicenseManager.SetTestNowForTests("2026-01-07T23:59:59Z");
            Assert.Equal(1, LicenseManager.GetStatus().RemainingDays);
            LicenseManager.SetTestNowForTests("2026-01-08T00:00:00Z");
            Assert.Equal(Result.Failure, Cmd("CFXSettings"));
            Assert.Contains("trial ended on 2026-01-08T00:00:00Z", Out);
            Assert.Equal(Result.Success, Cmd("CFXHelp"));
            Assert.Equal(Result.Nothing, Cmd("CFXRegister"));
            Assert.Contains("Machine code: CFA1-", Out);
        }

        [Fact]
        public void RolledBackClockPausesAndUnreadableTrialRefuses()
        {
            LicenseManager.SetTestNowForTests("2026-01-02T12:00:00Z");
            LicenseManager.GetStatus();
            LicenseManager.SetTestNowForTests("2026-01-02T11:56:00Z");
            Assert.True(LicenseManager.GetStatus().Allowed);
            LicenseManager.SetTestNowForTests("2026-01-02T11:54:00Z");
            Assert.Equal(Result.Failure, Cmd("CFXWallDraw"));
            Assert.Contains("rollback", Out);
            LicenseManager.SetTestNowForTests("2026-01-03T00:00:00Z");
            File.WriteAllText(TrialFile, "garbage");
            Assert.Equal(Result.Failure, Cmd("CFXSettings"));
            Assert.Contains("Failed to read trial state", Out);
            Assert.True(File.Exists(TrialFile));
        }

        [Fact]
        public void RegisterImportsOnlyAValidLicenceAndKeepsIt()
        {
            LicenseManager.SetTestNowForTests("2026-01-01T00:00:00Z");
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                RSAParameters key = rsa.ExportParameters(false);
                LicenseManager.SetTestPublicKeyForTests(key.Modulus, key.Exponent);
                string file = Path.Combine(Dir, "my.cfalic");
                Func<string, string> sign = machine =>
                {
                    string body = "version=1\nkey_id=CFA-2026-01\nmachine_code=" + machine + "\nissued_utc=2026-01-01T00:00:00Z\n";
                    return body + "signature=" + Convert.ToBase64String(rsa.SignData(Encoding.ASCII.GetBytes(body), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1)) + "\n";
                };
                string code = LicenseManager.GetStatus().MachineCode;
                Assert.Equal(Result.Failure, Cmd("CFXRegister", file));
                Assert.Contains("does not exist", Out);
                File.WriteAllText(file, sign("CFA1-00000000-00000000-00000000-00000000"));
                Assert.Equal(Result.Failure, Cmd("CFXRegister", file));
                Assert.Contains("another computer", Out);
                File.WriteAllText(file, sign(code).Replace("T00:00:00Z", "T00:00:01Z"));
                Assert.Equal(Result.Failure, Cmd("CFXRegister", file));
                Assert.Contains("signature is not valid", Out);
                Assert.False(LicenseManager.GetStatus().Licensed);
                File.WriteAllText(file, sign(code));
                Assert.Equal(Result.Success, Cmd("CFXRegister", file));
                Assert.True(LicenseManager.GetStatus().Licensed);
                File.WriteAllText(file, "version=1\n");
                Assert.Equal(Result.Failure, Cmd("CFXRegister", file));
                Assert.Contains("not a license", Out);
                LicenseManager.SetTestNowForTests("2026-02-01T00:00:00Z");
                Assert.Equal(Result.Success, Cmd("CFXSettings"));
            }
        }
    }

    public class GeneralCommandTests : HostTest
    {
        [Fact]
        public void HelpListsEveryCommand()
        {
            Assert.Equal(Result.Success, Cmd("CFXHelp"));
            Assert.Equal(49, Out.Split('\n').Count(l => l.StartsWith("CFX")));
        }

        [Fact]
        public void ToolbarRunsTheChosenCommandAndToldOfAnUnknownOne()
        {
            Assert.Equal(Result.Success, Cmd("CFXToolbar", "Help"));
            Assert.Contains("CFXWallDraw: ", Out);
            Assert.Equal(Result.Cancel, Cmd("CFXToolbar", "Nope"));
            Assert.Contains("Unknown option: Nope", Out);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            Assert.Equal(Result.Success, Cmd("CFXSettings", "WallHeight", "2800", ""));
            Assert.Equal(Result.Success, Cmd("CFXSettings", ""));
            Assert.Contains("Wall.Height=2800\n", Out);
            Assert.Equal(Result.Cancel, Cmd("CFXSettings", "WallHeight", "tall"));
        }
    }
}
