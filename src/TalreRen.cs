/*
 * Registers forty-nine Rhino commands that all hand off to one static entry point, CfPlugin.Run.
 * RhinoCommon finds each public Command subclass in the plug-in assembly, creates one instance of
 * it, and calls RunCommand when the user enters that command's EnglishName. Each RunCommand here
 * ignores the document and run mode, passes only a string identical to its own EnglishName to
 * CfPlugin.Run, and returns that call's Result to Rhino unchanged. None of the classes has a
 * field, so that name string is the only link between a typed command and the behaviour behind it.
 */
using System;
using System.Runtime.InteropServices;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

namespace TalreRen
{
    /// <summary>
    /// Rhino tracks a command by the GUID in its Guid attribute rather than by its class name. This
    /// value must therefore stay fixed once in use and must differ from every other command's, and
    /// the same holds for each attribute below.
    /// </summary>
    [Guid("200BB3E8-0291-5975-83B1-1C7AB3A69466")]
    public class Command_CFXToolbar : Command { public override string EnglishName {get{return "CFXToolbar";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXToolbar"); } }

    /// <summary>
    /// EnglishName and the literal passed to Run are written separately. Renaming a command means
    /// changing both, otherwise Run receives a string that no longer matches what the user typed:
    /// typing CFXSettings would dispatch whatever older name was left in the call.
    /// </summary>
    [Guid("A82714A8-E805-5971-8D91-6A4799E47597")]
    public class Command_CFXSettings : Command { public override string EnglishName {get{return "CFXSettings";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSettings"); } }

    /// <summary>
    /// Neither doc nor mode is forwarded. Run therefore cannot learn from these arguments which
    /// document is active or whether the command was started from a script or a macro, and has to
    /// obtain that some other way.
    /// </summary>
    [Guid("C3CECD0B-7FD3-513E-95C3-4B5C2AB95BA6")]
    public class Command_CFXRegister : Command { public override string EnglishName {get{return "CFXRegister";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRegister"); } }

    /// <summary>
    /// Whatever Result Run returns, such as Success or Cancel, goes back to Rhino as is. No try
    /// block wraps the call, so any exception thrown by Run leaves RunCommand directly.
    /// </summary>
    [Guid("F20A4861-6B7F-5BE1-8441-FE69BA69836B")]
    public class Command_CFXLayerStd : Command { public override string EnglishName {get{return "CFXLayerStd";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXLayerStd"); } }

    /// <summary>
    /// To add a command, copy one of these lines with a fresh GUID and put the same new name in
    /// both places. The class must stay public and derive from Command for Rhino to find and
    /// register it.
    /// </summary>
    [Guid("C5257EA2-A13A-5C7F-B783-35E7E3A1E69A")]
    public class Command_CFXLayerLang : Command { public override string EnglishName {get{return "CFXLayerLang";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXLayerLang"); } }

    /// <summary>
    /// These classes hold no state, so running a command twice in a row carries nothing over
    /// between runs at this level. Any difference between repeated runs comes from what Run itself
    /// keeps.
    /// </summary>
    [Guid("C9DAA3FE-DC64-5991-ADC0-FEA6BA9B7FF8")]
    public class Command_CFXHelp : Command { public override string EnglishName {get{return "CFXHelp";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXHelp"); } }

    /// <summary>
    /// The Draw and Edit commands for each element reach the same static method and are told apart
    /// only by the string. A typo in either literal sends the command to whatever Run does with a
    /// name it does not recognise.
    /// </summary>
    [Guid("160E3422-6543-5591-80C8-4702589E9422")]
    public class Command_CFXAxisDraw : Command { public override string EnglishName {get{return "CFXAxisDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXAxisDraw"); } }

    [Guid("9EEF8DF1-5B20-5100-A59E-172DBAC692DD")]
    public class Command_CFXAxisEdit : Command { public override string EnglishName {get{return "CFXAxisEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXAxisEdit"); } }

    [Guid("4C9E50EA-060F-588C-823C-282B7D4263B8")]
    public class Command_CFXWallDraw : Command { public override string EnglishName {get{return "CFXWallDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWallDraw"); } }

    /// <summary>
    /// The name is passed exactly as written, letter case included. Keeping the literal identical
    /// to EnglishName means dispatch does not depend on whether Run compares names
    /// case-sensitively.
    /// </summary>
    [Guid("028424EB-DF60-5FA2-95A6-43DAFEBAB7C2")]
    public class Command_CFXWallFromGrid : Command { public override string EnglishName {get{return "CFXWallFromGrid";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWallFromGrid"); } }

    [Guid("D59016C6-5ED7-5646-A509-527AFE4B1A87")]
    public class Command_CFXWallEdit : Command { public override string EnglishName {get{return "CFXWallEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWallEdit"); } }

