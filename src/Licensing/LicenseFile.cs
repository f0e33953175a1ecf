/*
 * Checks licence files, which are fixed ASCII lines ending in a Base64 RSA signature over
 * everything before that line, against a given public key, key id and machine code. LicenseText
 * picks English or Chinese text from the current UI language. The two sealed classes carry a
 * status and an import outcome to callers such as Run and Register. The first check that fails
 * sets the localized reason; a payload comes back only when every check and the signature pass.
 */
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace TalreRen.Licensing;

public static class LicenseText
{
    /// <summary>
    /// Any Chinese UI culture gives the two-letter name "zh", so all of them get the Chinese text.
    /// </summary>
    public static string Get(string en, string zh) { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? zh : en; }
    public static string Format(string en, string zh, params object[] args) { return string.Format(CultureInfo.CurrentCulture, Get(en, zh), args); }
}

public sealed class LicenseStatus
{
    public LicenseStatus(bool allowed, bool licensed, string state, string message, string machineCode, string trialEndsUtc, int remainingDays)
    { Allowed = allowed; Licensed = licensed; State = state; Message = message; MachineCode = machineCode; TrialEndsUtc = trialEndsUtc; RemainingDays = remainingDays; }
    public bool Allowed { get; } public bool Licensed { get; } public string State { get; } public string Message { get; } public string MachineCode { get; } public string TrialEndsUtc { get; } public int RemainingDays { get; }
}

public sealed class LicenseImportResult
{
    public LicenseImportResult(bool success, string message, LicenseStatus status) { Success = success; Message = message; Status = status; }
    public bool Success { get; } public string Message { get; } public LicenseStatus Status { get; }
}

/// <summary>A licence is ASCII lines like the trial file: version, key_id, machine_code, issued_utc, then
/// signature=Base64 of the RSA PKCS#1 SHA-256 signature of all the lines before it.</summary>
internal static class LicenseFile
{
    /// <summary>
    /// A fixed 24-hour form with a literal T and a trailing literal Z; a text with fractions or an
    /// offset fails to parse.
    /// </summary>
    private const string UtcFormat = "yyyy-MM-dd'T'HH:mm:ss'Z'";
    private static readonly string[] s_fields = { "version=", "key_id=", "machine_code=", "issued_utc=", "signature=" };

    internal sealed class Payload { internal string KeyId, MachineCode; internal DateTime IssuedUtc; }

    internal static string FormatUtc(DateTime utc) { return utc.ToString(UtcFormat, CultureInfo.InvariantCulture); }
    internal static bool TryParseUtc(string text, out DateTime utc)
    { return DateTime.TryParseExact(text, UtcFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out utc); }
    internal static string NormalizeMachineCode(string code) { return code == null ? null : code.Trim().ToUpperInvariant(); }
    /// <summary>
    /// Needs "CFA1" and then four groups of eight uppercase hex digits, each after a dash;
    /// lowercase fails, so codes are normalized before this check.
    /// </summary>
    internal static bool IsValidMachineCode(string code) { return code != null && Regex.IsMatch(code, "^CFA1(-[0-9A-F]{8}){4}$"); }

    internal static bool Verify(string text, RSAParameters key, string keyId, string machine, out Payload payload, out string reason)
    {
        payload = null; reason = null;
        // Splits on '\n' only, so a file with CRLF endings keeps '\r' on each value and fails the
        // format or version check.
        string[] lines = (text ?? "").Split('\n');
        string[] v = new string[5];
        // Each line must start with its own field name in this exact order; a line with the wrong
        // prefix leaves its slot null.
        for (int i = 0; i < 5 && i < lines.Length; i++)
            if (lines[i].StartsWith(s_fields[i], StringComparison.Ordinal)) v[i] = lines[i].Substring(s_fields[i].Length);
        DateTime issued;
        // A file needs exactly five lines, each ending in '\n', so the sixth split part is empty;
        // all fields must be present and the version must be "1".
        if (lines.Length != 6 || lines[5].Length != 0 || Array.IndexOf(v, null) >= 0 || v[0] != "1")
            reason = LicenseText.Get("the file is not a license in the expected format", "文件不是规范格式的许可证");
        else if (v[1] != keyId) reason = LicenseText.Get("the license was signed with an unknown key", "许可证由未知密钥签发");
        else if (NormalizeMachineCode(v[2]) != machine) reason = LicenseText.Get("the license is for another computer", "许可证属于其他计算机");
        else if (!TryParseUtc(v[3], out issued)) reason = LicenseText.Get("the issue time is invalid", "签发时间无效");
        else
        {
            // The signed bytes are all the text through the newline after issued_utc: the total
            // length minus the signature line and its '\n'. For example, a 200-character text with
            // a 60-character signature line signs its first 139 characters.
            byte[] signed = Encoding.ASCII.GetBytes(text.Substring(0, text.Length - lines[4].Length - 1));
            try
            {
                using (RSA rsa = RSA.Create())
                {
                    rsa.ImportParameters(key);
                    // FromBase64String throws FormatException for bad Base64, which the catch
                    // turns into the same invalid-signature reason.
                    if (rsa.VerifyData(signed, Convert.FromBase64String(v[4]), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
                    { payload = new Payload { KeyId = v[1], MachineCode = v[2], IssuedUtc = issued }; return true; }
                }
            }
            catch (FormatException) { }
            reason = LicenseText.Get("the signature is not valid", "签名无效");
        }
        return false;
    }
}
