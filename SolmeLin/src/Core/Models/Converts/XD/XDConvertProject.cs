/*
 * Translates an XDProject into the application's own project model. A static table maps each XD
 * instruction mnemonic to a remap object that names the target ladder unit type. Per-project
 * ValueConvertRemap objects map old address areas onto the target device's areas. The constructor
 * wraps every source ladder and function block and then builds the address remaps, so Remap,
 * TryRemap and the Is* tests work as soon as the object exists. Convert comes last: it creates or
 * picks the target diagrams and function blocks in the open project, and only then converts each
 * diagram.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Text.RegularExpressions;

using SolmeLin.Utility;
using SolmeLin.Device;
using SolmeLin.Global;
using SolmeLin.Utility.Files;
using SolmeLin.Utility.Files.XD;

namespace SolmeLin.Core.Models.Converts.XD
{
    /// <summary>
    /// Holds the source project, the target device, one converter per source ladder and function
    /// block, and the ordered address remaps. The diagram and function block converters are given
    /// this instance, so the shared remaps and tests can be reached from them.
    /// </summary>
    public class XDConvertProject
    {
        /// <summary>
        /// Keyed by the mnemonic exactly as it appears in an XD unit's InstName. InitializeRemap
        /// looks units up here and calls GetCount to size the entry for an operand. Several
        /// mnemonics share one target type: PMOV becomes BMOV, LSL becomes SHL, CML becomes NOT,
        /// and HSCR and HSCW both become MOV.
        /// </summary>
        public static readonly Dictionary<string, XDUnitRemap> UnitRemaps;
        /// <summary>
        /// Runs once, before the class is first used. Dictionary.Add throws on a repeated key, so
        /// adding any mnemonic twice makes the type initializer fail, and every later use of
        /// XDConvertProject then throws TypeInitializationException.
        /// </summary>
        static XDConvertProject()
        {
            UnitRemaps = new Dictionary<string, XDUnitRemap>();
            UnitRemaps.Add("LD", new XDUnitRemap("LD", LadderUnitModel.Types.LD));
            UnitRemaps.Add("LDI", new XDUnitRemap("LDI", LadderUnitModel.Types.LDI));
            UnitRemaps.Add("LDP", new XDUnitRemap("LDP", LadderUnitModel.Types.LDP));
            UnitRemaps.Add("LDF", new XDUnitRemap("LDF", LadderUnitModel.Types.LDF));
            UnitRemaps.Add("LDD", new XDUnitRemap("LDD", LadderUnitModel.Types.LDD));
            UnitRemaps.Add("LDDI", new XDUnitRemap("LDDI", LadderUnitModel.Types.LDDI));
            // AND and OR forms reuse the LD-family target types; the remap object keeps the XD
            // mnemonic, so the entries differ only by that name.
            UnitRemaps.Add("AND", new XDUnitRemap("AND", LadderUnitModel.Types.LD));
            UnitRemaps.Add("ANI", new XDUnitRemap("ANI", LadderUnitModel.Types.LDI));
            UnitRemaps.Add("ANDP", new XDUnitRemap("ANDP", LadderUnitModel.Types.LDP));
            UnitRemaps.Add("ANDF", new XDUnitRemap("ANDF", LadderUnitModel.Types.LDF));
            UnitRemaps.Add("ANDD", new XDUnitRemap("ANDD", LadderUnitModel.Types.LDD));
            UnitRemaps.Add("ANDDI", new XDUnitRemap("ANDDI", LadderUnitModel.Types.LDDI));
            UnitRemaps.Add("OR", new XDUnitRemap("OR", LadderUnitModel.Types.LD));
            UnitRemaps.Add("ORI", new XDUnitRemap("ORI", LadderUnitModel.Types.LDI));
            UnitRemaps.Add("ORP", new XDUnitRemap("ORP", LadderUnitModel.Types.LDP));
            UnitRemaps.Add("ORF", new XDUnitRemap("ORF", LadderUnitModel.Types.LDF));
            UnitRemaps.Add("ORD", new XDUnitRemap("ORD", LadderUnitModel.Types.LDD));
            UnitRemaps.Add("ORDI", new XDUnitRemap("ORDI", LadderUnitModel.Types.LDDI));

            // From here on some entries are subclasses of XDUnitRemap rather than the base class;
            // InitializeRemap calls GetCount on whichever object the key yields.
            UnitRemaps.Add("OUT", new XDOutRemap("OUT", LadderUnitModel.Types.OUT));
            UnitRemaps.Add("SET", new XDSetRstRemap("SET", LadderUnitModel.Types.SET));
            UnitRemaps.Add("RST", new XDSetRstRemap("RST", LadderUnitModel.Types.RST));
            UnitRemaps.Add("PLS", new XDUnitRemap("PLS", LadderUnitModel.Types.PLS));
            UnitRemaps.Add("PLF", new XDUnitRemap("PLF", LadderUnitModel.Types.PLF));
            UnitRemaps.Add("ALT", new XDUnitRemap("ALT", LadderUnitModel.Types.ALT));
            UnitRemaps.Add("CJ", new XDUnitRemap("CJ", LadderUnitModel.Types.CJ));
            UnitRemaps.Add("CALL", new XDUnitRemap("CALL", LadderUnitModel.Types.CALL));
            UnitRemaps.Add("STL", new XDSTLRemap("STL", LadderUnitModel.Types.STL));
            UnitRemaps.Add("STLE", new XDSTLRemap("STLE", LadderUnitModel.Types.STLE));
            UnitRemaps.Add("ST", new XDUnitRemap("ST", LadderUnitModel.Types.ST));
            UnitRemaps.Add("FOR", new XDUnitRemap("FOR", LadderUnitModel.Types.FOR));
            UnitRemaps.Add("NEXT", new XDUnitRemap("NEXT", LadderUnitModel.Types.NEXT));
            // Comparison contacts: word forms go to the CMP_*_Open types and D-prefixed forms to
            // DCMP_*_Open, with LD, AND and OR again sharing one target each.
            UnitRemaps.Add("LD=", new XDUnitRemap("LD=", LadderUnitModel.Types.CMP_E_Open));
            UnitRemaps.Add("LD<>", new XDUnitRemap("LD<>", LadderUnitModel.Types.CMP_NE_Open));
            UnitRemaps.Add("LD>=", new XDUnitRemap("LD>=", LadderUnitModel.Types.CMP_GE_Open));
            UnitRemaps.Add("LD<=", new XDUnitRemap("LD<=", LadderUnitModel.Types.CMP_LE_Open));
            UnitRemaps.Add("LD>", new XDUnitRemap("LD>", LadderUnitModel.Types.CMP_GT_Open));
            UnitRemaps.Add("LD<", new XDUnitRemap("LD<", LadderUnitModel.Types.CMP_LT_Open));
            UnitRemaps.Add("AND=", new XDUnitRemap("AND=", LadderUnitModel.Types.CMP_E_Open));
            UnitRemaps.Add("AND<>", new XDUnitRemap("AND<>", LadderUnitModel.Types.CMP_NE_Open));
            UnitRemaps.Add("AND>=", new XDUnitRemap("AND>=", LadderUnitModel.Types.CMP_GE_Open));
            UnitRemaps.Add("AND<=", new XDUnitRemap("AND<=", LadderUnitModel.Types.CMP_LE_Open));
            UnitRemaps.Add("AND>", new XDUnitRemap("AND>", LadderUnitModel.Types.CMP_GT_Open));
            UnitRemaps.Add("AND<", new XDUnitRemap("AND<", LadderUnitModel.Types.CMP_LT_Open));
            UnitRemaps.Add("OR=", new XDUnitRemap("OR=", LadderUnitModel.Types.CMP_E_Open));
            UnitRemaps.Add("OR<>", new XDUnitRemap("OR<>", LadderUnitModel.Types.CMP_NE_Open));
            UnitRemaps.Add("OR>=", new XDUnitRemap("OR>=", LadderUnitModel.Types.CMP_GE_Open));
            UnitRemaps.Add("OR<=", new XDUnitRemap("OR<=", LadderUnitModel.Types.CMP_LE_Open));
            UnitRemaps.Add("OR>", new XDUnitRemap("OR>", LadderUnitModel.Types.CMP_GT_Open));
            UnitRemaps.Add("OR<", new XDUnitRemap("OR<", LadderUnitModel.Types.CMP_LT_Open));
            UnitRemaps.Add("DLD=", new XDUnitRemap("DLD=", LadderUnitModel.Types.DCMP_E_Open));
            UnitRemaps.Add("DLD<>", new XDUnitRemap("DLD<>", LadderUnitModel.Types.DCMP_NE_Open));
            UnitRemaps.Add("DLD>=", new XDUnitRemap("DLD>=", LadderUnitModel.Types.DCMP_GE_Open));
            UnitRemaps.Add("DLD<=", new XDUnitRemap("DLD<=", LadderUnitModel.Types.DCMP_LE_Open));
            UnitRemaps.Add("DLD>", new XDUnitRemap("DLD>", LadderUnitModel.Types.DCMP_GT_Open));
            UnitRemaps.Add("DLD<", new XDUnitRemap("DLD<", LadderUnitModel.Types.DCMP_LT_Open));
            UnitRemaps.Add("DAND=", new XDUnitRemap("DAND=", LadderUnitModel.Types.DCMP_E_Open));
            UnitRemaps.Add("DAND<>", new XDUnitRemap("DAND<>", LadderUnitModel.Types.DCMP_NE_Open));
            UnitRemaps.Add("DAND>=", new XDUnitRemap("DAND>=", LadderUnitModel.Types.DCMP_GE_Open));
            UnitRemaps.Add("DAND<=", new XDUnitRemap("DAND<=", LadderUnitModel.Types.DCMP_LE_Open));
            UnitRemaps.Add("DAND>", new XDUnitRemap("DAND>", LadderUnitModel.Types.DCMP_GT_Open));
            UnitRemaps.Add("DAND<", new XDUnitRemap("DAND<", LadderUnitModel.Types.DCMP_LT_Open));
            UnitRemaps.Add("DOR=", new XDUnitRemap("DOR=", LadderUnitModel.Types.DCMP_E_Open));
            UnitRemaps.Add("DOR<>", new XDUnitRemap("DOR<>", LadderUnitModel.Types.DCMP_NE_Open));
            UnitRemaps.Add("DOR>=", new XDUnitRemap("DOR>=", LadderUnitModel.Types.DCMP_GE_Open));
            UnitRemaps.Add("DOR<=", new XDUnitRemap("DOR<=", LadderUnitModel.Types.DCMP_LE_Open));
            UnitRemaps.Add("DOR>", new XDUnitRemap("DOR>", LadderUnitModel.Types.DCMP_GT_Open));
            UnitRemaps.Add("DOR<", new XDUnitRemap("DOR<", LadderUnitModel.Types.DCMP_LT_Open));

            UnitRemaps.Add("CMP", new XDUnitRemap("CMP", LadderUnitModel.Types.CMP));
            UnitRemaps.Add("DCMP", new XDUnitRemap("DCMP", LadderUnitModel.Types.DCMP));
            UnitRemaps.Add("ZCP", new XDUnitRemap("ZCP", LadderUnitModel.Types.ZCP));
            UnitRemaps.Add("DZCP", new XDUnitRemap("DZCP", LadderUnitModel.Types.DZCP));
            UnitRemaps.Add("MOV", new XDUnitRemap("MOV", LadderUnitModel.Types.MOV));
            UnitRemaps.Add("DMOV", new XDUnitRemap("DMOV", LadderUnitModel.Types.DMOV));
            UnitRemaps.Add("BMOV", new XDUnitRemap("BMOV", LadderUnitModel.Types.BMOV));
            UnitRemaps.Add("DBMOV", new XDUnitRemap("DBMOV", LadderUnitModel.Types.DBMOV));
            UnitRemaps.Add("PMOV", new XDUnitRemap("PMOV", LadderUnitModel.Types.BMOV));
            UnitRemaps.Add("FMOV", new XDUnitRemap("FMOV", LadderUnitModel.Types.FMOV));
            UnitRemaps.Add("DFMOV", new XDUnitRemap("DFMOV", LadderUnitModel.Types.DFMOV));
            UnitRemaps.Add("EMOV", new XDUnitRemap("EMOV", LadderUnitModel.Types.EMOV));
            // MSET and ZRST reach the SET and RST types through XDMSETRemap, not through the
            // XDSetRstRemap that SET and RST themselves use.
            UnitRemaps.Add("MSET", new XDMSETRemap("MSET", LadderUnitModel.Types.SET));
            UnitRemaps.Add("ZRST", new XDMSETRemap("ZRST", LadderUnitModel.Types.RST));
            UnitRemaps.Add("XCH", new XDUnitRemap("XCH", LadderUnitModel.Types.XCH));
            UnitRemaps.Add("DXCH", new XDUnitRemap("DXCH", LadderUnitModel.Types.DXCH));
            UnitRemaps.Add("ADD", new XDUnitRemap("ADD", LadderUnitModel.Types.ADD));
            UnitRemaps.Add("DADD", new XDUnitRemap("DADD", LadderUnitModel.Types.DADD));
            UnitRemaps.Add("SUB", new XDUnitRemap("SUB", LadderUnitModel.Types.SUB));
            UnitRemaps.Add("DSUB", new XDUnitRemap("DSUB", LadderUnitModel.Types.DSUB));
            UnitRemaps.Add("MUL", new XDUnitRemap("MUL", LadderUnitModel.Types.MUL));
            UnitRemaps.Add("DMUL", new XDUnitRemap("DMUL", LadderUnitModel.Types.DMUL));
            UnitRemaps.Add("DIV", new XDUnitRemap("DIV", LadderUnitModel.Types.DIV));
            UnitRemaps.Add("DDIV", new XDUnitRemap("DDIV", LadderUnitModel.Types.DDIV));
            UnitRemaps.Add("INC", new XDINCRemap("INC", LadderUnitModel.Types.INC));
            UnitRemaps.Add("DINC", new XDINCRemap("DINC", LadderUnitModel.Types.DINC));
            UnitRemaps.Add("DEC", new XDINCRemap("DEC", LadderUnitModel.Types.DEC));
            UnitRemaps.Add("DDEC", new XDINCRemap("DDEC", LadderUnitModel.Types.DDEC));
            UnitRemaps.Add("WAND", new XDUnitRemap("WAND", LadderUnitModel.Types.WAND));
            UnitRemaps.Add("DWAND", new XDUnitRemap("DWAND", LadderUnitModel.Types.DWAND));
            UnitRemaps.Add("WOR", new XDUnitRemap("WOR", LadderUnitModel.Types.WOR));
            UnitRemaps.Add("DWOR", new XDUnitRemap("DWOR", LadderUnitModel.Types.DWOR));
            UnitRemaps.Add("WXOR", new XDUnitRemap("WXOR", LadderUnitModel.Types.WXOR));
            UnitRemaps.Add("DWXOR", new XDUnitRemap("DWXOR", LadderUnitModel.Types.DWXOR));
            UnitRemaps.Add("CML", new XDUnitRemap("CML", LadderUnitModel.Types.NOT));
            UnitRemaps.Add("DCML", new XDUnitRemap("DCML", LadderUnitModel.Types.DNOT));
            UnitRemaps.Add("NEG", new XDUnitRemap("NEG", LadderUnitModel.Types.NEG));
            UnitRemaps.Add("DNEG", new XDUnitRemap("DNEG", LadderUnitModel.Types.DNEG));
            UnitRemaps.Add("SHL", new XDUnitRemap("SHL", LadderUnitModel.Types.SHL));
            UnitRemaps.Add("DSHL", new XDUnitRemap("DSHL", LadderUnitModel.Types.DSHL));
            UnitRemaps.Add("SHR", new XDUnitRemap("SHR", LadderUnitModel.Types.SHR));
            UnitRemaps.Add("DSHR", new XDUnitRemap("DSHR", LadderUnitModel.Types.DSHR));
            UnitRemaps.Add("LSL", new XDUnitRemap("LSL", LadderUnitModel.Types.SHL));
            UnitRemaps.Add("DLSL", new XDUnitRemap("DLSL", LadderUnitModel.Types.DSHL));
            UnitRemaps.Add("LSR", new XDUnitRemap("LSR", LadderUnitModel.Types.SHR));
            UnitRemaps.Add("DLSR", new XDUnitRemap("DLSR", LadderUnitModel.Types.DSHR));
            UnitRemaps.Add("ROL", new XDUnitRemap("ROL", LadderUnitModel.Types.ROL));
            UnitRemaps.Add("DROL", new XDUnitRemap("DROL", LadderUnitModel.Types.DROL));
            UnitRemaps.Add("ROR", new XDUnitRemap("ROR", LadderUnitModel.Types.ROR));
            UnitRemaps.Add("DROR", new XDUnitRemap("DROR", LadderUnitModel.Types.DROR));
            UnitRemaps.Add("SFTL", new XDUnitRemap("SFTL", LadderUnitModel.Types.SFTL));
            UnitRemaps.Add("SFTR", new XDUnitRemap("SFTR", LadderUnitModel.Types.SFTR));
            UnitRemaps.Add("WSFL", new XDUnitRemap("WSFL", LadderUnitModel.Types.WSFL));
            UnitRemaps.Add("WSFR", new XDUnitRemap("WSFR", LadderUnitModel.Types.WSFR));
            UnitRemaps.Add("WTD", new XDUnitRemap("WTD", LadderUnitModel.Types.WTD));
            UnitRemaps.Add("FLT", new XDUnitRemap("FLT", LadderUnitModel.Types.FLT));
            UnitRemaps.Add("DFLT", new XDUnitRemap("DFLT", LadderUnitModel.Types.DFLT));
            UnitRemaps.Add("INT", new XDUnitRemap("INT", LadderUnitModel.Types.INT));
            UnitRemaps.Add("DINT", new XDUnitRemap("DINT", LadderUnitModel.Types.DINT));
            UnitRemaps.Add("BIN", new XDUnitRemap("BIN", LadderUnitModel.Types.BIN));
            UnitRemaps.Add("DBIN", new XDUnitRemap("DBIN", LadderUnitModel.Types.DBIN));
            UnitRemaps.Add("BCD", new XDUnitRemap("BCD", LadderUnitModel.Types.BCD));
            UnitRemaps.Add("DBCD", new XDUnitRemap("DBCD", LadderUnitModel.Types.DBCD));
            UnitRemaps.Add("ASCI", new XDUnitRemap("ASCI", LadderUnitModel.Types.ASCII));
            UnitRemaps.Add("HEX", new XDUnitRemap("HEX", LadderUnitModel.Types.HEX));
            UnitRemaps.Add("DECO", new XDUnitRemap("DECO", LadderUnitModel.Types.DECO));
            // ENCO and ENCOL both end up as ENCOH.
            UnitRemaps.Add("ENCO", new XDUnitRemap("ENCO", LadderUnitModel.Types.ENCOH));
            UnitRemaps.Add("ENCOL", new XDUnitRemap("ENCOL", LadderUnitModel.Types.ENCOH));
            UnitRemaps.Add("GRY", new XDUnitRemap("GRY", LadderUnitModel.Types.GRY));
            UnitRemaps.Add("DGRY", new XDUnitRemap("DGRY", LadderUnitModel.Types.DGRY));
            UnitRemaps.Add("GBIN", new XDUnitRemap("GBIN", LadderUnitModel.Types.GBIN));
            UnitRemaps.Add("DGBIN", new XDUnitRemap("DGBIN", LadderUnitModel.Types.DGBIN));
            UnitRemaps.Add("ECMP", new XDUnitRemap("ECMP", LadderUnitModel.Types.ECMP));
            UnitRemaps.Add("EZCP", new XDUnitRemap("EZCP", LadderUnitModel.Types.EZCP));
            UnitRemaps.Add("EADD", new XDUnitRemap("EADD", LadderUnitModel.Types.EADD));
            UnitRemaps.Add("ESUB", new XDUnitRemap("ESUB", LadderUnitModel.Types.ESUB));
            UnitRemaps.Add("EMUL", new XDUnitRemap("EMUL", LadderUnitModel.Types.EMUL));
            UnitRemaps.Add("EDIV", new XDUnitRemap("EDIV", LadderUnitModel.Types.EDIV));
            UnitRemaps.Add("ESQR", new XDUnitRemap("ESQR", LadderUnitModel.Types.ESQR));
            UnitRemaps.Add("SIN", new XDUnitRemap("SIN", LadderUnitModel.Types.SIN));
            UnitRemaps.Add("COS", new XDUnitRemap("COS", LadderUnitModel.Types.COS));
            UnitRemaps.Add("TAN", new XDUnitRemap("TAN", LadderUnitModel.Types.TAN));
            UnitRemaps.Add("ASIN", new XDUnitRemap("ASIN", LadderUnitModel.Types.ASIN));
            UnitRemaps.Add("ACOS", new XDUnitRemap("ACOS", LadderUnitModel.Types.ACOS));
            UnitRemaps.Add("ATAN", new XDUnitRemap("ATAN", LadderUnitModel.Types.ATAN));
            UnitRemaps.Add("TRD", new XDUnitRemap("TRD", LadderUnitModel.Types.TRD));
            UnitRemaps.Add("TWR", new XDUnitRemap("TWR", LadderUnitModel.Types.TWR));
            UnitRemaps.Add("HSCR", new XDUnitRemap("HSCR", LadderUnitModel.Types.MOV));
            UnitRemaps.Add("HSCW", new XDUnitRemap("HSCW", LadderUnitModel.Types.MOV));
            // The pulse-output mnemonics fold onto fewer target types: PLSY, DPLSY and PLSF all
            // give PLSH, while DPLSF gives PLSB.
            UnitRemaps.Add("PLSY", new XDUnitRemap("PLSY", LadderUnitModel.Types.PLSH));
            UnitRemaps.Add("DPLSY", new XDUnitRemap("DPLSY", LadderUnitModel.Types.PLSH));
            UnitRemaps.Add("PLSF", new XDUnitRemap("PLSF", LadderUnitModel.Types.PLSH));
            UnitRemaps.Add("DPLSF", new XDUnitRemap("DPLSF", LadderUnitModel.Types.PLSB));
            UnitRemaps.Add("DPLSR", new XDDPLSRRemap("DPLSR", LadderUnitModel.Types.PLSA));
            UnitRemaps.Add("PLSNEXT", new XDUnitRemap("PLSNEXT", LadderUnitModel.Types.PNEXT));
            UnitRemaps.Add("DRVI", new XDDRVIRemap("DRVI", LadderUnitModel.Types.PLSR_H));
            UnitRemaps.Add("DRVA", new XDDRVIRemap("DRVA", LadderUnitModel.Types.PLSR_B));
            // STOP and PWM are built without a target type argument.
            UnitRemaps.Add("STOP", new XDSTOPRemap("STOP"));
            UnitRemaps.Add("PWM", new XDPWMRemap("PWM"));
            // Timers and counters: TMR gives TON; a counter becomes ECNT, or HCNT in the high-speed area.
            UnitRemaps.Add("TMR", new XDTMRRemap("TMR"));
            // CNT and DCNT share ECNT; InitializeRemap makes the 16-bit or 32-bit split per offset
            // instead.
            UnitRemaps.Add("CNT", new XDOutRemap("CNT", LadderUnitModel.Types.ECNT));
            UnitRemaps.Add("DCNT", new XDOutRemap("DCNT", LadderUnitModel.Types.ECNT));
            UnitRemaps.Add("CNT_AB", new XDOutRemap("CNT_AB", LadderUnitModel.Types.CTCNT));
            // Each of these eight mnemonics gets its own XDModbusRemap instance.
            foreach (string mb in new[] { "COLR", "INPR", "REGR", "INRR", "COLW", "REGW", "MCLW", "MGRW" })
                UnitRemaps.Add(mb, new XDModbusRemap(mb));
        }

        /// <summary>
        /// These formats are passed to TryRemap only by the Is* tests. TryRemap reads nothing from
        /// them but Type, so a Boolean format keeps T and C as they are, while Word and DoubleWord
        /// turn them into TV and CV.
        /// </summary>
        private static readonly ValueFormat Format_Y = new ValueFormat("Y", ValueModel.Types.Boolean, true, true, 0, new Regex[] { ValueModel.VerifyBitRegex4 }, null, null, null, null);
        private static readonly ValueFormat Format_TV16 = new ValueFormat("TV", ValueModel.Types.Word, true, true, 0, new Regex[] { ValueModel.VerifyWordRegex4 }, null, null, null, null);
        private static readonly ValueFormat Format_CV16 = new ValueFormat("CV", ValueModel.Types.Word, true, true, 0, new Regex[] { ValueModel.VerifyDoubleWordRegex3 }, null, null, null, null);
        private static readonly ValueFormat Format_CV32 = new ValueFormat("CV32", ValueModel.Types.DoubleWord, true, true, 0, new Regex[] { ValueModel.VerifyDoubleWordRegex3 }, null, null, null, null);

        /// <summary>
        /// Set once by the constructor; Remap looks operand names up in its Values table.
        /// </summary>
        private XDProject origin;
        public XDProject Origin { get { return origin; } }
        /// <summary>
        /// Starts as PLCDevice.MaxRangeDevice. GetSamRange reads its ranges while InitializeRemap
        /// runs in the constructor, so assigning TargetDevice later leaves the remaps already built
        /// unchanged.
        /// </summary>
        private PLCDevice targetdevice;
        public PLCDevice TargetDevice { get { return targetdevice; } set { targetdevice = value; } }

        /// <summary>
        /// Picks the target base name and target offset range for one old value area. bas stays
        /// null for any area with no case below, and for X, Y, AI and AO areas starting at 8192 or
        /// above. InitializeRemap skips such areas, so their values get no remap.
        /// </summary>
        protected void GetSamRange(XDValueRange vr, out string bas, out int start, out int end)
        {
            // These defaults make start and end 0 whenever no case matches.
            bas = null;
            start = 0;
            end = 0;
            switch (vr.E)
            {
                case Enum_XDValue.X:
                    {
                        bas = "X";
                        // X, Y, AI and AO split on where the old area starts. A start from 4096 to
                        // 8191 takes the device's extended range, and a start below 4096 takes the
                        // base range. For example, vr.Start 4100 gives EXRange.Start to
                        // EXRange.End here. Both the 12288 and the 8192 test leave bas null.
                        if (vr.Start >= 12288) bas = null;
                        else if (vr.Start >= 8192) bas = null;
                        else if (vr.Start >= 4096) { start = (int)targetdevice.EXRange.Start; end = (int)targetdevice.EXRange.End; }
                        else { start = (int)targetdevice.XRange.Start; end = (int)targetdevice.XRange.End; }
                        break;
                    }
                case Enum_XDValue.Y:
                    {
                        bas = "Y";
                        if (vr.Start >= 12288) bas = null;
                        else if (vr.Start >= 8192) bas = null;
                        else if (vr.Start >= 4096) { start = (int)targetdevice.EYRange.Start; end = (int)targetdevice.EYRange.End; }
                        else { start = (int)targetdevice.YRange.Start; end = (int)targetdevice.YRange.End; }
                        break;
                    }
                case Enum_XDValue.AI:
                    {
                        bas = "AI";
                        if (vr.Start >= 12288) bas = null;
                        else if (vr.Start >= 8192) bas = null;
                        else if (vr.Start >= 4096) { start = (int)targetdevice.EAIRange.Start; end = (int)targetdevice.EAIRange.End; }
                        else { start = (int)targetdevice.AIRange.Start; end = (int)targetdevice.AIRange.End; }
                        break;
                    }
                case Enum_XDValue.AO:
                    {
                        bas = "AO";
                        if (vr.Start >= 12288) bas = null;
                        else if (vr.Start >= 8192) bas = null;
                        else if (vr.Start >= 4096) { start = (int)targetdevice.EAORange.Start; end = (int)targetdevice.EAORange.End; }
                        else { start = (int)targetdevice.AORange.Start; end = (int)targetdevice.AORange.End; }
                        break;
                    }
                // The M area has fixed splits: M0 becomes M0 to M7487, M1 becomes M7488 to M7999,
                // and SM runs from M8000 to the end of the device's M range.
                case Enum_XDValue.M0:
                    {
                        bas = "M";
                        start = 0;
                        end = 7487;
                        break;
                    }
                case Enum_XDValue.M1:
                    {
                        bas = "M";
                        start = 7488;
                        end = 7999;
                        break;
                    }
                case Enum_XDValue.SM:
                    {
                        bas = "M";
                        start = 8000;
                        end = (int)targetdevice.MRange.End;
                        break;
                    }
                // S takes the device's whole S range, while S0 is fixed at 0 to 599.
                case Enum_XDValue.S:
                    {
                        bas = "S";
                        start = (int)targetdevice.SRange.Start;
                        end = (int)targetdevice.SRange.End;
                        break;
                    }
                case Enum_XDValue.S0:
                    {
                        bas = "S";
                        start = 0;
                        end = 599;
                        break;
                    }
                // Timer1ms starts at T600. HT has no case here; its size only widens the Timer1ms
                // remap in InitializeRemap.
                case Enum_XDValue.Timer1ms:
                    {
                        bas = "T";
                        start = 600;
                        end = (int)targetdevice.TRange.End;
                        break;
                    }
                // C0 and C1 are the fixed blocks C0 to C234 and C235 to C255. HC has no case here
                // and is folded into the C0 remap later.
                case Enum_XDValue.C0:
                    {
                        bas = "C";
                        start = 0;
                        end = 234;
                        break;
                    }
                case Enum_XDValue.C1:
                    {
                        bas = "C";
                        start = 235;
                        end = 255;
                        break;
                    }
                // Data registers: HR0 becomes D0 to D6999, HR1 and HR2 share D7000 to D7999, and
                // SR starts at D8000 and runs to the end of the device's D range.
                case Enum_XDValue.HR0:
                    {
                        bas = "D";
                        start = 0;
                        end = 6999;
                        break;
                    }
                case Enum_XDValue.HR1:
                case Enum_XDValue.HR2:
                    {
                        bas = "D";
                        start = 7000;
                        end = 7999;
                        break;
                    }
                case Enum_XDValue.SR:
                    {
                        bas = "D";
                        start = 8000;
                        end = (int)targetdevice.DRange.End;
                        break;
                    }
            }
        }

        /// <summary>
        /// One converter per source ladder and per source function block, in source order; Convert
        /// walks both lists in that same order.
        /// </summary>
        private List<XDConvertDiagram> diagrams;
        private List<XDConvertFuncBlock> funcblocks;
        /// <summary>
        /// Fills the converter lists first and then the remaps. The remaps are built against
        /// MaxRangeDevice, because targetdevice is set just before.
        /// </summary>
        public XDConvertProject(XDProject _origin)
        {
            origin = _origin;
            targetdevice = PLCDevice.MaxRangeDevice;

            diagrams = new List<XDConvertDiagram>();
            funcblocks = new List<XDConvertFuncBlock>();
            // remaps must exist before InitializeRemap runs, since that method only appends to it.
            remaps = new List<ValueConvertRemap>();

            foreach (var d in origin.Ladders)
            {
                diagrams.Add(new XDConvertDiagram(this, d));
            }
            foreach (var f in origin.FuncBlocks)
            {
                funcblocks.Add(new XDConvertFuncBlock(this, f));
            }
            InitializeRemap();
        }
        /// <summary>
        /// Both properties expose the live lists, not copies.
        /// </summary>
        public IList<XDConvertDiagram> Diagrams { get { return diagrams; } }
        public IList<XDConvertFuncBlock> FuncBlocks { get { return funcblocks; } }

        /// <summary>
        /// Ordered list of address remaps, filled once by InitializeRemap. Remap takes the first
        /// entry whose base and old range match, so list order settles any overlap.
        /// </summary>
        private List<ValueConvertRemap> remaps;
        public IList<ValueConvertRemap> Remaps { get { return remaps; } }
        /// <summary>
        /// Builds one ValueConvertRemap for each old value area that has items and a target base.
        /// It fills that remap with the offsets the source uses, then calls Arrange on it. The
        /// remap class follows the area: timer, low counter, high-speed counter, system, or plain.
        /// After the loop, the HC area's counters are added to the C0 remap.
        /// </summary>
        protected void InitializeRemap()
        {
            // HC and HT get no remap of their own, because GetSamRange gives them no base. Their
            // sizes widen the C0 and Timer1ms remaps below, and HC's items are added to the C0
            // remap at the end.
            var vi_CNT = origin.Interacts.FirstOrDefault(_vi => _vi.Parent.E == Enum_XDValue.HC);
            var vi_T1ms = origin.Interacts.FirstOrDefault(_vi => _vi.Parent.E == Enum_XDValue.HT);
            foreach (XDValueInteract vi in origin.Interacts)
            {
                // An area whose interact has no items gets no remap at all.
                if (vi.Items.Count() == 0)
                {
                    continue;
                }
                ValueConvertRemap vcr = null;
                string bas = null;
                int start = 0, end = 0;
                bool isLatch = false;
                GetSamRange(vi.Parent, out bas, out start, out end);
                if (bas == null) continue;
                if (vi.Parent.E == Enum_XDValue.Timer1ms)
                {
                    // The old end is stretched by the HT span, so one remap covers both areas. For
                    // example, an old range 0 to 99 plus an HT area 0 to 9 ends at 99 + 10 = 109.
                    // Without an HT area, nothing is added.
                    vcr = new ValueConvertRemapT(vi.Parent.Name, vi.Parent.Start, vi.Parent.End + (vi_T1ms != null ? vi_T1ms.Parent.End - vi_T1ms.Parent.Start + 1 : 0));
                }
                else if (vi.Parent.E == Enum_XDValue.C0)
                {
                    // Same widening for C0, using the HC span; the HC items themselves go in after
                    // the main loop through AddCV16H and AddCV32H.
                    vcr = new ValueConvertRemapC(vi.Parent.Name, vi.Parent.Start, vi.Parent.End + (vi_CNT != null ? vi_CNT.Parent.End - vi_CNT.Parent.Start + 1 : 0));
                }
                else if (vi.Parent.E == Enum_XDValue.C1)
                {
                    vcr = new ValueConvertRemapHC(vi.Parent.Name, vi.Parent.Start, vi.Parent.End);
                }
                else if (vi.Parent.E == Enum_XDValue.SM || vi.Parent.E == Enum_XDValue.SR || vi.Parent.E == Enum_XDValue.HR2)
                {
                    // System areas keep bas, start and end from GetSamRange, but take their
                    // offsets from the fixed tables below rather than from the items.
                    vcr = new ValueConvertRemapSys(vi.Parent.Name, vi.Parent.Start, vi.Parent.End, bas, start, end);
                }
                else
                {
                    vcr = new ValueConvertRemap(vi.Parent.Name, vi.Parent.Start, vi.Parent.End, bas, start, end);
                }
                remaps.Add(vcr);

                // isLatch is filled by every Add call but never read afterwards.
                foreach (XDValueInteractItem item in vi.Items.Values)
                {
                    if (vi.Parent.E == Enum_XDValue.Timer1ms)
                    {
                        var vcri = vcr as ValueConvertRemapT;
                        // sel defaults to 100. Each TMR unit on this item whose third argument is
                        // K100, K10 or K1 resets it, so the last such unit wins; any other third
                        // argument leaves sel as it was.
                        int sel = 100;
                        foreach (XDUnit u in item.Units)
                        {
                            if (u.InstName.StartsWith("TMR"))
                            {
                                switch (u.Args[2])
                                {
                                    case "K100":
                                        sel = 100;
                                        break;
                                    case "K10":
                                        sel = 10;
                                        break;
                                    case "K1":
                                        sel = 1;
                                        break;
                                }
                            }
                        }
                        // For example, a TMR unit with arguments T5, K50, K10 sets sel to 10, so
                        // the offset goes in through Add10ms.
                        switch (sel)
                        {
                            case 10:
                                vcri.Add10ms(item.Value.Ofs, out isLatch);
                                break;
                            case 1:
                                vcri.Add1ms(item.Value.Ofs, out isLatch);
                                break;
                            case 100:
                                vcri.Add100ms(item.Value.Ofs, out isLatch);
                                break;
                        }
                        continue;
                    }
                    else if (vi.Parent.E == Enum_XDValue.C0)
                    {
                        var vcri = vcr as ValueConvertRemapC;
                        foreach (XDUnit u in item.Units)
                        {
                            // The first unit whose name starts with CNT or DCNT decides. CNT_AB
                            // also starts with CNT and so counts as 16-bit here, and an item with
                            // neither adds nothing.
                            if (u.InstName.StartsWith("CNT"))
                            {
                                vcri.AddCV16(item.Value.Ofs, out isLatch);
                                break;
                            }
                            else if (u.InstName.StartsWith("DCNT"))
                            {
                                vcri.AddCV32(item.Value.Ofs, out isLatch);
                                break;
                            }
                        }
                        continue;
                    }
                    else if (vi.Parent.E == Enum_XDValue.C1)
                    {
                        var vcri = vcr as ValueConvertRemapHC;
                        foreach (XDUnit u in item.Units)
                        {
                            // In the high-speed block the match is exact: CNT goes to AddU, CNT_AB
                            // goes to AddAB, and any other name, DCNT included, adds nothing.
                            if (u.InstName.Equals("CNT"))
                            {
                                vcri.AddU(item.Value.Ofs, out isLatch);
                                break;
                            }
                            else if (u.InstName.Equals("CNT_AB"))
                            {
                                vcri.AddAB(item.Value.Ofs, out isLatch);
                                break;
                            }
                        }
                        continue;
                    }
                    else if (vi.Parent.E == Enum_XDValue.SM)
                    {
                        // The SM table does not depend on the item: each item adds the same fixed
                        // pairs, old offset first and target offset second, each with a count of
                        // 1.
                        vcr.Add(0, 8151, 1, out isLatch);
                        vcr.Add(1, 8152, 1, out isLatch);
                        vcr.Add(2, 8150, 1, out isLatch);
                        vcr.Add(11, 8158, 1, out isLatch);
                        vcr.Add(12, 8159, 1, out isLatch);
                        vcr.Add(13, 8160, 1, out isLatch);
                        vcr.Add(14, 8161, 1, out isLatch);
                        vcr.Add(20, 8171, 1, out isLatch);
                        vcr.Add(21, 8170, 1, out isLatch);
                        vcr.Add(22, 8169, 1, out isLatch);
                        vcr.Add(32, 8163, 1, out isLatch);
                        vcr.Add(34, 8164, 1, out isLatch);
                        vcr.Add(130, 8181, 1, out isLatch);
                        vcr.Add(140, 8182, 1, out isLatch);
                        vcr.Add(400, 8155, 1, out isLatch);
                        vcr.Add(410, 8173, 1, out isLatch);
                        // Ten groups, 20 offsets apart. For example, i = 2 maps 1040 to 8133, 1041
                        // to 8104, 1042 and 1043 both to 8120, and 1050 to 8088.
                        for (int i = 0; i < 10; i++)
                        {
                            vcr.Add(1000 + i * 20, 8131 + i, 1, out isLatch);
                            vcr.Add(1001 + i * 20, 8102 + i, 1, out isLatch);
                            vcr.Add(1002 + i * 20, 8118 + i, 1, out isLatch);
                            vcr.Add(1003 + i * 20, 8118 + i, 1, out isLatch);
                            vcr.Add(1010 + i * 20, 8086 + i, 1, out isLatch);
                        }
                    }
                    else if (vi.Parent.E == Enum_XDValue.SR)
                    {
                        // Fixed pairs as for SM, independent of the item, but some of these pairs
                        // use a count of 2.
                        vcr.Add(10, 8175, 1, out isLatch);
                        vcr.Add(12, 8177, 1, out isLatch);
                        vcr.Add(40, 8040, 1, out isLatch);
                        // For example, i = 1 maps 1020 to 8125 with count 1, 1022 and 1024 both to
                        // 8142 with count 2, and 1031 to 8109 with count 2.
                        for (int i = 0; i < 10; i++)
                        {
                            vcr.Add(1000 + 20 * i, 8124 + i, 1, out isLatch);
                            vcr.Add(1002 + 20 * i, 8140 + i * 2, 2, out isLatch);
                            vcr.Add(1004 + 20 * i, 8140 + i * 2, 2, out isLatch);
                            vcr.Add(1011 + 20 * i, 8108 + i, 2, out isLatch);
                        }
                    }
                    else
                    {
                        // In the plain case, every unit whose mnemonic is in UnitRemaps and has an
                        // argument equal to this value's name gives a count via GetCount for that
                        // argument position. The largest count wins, and it is never below 1.
                        int cnt = 1;
                        foreach (XDUnit u in item.Units)
                        {
                            XDUnitRemap remap = null;
                            if (UnitRemaps.TryGetValue(u.InstName, out remap))
                            {
                                // A name appearing in several argument positions of one unit is
                                // checked at each position.
                                for (int i = 0; i < u.Args.Count(); i++)
                                {
                                    if (u.Args[i].Equals(item.Value.Name))
                                    {
                                        cnt = Math.Max(cnt, remap.GetCount(this, u, i));
                                    }
                                }
                            }
                        }
                        // Old and new offsets are passed equal; the base and range set at
                        // construction do the moving, and cnt is the width.
                        vcr.Add(item.Value.Ofs, item.Value.Ofs, cnt, out isLatch);
                    }
                }
                // Arrange runs once per remap, after all of that remap's entries are in.
                vcr.Arrange();
            }
            // Only the first C0-type remap receives the HC counters. The split between AddCV16H
            // and AddCV32H follows the same first-match rule used for the C0 items.
            var r_CNT = remaps.FirstOrDefault(rp => rp is ValueConvertRemapC) as ValueConvertRemapC;
            // Skipped when the source has no HC area, or when no C0 remap was built because C0 had
            // no items.
            if (r_CNT != null && vi_CNT != null)
            {
                foreach (XDValueInteractItem item in vi_CNT.Items.Values)
                {
                    bool isLatch = false;
                    foreach (XDUnit u in item.Units)
                    {
                        if (u.InstName.StartsWith("CNT"))
                        {
                            r_CNT.AddCV16H(item.Value.Ofs, out isLatch);
                            break;
                        }
                        else if (u.InstName.StartsWith("DCNT"))
                        {
                            r_CNT.AddCV32H(item.Value.Ofs, out isLatch);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True when the letters before the first digit are T or TV. Format_TV16 is not Boolean, so
        /// TryRemap turns T into TV. For example, "T5" and "TV5" pass and "D5" fails. The number
        /// itself is not checked.
        /// </summary>
        public bool IsTimer(string var)
        {
            string bas;
            int ofs;
            string suffix;
            if (!TryRemap(var, Format_TV16, out bas, out ofs, out suffix)) { return false; }
            if (!bas.Equals("TV")) { return false; }
            return true;
        }
        /// <summary>
        /// Same test for counters: "C12" and "CV12" pass, because the Word format makes TryRemap
        /// turn C into CV.
        /// </summary>
        public bool IsCounter(string var)
        {
            string bas;
            int ofs;
            string suffix;
            if (!TryRemap(var, Format_CV16, out bas, out ofs, out suffix)) { return false; }
            if (!bas.Equals("CV")) { return false; }
            return true;
        }
        /// <summary>
        /// A C name in the high-speed counter area (C1, C600 to C634).
        /// </summary>
        public bool IsHighCounter(string var)
        {
            string bas;
            int ofs;
            string suffix;
            // Beyond the CV base, the offset must fall in the area that XDValueRange.Find reports
            // as C1. A null from Find makes the comparison false.
            if (!TryRemap(var, Format_CV32, out bas, out ofs, out suffix)) { return false; }
            if (!bas.Equals("CV")) { return false; }
            return XDValueRange.Find("C", ofs)?.E == Enum_XDValue.C1;
        }
        /// <summary>
        /// True for any name whose base is Y, whatever its number; Format_Y is Boolean, so TryRemap
        /// leaves the base alone.
        /// </summary>
        public bool IsPulse(string var)
        {
            string bas;
            int ofs;
            string suffix;
            if (!TryRemap(var, Format_Y, out bas, out ofs, out suffix)) { return false; }
            if (!bas.Equals("Y")) { return false; }
            return true;
        }
        /// <summary>
        /// The format is not used. A K or H constant passes through; any other value must exist in
        /// the old project. The first remap whose base and old range contain its offset, and which
        /// gives a non-null result, decides the new name. Otherwise the result is "???".
        /// </summary>
        public string Remap(string var, ValueFormat fmt)
        {
            // Lookup uses the exact name in origin.Values. A constant not found there, such as
            // "K10" or "H-1F", returns unchanged, while an unknown name such as "Q1" gives "???".
            XDValue vsrc = null;
            if (!origin.Values.TryGetValue(var, out vsrc))
            {
                return Regex.IsMatch(var, @"^[KH]-?[0-9A-F.]+$") ? var : "???";
            }
            // Remaps are scanned in list order; a matching remap that returns null lets later
            // remaps try the same offset.
            foreach (var r in remaps)
            {
                if (r.OldBase.Equals(vsrc.Bas) && vsrc.Ofs >= r.OldStart && vsrc.Ofs <= r.OldEnd)
                {
                    string nw = r.Remap(vsrc.Ofs);
                    if (nw != null) { return nw; }
                }
            }
            return "???";
        }
        /// <summary>
        /// Splits a name into base, offset and suffix. The base is everything before the first
        /// digit, the offset is the digit run that follows, and the suffix is the rest. For
        /// example, "D100.5" gives D, 100 and ".5". Returns false only for an empty name or one
        /// with no digit; any base is accepted. A null var throws on the Length check.
        /// </summary>
        public bool TryRemap(string var, ValueFormat fmt, out string bas, out int ofs, out string sfx)
        {
            bas = "NULL";
            ofs = 0;
            sfx = string.Empty;
            if (var.Length == 0) { return false; }
            int pnum = 0;
            int pnum2 = 0;
            while (pnum < var.Length && (var[pnum] < '0' || var[pnum] > '9')) { ++pnum; }
            if (pnum >= var.Length) { return false; }
            pnum2 = pnum;
            while (pnum2 < var.Length && (var[pnum2] >= '0' && var[pnum2] <= '9')) { ++pnum2; }
            bas = var.Substring(0, pnum);
            // TryParse leaves ofs at 0 if the digit run overflows. For X and Y the same digits are
            // parsed again in base 8, so "X17" gives 15; there a digit 8 or 9, or an overflow,
            // makes Convert.ToInt32 throw instead of returning false.
            int.TryParse(var.Substring(pnum, pnum2 - pnum), out ofs);
            // X and Y are numbered in octal, as XDProject reads them.
            if (bas == "X" || bas == "Y") ofs = System.Convert.ToInt32(var.Substring(pnum, pnum2 - pnum), 8);
            if (pnum2 < var.Length)
            {
                sfx = var.Substring(pnum2);
            }
            // P becomes K. C and T become CV and TV unless the format is Boolean, so with Format_Y
            // a name like "T5" keeps base T.
            switch (bas)
            {
                case "P":
                    bas = "K";
                    break;
                case "C":
                    if (fmt.Type != ValueModel.Types.Boolean)
                    {
                        bas = "CV";
                    }
                    break;
                case "T":
                    if (fmt.Type != ValueModel.Types.Boolean)
                    {
                        bas = "TV";
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// Wraps any XD unit as an ET unit. The argument list is the mnemonic followed by the
        /// original arguments; for example, MOV with K1 and D0 is parsed as MOV, K1, D0. The unit
        /// goes in the last column of the ladder width, at row y. Inside this method the origin
        /// parameter hides the field of the same name.
        /// </summary>
        public LadderUnitModel ConvertA(XDUnit origin, LadderNetworkModel parent, int x, int y)
        {
            var nu = LadderUnitModel.Create(parent, LadderUnitModel.Types.ET);
            string[] args = new string[origin.Args.Count() + 1];
            args[0] = origin.InstName;
            for (int i = 0; i < origin.Args.Count(); i++)
            {
                args[i + 1] = origin.Args[i];
            }
            nu.X = GlobalSetting.LadderXCapacity - 1;
            nu.Y = y;
            nu.Parse(args, false, true);
            return nu;
        }
        /// <summary>
        /// Needs the application's open project to be a ProjectModel, since the cast throws
        /// otherwise.
        /// </summary>
        public void Convert()
        {
            ProjectModel prj = (ProjectModel)SolmeLin.Utility.App.IFParent.Project;
            // Raises the global ladder width to at least 12 columns before any diagram is built;
            // the change is not undone afterwards.
            if (GlobalSetting.LadderXCapacity < 12) { GlobalSetting.LadderXCapacity = 12; }
            foreach (var d in diagrams)
            {
                var od = d.Origin;
                // A diagram named Main with both INTID and SBRID negative is converted into the
                // project's existing main diagram. Every other diagram gets a new
                // LadderDiagramModel, added to the project's diagram list.
                if (od.Name.Equals("Main") && od.INTID < 0 && od.SBRID < 0)
                {
                    d.Target = prj.MainDiagram;
                }
                else
                {
                    var t = new LadderDiagramModel(prj, od.Name, false);
                    prj.Diagrams.Add(t);
                    d.Target = t;
                }
            }
            foreach (var fb in funcblocks)
            {
                var ofb = fb.Origin;
                // Each block is created from its source name and code and added to the project
                // before any diagram is converted.
                var t = new FuncBlockModel(prj, ofb.Name, ofb.Code, false);
                fb.Target = t;
                prj.FuncBlocks.Add(t);
            }
            // Diagrams are converted only after every diagram and function block has its Target,
            // so any conversion that refers to another target finds it already assigned.
            foreach (var d in diagrams)
            {
                d.Convert();
            }
        }
    }
}