    [Guid("AF570507-F926-562D-A3EA-06CCFB1893B5")]
    public class Command_CFXWallOutline : Command { public override string EnglishName {get{return "CFXWallOutline";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWallOutline"); } }

    [Guid("C4307BE7-620F-5990-A911-90CB612ABC38")]
    public class Command_CFXWallJoin : Command { public override string EnglishName {get{return "CFXWallJoin";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWallJoin"); } }

    /// <summary>
    /// Rhino expects command names to be unique among loaded commands. Choosing a new EnglishName
    /// that another plug-in already uses can make the typed name reach a different command than
    /// this one.
    /// </summary>
    [Guid("73720BC8-9E23-52CD-83A2-22008E810B4E")]
    public class Command_CFXOpeningDraw : Command { public override string EnglishName {get{return "CFXOpeningDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXOpeningDraw"); } }

    [Guid("671CB792-EFE2-558B-9DB7-CBCBDEF3D891")]
    public class Command_CFXColumnDraw : Command { public override string EnglishName {get{return "CFXColumnDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXColumnDraw"); } }

    [Guid("E53C02AB-CC55-50B4-8DFB-83B79B020D3C")]
    public class Command_CFXColumnEdit : Command { public override string EnglishName {get{return "CFXColumnEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXColumnEdit"); } }

    [Guid("ED48FB26-A06C-57FE-BD09-BCE7A7954F8F")]
    public class Command_CFXBeamDraw : Command { public override string EnglishName {get{return "CFXBeamDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXBeamDraw"); } }

    [Guid("115C085D-C94C-5A96-B281-0508B7531B89")]
    public class Command_CFXBeamEdit : Command { public override string EnglishName {get{return "CFXBeamEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXBeamEdit"); } }

    [Guid("39D06A69-F5F2-5D50-AF3E-70DFC4297ECA")]
    public class Command_CFXSlabDraw : Command { public override string EnglishName {get{return "CFXSlabDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSlabDraw"); } }

    [Guid("99A19112-6387-53C8-9039-601B5FF05647")]
    public class Command_CFXSlabEdit : Command { public override string EnglishName {get{return "CFXSlabEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSlabEdit"); } }

    [Guid("18BFF1F5-FB77-5519-910B-0C83C226D864")]
    public class Command_CFXRoofDraw : Command { public override string EnglishName {get{return "CFXRoofDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRoofDraw"); } }

    [Guid("F3E725A5-68AA-5395-9D06-1CF8AD014CBD")]
    public class Command_CFXRoofEdit : Command { public override string EnglishName {get{return "CFXRoofEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRoofEdit"); } }

    [Guid("49891AFA-EBF1-5266-8057-5FB8B5947F3B")]
    public class Command_CFXRailingDraw : Command { public override string EnglishName {get{return "CFXRailingDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRailingDraw"); } }

    [Guid("2517DF5B-D865-5806-98BF-D9083A4D0C13")]
    public class Command_CFXRailingEdit : Command { public override string EnglishName {get{return "CFXRailingEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRailingEdit"); } }

    [Guid("922A6CC9-A9F8-596B-B5D9-16EEF11C8450")]
    public class Command_CFXStairDraw : Command { public override string EnglishName {get{return "CFXStairDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXStairDraw"); } }

    [Guid("DBB7CF5E-7439-5BFD-A143-EAD8EC153E7A")]
    public class Command_CFXStairEdit : Command { public override string EnglishName {get{return "CFXStairEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXStairEdit"); } }

    [Guid("37D266E2-1CBF-5949-8FC9-86801FDC2132")]
    public class Command_CFXCurtainDraw : Command { public override string EnglishName {get{return "CFXCurtainDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXCurtainDraw"); } }

    [Guid("8ACF6371-0EF4-5352-AE7F-79AB849A2116")]
    public class Command_CFXCurtainEdit : Command { public override string EnglishName {get{return "CFXCurtainEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXCurtainEdit"); } }

    [Guid("C66CC9B7-E500-5A59-BA5F-405F5ABC055F")]
    public class Command_CFXDoorDraw : Command { public override string EnglishName {get{return "CFXDoorDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXDoorDraw"); } }

    [Guid("711A1A41-8E32-53E8-8B3D-8B347B19F4DD")]
    public class Command_CFXDoorEdit : Command { public override string EnglishName {get{return "CFXDoorEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXDoorEdit"); } }

    [Guid("A4F52413-FAB4-5A2F-9F7C-F271BAC2D749")]
    public class Command_CFXWindowDraw : Command { public override string EnglishName {get{return "CFXWindowDraw";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWindowDraw"); } }

    [Guid("58856A24-6F4E-5EB4-BF0A-4DA5A2FBA7C9")]
    public class Command_CFXWindowEdit : Command { public override string EnglishName {get{return "CFXWindowEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWindowEdit"); } }

