/*
 * Decides whether commands may run by first deriving a per-computer machine code, which is cached
 * in an identity file under the licensing folder. It then accepts a signed license file bound to
 * that code, and otherwise falls back to a seven-day trial kept in a user-protected file.
 * GetStatus and ImportLicense take one lock, so status reads, trial writes and license replacement
 * do not interleave within the process. The trial record holds first-run and last-seen times;
 * last-seen only moves forward, and a clock more than five minutes behind it pauses the trial
 * instead of restarting it. Files are written to a temporary name first and then swapped in, so a
 * write that fails partway leaves the target untouched. Test hooks can substitute the folder, the
 * clock and the public key.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace TalreRen.Licensing
{
    /// <summary>
    /// Outermost, fail-closed local licensing boundary for commands. It stores no
    /// secret on disk, never resets trial time, and verifies license signatures with
    /// an embedded public key. A deliberate attacker who can modify the binary remains
    /// outside the threat model; ordinary expired/corrupt states are blocked.
    /// </summary>
    public static class LicenseManager
    {
        /// <summary>
        /// Guards every public entry point and every test hook; GetStatusCore, the trial helpers
        /// and AtomicWrite assume the caller already holds it.
        /// </summary>
        private static readonly object s_sync = new object();
        /// <summary>
        /// Extra entropy passed to both DPAPI Protect and Unprotect; changing it makes every
        /// existing trial.bin unreadable, which GetStatusCore reports as an error rather than as a
        /// fresh trial.
        /// </summary>
        private static readonly byte[] s_entropy = Encoding.ASCII.GetBytes("TalreRen.trial.v1");
        /// <summary>
        /// Test overrides: a null root, a null clock or a false key flag means the production
        /// folder, the real UTC clock and the embedded key are used.
        /// </summary>
        private static string s_testRoot;
        private static DateTime? s_testNow;
        private static bool s_useTestPublicKey;
        private static RSAParameters s_testPublicKey;

        /// <summary>
        /// Not read-only: the first call creates trial.bin, and later calls rewrite it whenever the
        /// clock has advanced.
        /// </summary>
        public static LicenseStatus GetStatus()
        {
            lock (s_sync) { return GetStatusCore(); }
        }

        public static LicenseImportResult ImportLicense(string path)
        {
            lock (s_sync)
            {
                // Captured before anything changes, so every early failure reports the state the
                // caller had before the import.
                LicenseStatus before = GetStatusCore();
                try
                {
                    if (string.IsNullOrEmpty(path) || !File.Exists(path))
                        return new LicenseImportResult(false, LicenseText.Get("No license file was selected or the file does not exist.", "未选择许可证文件或文件不存在。"), before);
                    FileInfo info = new FileInfo(path);
                    // Size is checked from file metadata before any content is read, capping the
                    // input at 64 KiB.
                    if (info.Length > 65536L)
                        return new LicenseImportResult(false, LicenseText.Get("The license file is too large; import was cancelled.", "许可证文件过大，导入已取消。"), before);

                    string root = Root;
                    // The license must be bound to this code; this call may also create
                    // identity.json on first use.
                    string machine = MachineCodeProvider.GetMachineCode(root);
                    string text = File.ReadAllText(path, Encoding.ASCII);
                    LicenseFile.Payload payload;
                    string reason;
                    if (!LicenseFile.Verify(text, PublicKey, LicensePublicKey.KeyId, machine, out payload, out reason))
                        return new LicenseImportResult(false, LicenseText.Format("Import failed: {0}. The existing license was not changed.", "导入失败：{0}。已有许可证未被修改。", reason), before);

                    // Reached only after verification passes; the exact verified text replaces any
                    // previous license.
                    AtomicWrite(Path.Combine(root, "license.cfalic"), Encoding.ASCII.GetBytes(text));
                    // Recomputes status from disk, confirming that the saved file reads back and
                    // verifies under the same machine code and key.
                    LicenseStatus after = GetStatusCore();
                    if (!after.Licensed)
                        return new LicenseImportResult(false, LicenseText.Get("License verification failed after saving. Import it again or contact the author.", "许可证保存后复核失败，请重新导入或联系作者。"), after);
                    return new LicenseImportResult(true, LicenseText.Get("Perpetual license imported successfully. All features are unlocked; run your previous command again.", "永久许可证导入成功，全部功能已解锁。请重新执行刚才的命令。"), after);
                }
                catch (Exception ex)
                {
                    return new LicenseImportResult(false, LicenseText.Format("Import failed: {0}. The existing license was not changed.", "导入失败：{0}。已有许可证未被修改。", ex.Message), before);
                }
            }
        }

        /// <summary>
        /// Checks in a fixed order: machine identity, then the license file, then the trial. A
        /// failure at any step returns an error status instead of throwing.
        /// </summary>
        private static LicenseStatus GetStatusCore()
        {
            string root = Root;
            string machine;
            // Without a machine code, neither a license nor a trial can be checked, so the error
            // carries empty fields and -1 days.
            try { machine = MachineCodeProvider.GetMachineCode(root); }
            catch (Exception ex) { return new LicenseStatus(false, false, "error", LicenseText.Format("Failed to establish this computer's license identity: {0}", "无法建立本机授权身份：{0}", ex.Message), string.Empty, string.Empty, -1); }

            string licensePath = Path.Combine(root, "license.cfalic");
            // Any license problem, such as a bad signature, a wrong machine or an unreadable file,
            // falls through silently to the trial path, so a broken license does not hide a
            // running trial.
            if (File.Exists(licensePath))
            {
                try
                {
                    LicenseFile.Payload payload;
                    string reason;
                    if (LicenseFile.Verify(File.ReadAllText(licensePath, Encoding.ASCII), PublicKey,
                        LicensePublicKey.KeyId, machine, out payload, out reason))
                        return new LicenseStatus(true, true, "licensed", LicenseText.Get("Perpetual license is active; all features are available.", "永久许可证已激活，可继续使用全部功能。"), machine, string.Empty, -1);
                }
                catch { }
            }

            string trialPath = Path.Combine(root, "trial.bin");
            DateTime now = UtcNow;
            // A missing trial file starts a new trial at the current time and writes it
            // immediately.
            if (!File.Exists(trialPath))
            {
                try
                {
                    TrialState created = new TrialState { MachineCode = machine, FirstRunUtc = now, LastSeenUtc = now };
                    WriteTrial(trialPath, created);
                    return TrialStatus(created, now);
                }
                catch (Exception initializeException)
                {
                    return new LicenseStatus(false, false, "error", LicenseText.Format("Failed to initialize trial state: {0}", "无法初始化试用状态：{0}", initializeException.Message), machine, string.Empty, -1);
                }
            }

            TrialState trial;
            string readError;
            // A trial file that cannot be decrypted, belongs to another machine or is malformed
            // yields an error, and the file is left as it is.
            if (!TryReadTrial(trialPath, machine, out trial, out readError))
                return new LicenseStatus(false, false, "error", LicenseText.Format("Failed to read trial state: {0}. The trial will not be reset; import a perpetual license or contact the author.", "试用状态无法读取：{0}。不会自动重置试用；可导入永久许可证或联系作者。", readError), machine, string.Empty, -1);
            // Expiry is tested before rollback, so an ended trial always reports "expired" and is
            // never rewritten.
            if (now >= trial.FirstRunUtc.AddDays(7.0))
                return TrialStatus(trial, now);
            // For example, with last-seen at 12:00, a clock at 11:54 is before 11:55 and pauses
            // the trial, while 11:56 passes but leaves last-seen unchanged.
            if (now < trial.LastSeenUtc.AddMinutes(-5.0))
                return new LicenseStatus(false, false, "rollback", LicenseText.Get("A significant system clock rollback was detected and the trial is paused. Restore the correct time or import a perpetual license.", "检测到系统时间明显回拨，试用已暂停。恢复正确时间后可继续使用，或导入永久许可证。"), machine, LicenseFile.FormatUtc(trial.FirstRunUtc.AddDays(7.0)), RemainingDays(trial, now));

            // Last-seen is persisted only when time moves forward, which keeps the rollback
            // reference at the latest time ever observed.
            if (now > trial.LastSeenUtc)
            {
                trial.LastSeenUtc = now;
                try { WriteTrial(trialPath, trial); }
                catch (Exception ex) { return new LicenseStatus(false, false, "error", LicenseText.Format("Failed to save trial state: {0}", "无法保存试用状态：{0}", ex.Message), machine, LicenseFile.FormatUtc(trial.FirstRunUtc.AddDays(7.0)), RemainingDays(trial, now)); }
            }
            return TrialStatus(trial, now);
        }

        /// <summary>
        /// Builds an "expired" status with 0 days once seven days have passed since first run, and
        /// a "trial" status with the remaining days otherwise.
        /// </summary>
        private static LicenseStatus TrialStatus(TrialState trial, DateTime now)
        {
            DateTime end = trial.FirstRunUtc.AddDays(7.0);
            int days = RemainingDays(trial, now);
            if (now >= end)
                return new LicenseStatus(false, false, "expired", LicenseText.Format("The 7-day trial ended on {0}. Copy your machine code and contact the author for a perpetual license.", "7 天试用期已于 {0} 结束。请复制机器码并联系作者获取永久许可证。", LicenseFile.FormatUtc(end)), trial.MachineCode, LicenseFile.FormatUtc(end), 0);
            return new LicenseStatus(true, false, "trial", LicenseText.Format("{0} days remaining in the trial; expires {1}.", "试用期剩余 {0} 天，到期时间：{1}。", days, LicenseFile.FormatUtc(end)), trial.MachineCode, LicenseFile.FormatUtc(end), days);
        }

        /// <summary>
        /// Any positive remainder rounds up: 3.5 days left shows 4, one hour left shows 1, and zero
        /// or a negative remainder shows 0.
        /// </summary>
        private static int RemainingDays(TrialState trial, DateTime now)
        {
            double days = (trial.FirstRunUtc.AddDays(7.0) - now).TotalDays;
            return days <= 0 ? 0 : Math.Max(1, (int)Math.Ceiling(days));
        }

        private static void WriteTrial(string path, TrialState state)
        {
            // Four newline-terminated key=value lines; TryReadTrial accepts only this exact
            // layout.
            string content = "version=1" + "\nmachine_code=" + state.MachineCode +
                "\nfirst_run_utc=" + LicenseFile.FormatUtc(state.FirstRunUtc) +
                "\nlast_seen_utc=" + LicenseFile.FormatUtc(state.LastSeenUtc) + "\n";
            // CurrentUser scope means only the same Windows user account can decrypt the file;
            // under another account the read fails and the status becomes an error.
            byte[] protectedBytes = ProtectedData.Protect(Encoding.ASCII.GetBytes(content), s_entropy, DataProtectionScope.CurrentUser);
            AtomicWrite(path, protectedBytes);
        }

        private static bool TryReadTrial(string path, string expectedMachine, out TrialState state, out string error)
        {
            state = null; error = null;
            try
            {
                byte[] protectedBytes = File.ReadAllBytes(path);
                byte[] plain = ProtectedData.Unprotect(protectedBytes, s_entropy, DataProtectionScope.CurrentUser);
                string[] lines = Encoding.ASCII.GetString(plain).Split('\n');
                // Splitting four newline-terminated lines gives five parts with an empty last
                // part; an extra line, a missing final newline or a changed order is rejected.
                if (lines.Length != 5 || lines[0] != "version=1" || lines[4].Length != 0 ||
                    !lines[1].StartsWith("machine_code=", StringComparison.Ordinal) ||
                    !lines[2].StartsWith("first_run_utc=", StringComparison.Ordinal) ||
                    !lines[3].StartsWith("last_seen_utc=", StringComparison.Ordinal))
                { error = LicenseText.Get("Invalid trial file content", "文件内容不规范"); return false; }
                // 13 and 14 are the lengths of the "machine_code=" and the
                // "first_run_utc="/"last_seen_utc=" prefixes.
                string file = lines[1].Substring(13);
                if (file != expectedMachine)
                { error = LicenseText.Get("Machine identity mismatch", "机器身份不匹配"); return false; }
                DateTime first, last;
                if (!LicenseFile.TryParseUtc(lines[2].Substring(14), out first) ||
                    !LicenseFile.TryParseUtc(lines[3].Substring(14), out last))
                { error = LicenseText.Get("Invalid timestamp field", "时间字段无效"); return false; }
                // Allows last-seen up to five minutes before first run, matching the rollback
                // tolerance; anything earlier is treated as corrupt.
                if (last < first.AddMinutes(-5.0))
                { error = LicenseText.Get("Invalid timestamp order", "时间顺序无效"); return false; }
                state = new TrialState { MachineCode = file, FirstRunUtc = first, LastSeenUtc = last };
                return true;
            }
            catch (Exception ex) { error = ex.Message; return false; }
        }

        /// <summary>
        /// Resolves to the test root if one is set, else the APPDATA variable, else the
        /// ApplicationData special folder, each followed by the application and licensing
        /// subfolders.
        /// </summary>
        private static string Root
        {
            get
            {
                if (!string.IsNullOrEmpty(s_testRoot)) return s_testRoot;
                string appData = Environment.GetEnvironmentVariable("APPDATA");
                if (string.IsNullOrEmpty(appData))
                    appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return Path.Combine(Path.Combine(appData, "TalreRen"), "licensing");
            }
        }

        private static DateTime UtcNow
        {
            get { return s_testNow ?? DateTime.UtcNow; }
        }

        private static RSAParameters PublicKey
        {
            get { return s_useTestPublicKey ? s_testPublicKey : LicensePublicKey.Parameters; }
        }

        /// <summary>
        /// Creates the folder, writes a temp file with a per-call GUID suffix, then replaces the
        /// existing file or moves the temp into place; the finally block removes the temp only if
        /// the swap left it behind.
        /// </summary>
        private static void AtomicWrite(string path, byte[] bytes)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            string temp = path + ".tmp-" + Guid.NewGuid().ToString("N");
            File.WriteAllBytes(temp, bytes);
            try
            {
                if (File.Exists(path)) File.Replace(temp, path, null);
                else File.Move(temp, path);
            }
            finally { if (File.Exists(temp)) File.Delete(temp); }
        }

        /// <summary>Static hosted tests only; production paths and public key remain embedded.</summary>
        internal static void ConfigureForTests(string root, string nowUtc)
        { lock (s_sync) { s_testRoot = root; DateTime now; s_testNow = LicenseFile.TryParseUtc(nowUtc, out now) ? now : (DateTime?)null; } }
        /// <summary>
        /// Unlike ConfigureForTests, which silently falls back to the real clock, this throws on an
        /// unparseable timestamp.
        /// </summary>
        internal static void SetTestNowForTests(string nowUtc)
        { lock (s_sync) { DateTime now; if (!LicenseFile.TryParseUtc(nowUtc, out now)) throw new ArgumentException(LicenseText.Get("Invalid test timestamp", "无效测试时间")); s_testNow = now; } }
        /// <summary>
        /// The substitute key stays in effect for all verification until ResetForTests is called.
        /// </summary>
        internal static void SetTestPublicKeyForTests(byte[] modulus, byte[] exponent)
        { lock (s_sync) { s_testPublicKey = new RSAParameters { Modulus = modulus, Exponent = exponent }; s_useTestPublicKey = true; } }
        internal static void ResetForTests()
        { lock (s_sync) { s_testRoot = null; s_testNow = null; s_useTestPublicKey = false; s_testPublicKey = default(RSAParameters); } }

        /// <summary>
        /// Mutable: GetStatusCore advances LastSeenUtc in place and then writes the same instance
        /// back.
        /// </summary>
        private sealed class TrialState
        {
            internal string MachineCode;
            internal DateTime FirstRunUtc;
            internal DateTime LastSeenUtc;
        }
    }

    /// <summary>
    /// Holds the embedded verification key; KeyId is passed to LicenseFile.Verify together with the
    /// key.
    /// </summary>
    internal static class LicensePublicKey
    {
        internal const string KeyId = "CFA-2026-01";
        private const string ModulusBase64 = "qz+aE8Nf+U3Mtnl72Ar2Z5+gCl6fkzQQfLJ9gvqctzuuhYdTBIC9sw1M6q6ECMO4YNedtYP7bk7p+yPI+6U8NDUXx/2B8Al8fx/VC/a55hhwrDI/LzFSr35R/YeT4lNz5hctvudh1kkF15a8/TzP3FVps706ufIZuecOO5BcMcCWpbJIF1Za3y2VxZjhDfqxjccNQcwvpUVh+giSFOoUK2hutZe6vn5AcHuFsRWcV8OQyJSkG3kAJeNYONSJZjEqYgrhiItpUFnRdtxnFGudNQAyh7gTLoCy/eyjBtcmESDKdLsWhk1/2PXUNah9TxZpnxQrkESf0ZHvEcD/l3zKL+7rpwSNuwrTf2HOQJX6+IXczw4EhacIoMBGWAMRWgRFN1nG2WPSKoQCjZbHmEJXr4yair36hwVwvynulHRSzu0L1CstG06EhGCtYS7szGkTgjFSkQMSIsXdoDamhCBJc0ie1+zLwMBn4qIWf6yU/W46l1AdWXPzIhNPzFy/kfjB";
        /// <summary>
        /// Decodes new arrays on every access, so no caller can alter a shared copy of the key.
        /// </summary>
        internal static RSAParameters Parameters
        { get { return new RSAParameters { Modulus = Convert.FromBase64String(ModulusBase64), Exponent = Convert.FromBase64String("AQAB") }; } }
    }

    internal static class MachineCodeProvider
    {
        /// <summary>
        /// A valid cached code always wins; otherwise the code is derived from the registry
        /// MachineGuid, or from 32 random bytes when the GUID is absent. With the random source,
        /// the code stays stable only while identity.json survives, and a new code no longer
        /// matches the existing license or trial.
        /// </summary>
        internal static string GetMachineCode(string root)
        {
            // Must run first, because this class's AtomicWrite does not create the folder.
            Directory.CreateDirectory(root);
            string identityPath = Path.Combine(root, "identity.json");
            if (File.Exists(identityPath))
            {
                string cached = ReadCached(identityPath);
                // A missing, unreadable or invalid cached code is regenerated, and the new one
                // overwrites the file.
                if (LicenseFile.IsValidMachineCode(cached)) return cached;
            }
            string source;
            string raw = ReadMachineGuid();
            if (!string.IsNullOrEmpty(raw)) source = "machine_guid";
            else
            {
                source = "random_fallback";
                byte[] random = new byte[32];
                using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(random);
                raw = Convert.ToBase64String(random);
            }
            string code = MakeCode(raw);
            // Built by concatenation, which needs no escaping because the code holds only hex
            // digits, dashes and a fixed prefix; identity_source is written but never read back.
            string json = "{\"version\":1,\"machine_code\":\"" + code + "\",\"identity_source\":\"" + source + "\"}\n";
            AtomicWrite(identityPath, json);
            return code;
        }

        private static string ReadCached(string path)
        {
            try
            {
                string text = File.ReadAllText(path, Encoding.UTF8);
                // Takes the first quoted machine_code value and normalizes it before the validity
                // check.
                Match m = Regex.Match(text, "\\\"machine_code\\\"\\s*:\\s*\\\"([^\\\"]+)\\\"");
                return m.Success ? LicenseFile.NormalizeMachineCode(m.Groups[1].Value) : null;
            }
            catch { return null; }
        }

        private static string ReadMachineGuid()
        {
            try
            {
                // The 64-bit view makes a 32-bit process read the same MachineGuid as a 64-bit
                // one.
                using (var root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
                using (var key = root.OpenSubKey("SOFTWARE\\Microsoft\\Cryptography", false))
                {
                    object value = key == null ? null : key.GetValue("MachineGuid");
                    // Trimming and upper-casing make formatting differences in the stored value
                    // hash to the same code.
                    return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture).Trim().ToUpperInvariant();
                }
            }
            catch { return null; }
        }

        /// <summary>
        /// Hashes the identity with SHA-256 and keeps the first 16 bytes as 32 uppercase hex
        /// digits. These are split into four groups of eight after the prefix, giving a
        /// 40-character code; a hash starting AB 01 produces "CFA1-AB01…".
        /// </summary>
        private static string MakeCode(string identity)
        {
            byte[] hash;
            using (var sha = SHA256.Create()) hash = sha.ComputeHash(Encoding.ASCII.GetBytes(identity));
            StringBuilder b = new StringBuilder(32);
            for (int i = 0; i < 16; i++) b.Append(hash[i].ToString("X2", CultureInfo.InvariantCulture));
            string s = b.ToString();
            return "CFA1-" + s.Substring(0, 8) + "-" + s.Substring(8, 8) + "-" + s.Substring(16, 8) + "-" + s.Substring(24, 8);
        }

        /// <summary>
        /// Writes UTF-8 without a byte-order mark, then swaps the file into place the same way the
        /// byte-array version does.
        /// </summary>
        private static void AtomicWrite(string path, string content)
        {
            string temp = path + ".tmp-" + Guid.NewGuid().ToString("N");
            File.WriteAllText(temp, content, new UTF8Encoding(false));
            try
            {
                if (File.Exists(path)) File.Replace(temp, path, null);
                else File.Move(temp, path);
            }
            finally { if (File.Exists(temp)) File.Delete(temp); }
        }
    }
}