    /// <summary>
    /// CFXDoorCurve and CFXWindowCurve are separate entries from the Draw commands, so each needs
    /// its own GUID and its own string. Reusing a Draw command's string here would make both
    /// entries do the same thing.
    /// </summary>
    [Guid("A3F5A54D-8823-5768-A88E-D8471ECC2E02")]
    public class Command_CFXDoorCurve : Command { public override string EnglishName {get{return "CFXDoorCurve";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXDoorCurve"); } }

    [Guid("197FFCE6-DBB2-57CF-8364-A67BF5865045")]
    public class Command_CFXWindowCurve : Command { public override string EnglishName {get{return "CFXWindowCurve";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXWindowCurve"); } }

    [Guid("69F86879-B746-5647-ABE1-77735FA8510A")]
    public class Command_CFXPrecisionWindow : Command { public override string EnglishName {get{return "CFXPrecisionWindow";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXPrecisionWindow"); } }

    [Guid("017C927B-D5F7-555F-BBCF-F3CC67F0FDB4")]
    public class Command_CFXSchedule : Command { public override string EnglishName {get{return "CFXSchedule";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSchedule"); } }

    [Guid("A82357D1-DE3E-5884-9491-3F81935338FC")]
    public class Command_CFXSpaceCreate : Command { public override string EnglishName {get{return "CFXSpaceCreate";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSpaceCreate"); } }

    [Guid("1EAADF18-9036-5908-AAB9-5FF3FA056753")]
    public class Command_CFXSection : Command { public override string EnglishName {get{return "CFXSection";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXSection"); } }

    /// <summary>
    /// Export goes through the same entry as the modelling commands. Run receives no file path or
    /// option from here, so any choice of output location must be made after dispatch.
    /// </summary>
    [Guid("EAA23BF4-5053-519D-B820-CC37EE20C5B7")]
    public class Command_CFXExportIFC : Command { public override string EnglishName {get{return "CFXExportIFC";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXExportIFC"); } }

    [Guid("E107562C-9287-5A36-B531-67CAF6F1FB45")]
    public class Command_CFXPaint : Command { public override string EnglishName {get{return "CFXPaint";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXPaint"); } }

    [Guid("C8542C7C-9505-51FF-969C-1DF20D799EED")]
    public class Command_CFXLayerMatch : Command { public override string EnglishName {get{return "CFXLayerMatch";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXLayerMatch"); } }

    [Guid("822E5266-2B54-59E6-A5CB-0867A3D98B92")]
    public class Command_CFXRefLine : Command { public override string EnglishName {get{return "CFXRefLine";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRefLine"); } }

    [Guid("A38197E8-A00C-52F2-AF81-814B9F935990")]
    public class Command_CFXMoveArray : Command { public override string EnglishName {get{return "CFXMoveArray";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXMoveArray"); } }

    [Guid("880F8A7A-778F-5F38-9D54-CC6EA2D7690F")]
    public class Command_CFXEdgeEdit : Command { public override string EnglishName {get{return "CFXEdgeEdit";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXEdgeEdit"); } }

    /// <summary>
    /// EnglishName is a get-only property returning a constant, so the name Rhino registers is
    /// fixed at compile time. It cannot vary per user or per session without editing the literal
    /// and rebuilding.
    /// </summary>
    [Guid("A3132DBA-CCBE-5816-BB9D-A35AEAFBFE1D")]
    public class Command_CFXLayerMgr : Command { public override string EnglishName {get{return "CFXLayerMgr";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXLayerMgr"); } }

    [Guid("CC21A82E-2E84-5640-B4B2-3861545C7766")]
    public class Command_CFXMaterialMgr : Command { public override string EnglishName {get{return "CFXMaterialMgr";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXMaterialMgr"); } }

    [Guid("4FEAE5D0-CAE8-5E0D-82D2-DDCEEE63D7E4")]
    public class Command_CFXInfo : Command { public override string EnglishName {get{return "CFXInfo";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXInfo"); } }

    [Guid("AAAF5D48-AEA9-5B9B-A501-2E67E74BD649")]
    public class Command_CFXRepair : Command { public override string EnglishName {get{return "CFXRepair";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXRepair"); } }

    /// <summary>
    /// The run mode is discarded here as in every other command, so Purge passes Run the same
    /// single argument whether started interactively or from a macro. Any confirmation step has to
    /// be decided inside Run.
    /// </summary>
    [Guid("770398DF-76BA-5423-87FB-79A43A25D1D2")]
    public class Command_CFXPurge : Command { public override string EnglishName {get{return "CFXPurge";} } protected override Result RunCommand(RhinoDoc doc, RunMode mode) { return CfPlugin.Run("CFXPurge"); } }
}
