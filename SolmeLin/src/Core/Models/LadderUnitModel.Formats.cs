using System;
using System.Collections.Generic;
using System.Linq;

namespace SolmeLin.Core.Models
{
    public partial class LadderUnitModel
    {
        #region 指令格式表
        /// <summary>
        /// 各指令的格式，以(int)Types为下标
        /// </summary>
        public static readonly LadderUnitFormat[] Formats;

        /// <summary>
        /// 指令名（不区分大小写）到指令类型
        /// </summary>
        public static readonly IReadOnlyDictionary<string, Types> TypeOfNames;

        /// <summary>
        /// Builds Formats so that Formats[(int)t] describes type t. F must therefore be called in
        /// ascending enum value. Any exception here surfaces as a TypeInitializationException on
        /// first use of LadderUnitModel, so an ordering mistake shows up at startup.
        /// </summary>
        static LadderUnitModel()
        {
            // Short local names so each table row fits on one line; they are the same enum values.
            const Outlines BIT = Outlines.BIT, CMP = Outlines.COMPARE, CVT = Outlines.CONVERT, LGC = Outlines.LOGIC,
                MOV = Outlines.MOVE, FLT = Outlines.FLOAT, INT = Outlines.INTEGER, TMR = Outlines.TIMER, CNT = Outlines.COUNTER,
                PRG = Outlines.PROGRAM, SFT = Outlines.SHIFT, ITR = Outlines.INTINDIRECT, RTC = Outlines.REALTIME,
                COM = Outlines.COMMUNICATION, PLS = Outlines.PULSE, HSC = Outlines.HIGHCOUNT, AUX = Outlines.AUXILIAR,
                PID = Outlines.PID, STR = Outlines.STRING;
            const Shapes CT = Shapes.Contact, CL = Shapes.VerticalLineWithArch, BX = Shapes.HorizontalLineWithWord,
                VL = Shapes.VerticalLine, HL = Shapes.EmptyUnit;
            var list = new List<LadderUnitFormat>();
            // F(type, name, outline, shape, operands). Numbers below t that no call supplies
            // become unused formats with an empty name, AUX and EmptyUnit, so the array index
            // still equals the enum value.
            Action<Types, string, Outlines, Shapes, string> F = (t, n, o, s, a) =>
            {
                // 没有指令的编号：不用的格式
                while (list.Count < (int)t) list.Add(new LadderUnitFormat((Types)list.Count, string.Empty, AUX, HL, ""));
                // Reached when t is below list.Count, that is, a type is listed twice or after a
                // larger one; padding can only fill forward.
                if ((int)t != list.Count) throw new InvalidOperationException("Formats out of order at " + t);
                list.Add(new LadderUnitFormat(t, n, o, s, a));
            };
            // 位指令
            F(Types.LD, "LD", BIT, CT, "S:B");
            F(Types.LDI, "LDI", BIT, CT, "S:B");
            // The name is the text used by TypeOfNames and Parse, not the enum member name: LDD is
            // written and parsed as LDIM.
            F(Types.LDD, "LDIM", BIT, CT, "S:B");
            F(Types.LDDI, "LDIIM", BIT, CT, "S:B");
            F(Types.LDP, "LDP", BIT, CT, "S:B");
            F(Types.LDF, "LDF", BIT, CT, "S:B");
            F(Types.WON, "WON", BIT, CT, "S:B");
            F(Types.WOFF, "WOFF", BIT, CT, "S:B");
            F(Types.WUE, "WUE", BIT, CT, "S:B");
            F(Types.WDE, "WDE", BIT, CT, "S:B");
            F(Types.BLD, "BLD", BIT, CT, "S:W n:W");
            F(Types.MEP, "MEP", BIT, VL, "");
            F(Types.MEF, "MEF", BIT, VL, "");
            F(Types.INV, "INV", BIT, VL, "");
            F(Types.OUT, "OUT", BIT, CL, "D:b");
            F(Types.ORB_LD, "OUTIM", BIT, CL, "D:Y");
            F(Types.SET, "SET", BIT, CL, "D:b n:W");
            F(Types.SETI, "SETIM", BIT, CL, "D:Y n:W");
            F(Types.RST, "RST", BIT, CL, "D:R n:W");
            F(Types.RSTI, "RSTIM", BIT, CL, "D:Y n:W");
            F(Types.ALT, "ALT", BIT, CL, "D:b");
            F(Types.PLS, "PLS", BIT, CL, "D:b");
            F(Types.PLF, "PLF", BIT, CL, "D:b");
            // 比较
            F(Types.WCMP_E, "LDWEQ", CMP, CT, "S1:W S2:W");
            F(Types.WCMP_NE, "LDWNE", CMP, CT, "S1:W S2:W");
            F(Types.WCMP_GE, "LDWGE", CMP, CT, "S1:W S2:W");
            F(Types.WCMP_LE, "LDWLE", CMP, CT, "S1:W S2:W");
            F(Types.WCMP_G, "LDWG", CMP, CT, "S1:W S2:W");
            F(Types.WCMP_L, "LDWL", CMP, CT, "S1:W S2:W");
            F(Types.DCMP_E, "LDDEQ", CMP, CT, "S1:D S2:D");
            F(Types.DCMP_NE, "LDDNE", CMP, CT, "S1:D S2:D");
            F(Types.DCMP_GE, "LDDGE", CMP, CT, "S1:D S2:D");
            F(Types.DCMP_LE, "LDDLE", CMP, CT, "S1:D S2:D");
            F(Types.DCMP_G, "LDDG", CMP, CT, "S1:D S2:D");
            F(Types.DCMP_L, "LDDL", CMP, CT, "S1:D S2:D");
            F(Types.FCMP_E, "LDFEQ", CMP, CT, "S1:F S2:F");
            F(Types.FCMP_NE, "LDFNE", CMP, CT, "S1:F S2:F");
            F(Types.FCMP_GE, "LDFGE", CMP, CT, "S1:F S2:F");
            F(Types.FCMP_LE, "LDFLE", CMP, CT, "S1:F S2:F");
            F(Types.FCMP_G, "LDFG", CMP, CT, "S1:F S2:F");
            F(Types.FCMP_L, "LDFL", CMP, CT, "S1:F S2:F");
            F(Types.CMP, "CMP", CMP, BX, "S1:W S2:W D:b");
            F(Types.CMPD, "CMPD", CMP, BX, "S1:D S2:D D:b");
            F(Types.CMPF, "CMPF", CMP, BX, "S1:F S2:F D:b");
            F(Types.ZCP, "ZCP", CMP, BX, "S1:W S2:W S:W D:b");
            F(Types.ZCPD, "ZCPD", CMP, BX, "S1:D S2:D S:D D:b");
            F(Types.ZCPF, "ZCPF", CMP, BX, "S1:F S2:F S:F D:b");
            // 转换
            F(Types.WTOD, "WTOD", CVT, BX, "S:W D:d");
            F(Types.WTOF, "WTOF", CVT, BX, "S:W D:f");
            F(Types.DTOF, "DTOF", CVT, BX, "S:D D:f");
            F(Types.FTOW, "FTOW", CVT, BX, "S:F D:w");
            F(Types.FTOD, "FTOD", CVT, BX, "S:F D:d");
            F(Types.BIN, "BIN", CVT, BX, "S:W D:w");
            F(Types.BIND, "BIND", CVT, BX, "S:D D:d");
            F(Types.BCD, "BCD", CVT, BX, "S:W D:w");
            F(Types.DBCD, "DBCD", CVT, BX, "S:D D:d");
            F(Types.GRY, "GRY", CVT, BX, "S:W D:w");
            F(Types.DGRY, "DGRY", CVT, BX, "S:D D:d");
            F(Types.GBIN, "GBIN", CVT, BX, "S:W D:w");
            F(Types.DGBIN, "DGBIN", CVT, BX, "S:D D:d");
            F(Types.ASCII, "ASCI", CVT, BX, "S:W D:w n:W");
            F(Types.HEX, "HEX", CVT, BX, "S:W D:w n:W");
            F(Types.DECO, "DECO", CVT, BX, "S:W D:w n:W");
            F(Types.ENCOH, "ENCO", CVT, BX, "S:W D:w n:W");
            // 逻辑运算
            F(Types.WAND, "WAND", LGC, BX, "S1:W S2:W D:w");
            F(Types.WOR, "WOR", LGC, BX, "S1:W S2:W D:w");
            F(Types.WXOR, "WXOR", LGC, BX, "S1:W S2:W D:w");
            F(Types.DWAND, "DWAND", LGC, BX, "S1:D S2:D D:d");
            F(Types.DWOR, "DWOR", LGC, BX, "S1:D S2:D D:d");
            F(Types.DWXOR, "DWXOR", LGC, BX, "S1:D S2:D D:d");
            F(Types.WINV, "WINV", LGC, BX, "S:W D:w");
            F(Types.DWINV, "DWINV", LGC, BX, "S:D D:d");
            // 传送
            F(Types.MOV, "MOV", MOV, BX, "S:W D:w");
            F(Types.MOVD, "MOVD", MOV, BX, "S:D D:d");
            F(Types.MOVF, "MOVF", MOV, BX, "S:F D:f");
            F(Types.BMOV, "BMOV", MOV, BX, "S:W D:w n:W");
            F(Types.DBMOV, "DBMOV", MOV, BX, "S:D D:d n:W");
            F(Types.FMOV, "FMOV", MOV, BX, "S:W D:w n:W");
            F(Types.FMOVD, "FMOVD", MOV, BX, "S:D D:d n:W");
            F(Types.XCH, "XCH", MOV, BX, "D1:w D2:w");
            F(Types.XCHD, "XCHD", MOV, BX, "D1:d D2:d");
            F(Types.XCHF, "XCHF", MOV, BX, "D1:f D2:f");
            F(Types.SWAP, "SWAP", MOV, BX, "D:w");
            F(Types.SWAPD, "SWAPD", MOV, BX, "D:d");
            F(Types.SWAPF, "SWAPF", MOV, BX, "D:f");
            // 浮点运算
            F(Types.ADDF, "ADDF", FLT, BX, "S1:F S2:F D:f");
            F(Types.SUBF, "SUBF", FLT, BX, "S1:F S2:F D:f");
            F(Types.MULF, "MULF", FLT, BX, "S1:F S2:F D:f");
            F(Types.DIVF, "DIVF", FLT, BX, "S1:F S2:F D:f");
            F(Types.MODF, "MODF", FLT, BX, "S1:F S2:F D:f");
            F(Types.REMF, "REMF", FLT, BX, "S1:F S2:F D:f");
            F(Types.SQRT, "SQRT", FLT, BX, "S:F D:f");
            F(Types.POW, "POW", FLT, BX, "S1:F S2:F D:f");
            F(Types.SIN, "SIN", FLT, BX, "S:F D:f");
            F(Types.COS, "COS", FLT, BX, "S:F D:f");
            F(Types.TAN, "TAN", FLT, BX, "S:F D:f");
            F(Types.ASIN, "ASIN", FLT, BX, "S:F D:f");
            F(Types.ACOS, "ACOS", FLT, BX, "S:F D:f");
            F(Types.ATAN, "ATAN", FLT, BX, "S:F D:f");
            F(Types.ABSF, "ABSF", FLT, BX, "S:F D:f");
            F(Types.NEGF, "NEGF", FLT, BX, "S:F D:f");
            // 整数运算
            F(Types.ADD, "ADD", INT, BX, "S1:W S2:W D:w");
            F(Types.SUB, "SUB", INT, BX, "S1:W S2:W D:w");
            F(Types.MUL, "MUL", INT, BX, "S1:W S2:W D:w");
            F(Types.DIV, "DIV", INT, BX, "S1:W S2:W D:w");
            F(Types.MOD, "MOD", INT, BX, "S1:W S2:W D:w");
            F(Types.REM, "REM", INT, BX, "S1:W S2:W D:w");
            F(Types.INC, "INC", INT, BX, "S:W D:w");
            F(Types.DEC, "DEC", INT, BX, "S:W D:w");
            F(Types.NEG, "NEG", INT, BX, "S:W D:w");
            F(Types.ABS, "ABS", INT, BX, "S:W D:w");
            F(Types.ADDD, "ADDD", INT, BX, "S1:D S2:D D:d");
            F(Types.SUBD, "SUBD", INT, BX, "S1:D S2:D D:d");
            F(Types.MULD, "MULD", INT, BX, "S1:D S2:D D:d");
            F(Types.DIVD, "DIVD", INT, BX, "S1:D S2:D D:d");
            F(Types.MODD, "MODD", INT, BX, "S1:D S2:D D:d");
            F(Types.REMD, "REMD", INT, BX, "S1:D S2:D D:d");
            // CALLM sits here although its outline is PRG, because its value 117 comes right after
            // REMD (116). Moving it to the program-control rows would trip the order check.
            F(Types.CALLM, "CALLM", PRG, BX, "F:N A:W ...");
            // INCD is 119, so F pads 118 with an unused format.
            F(Types.INCD, "INCD", INT, BX, "S:D D:d");
            F(Types.DECD, "DECD", INT, BX, "S:D D:d");
            F(Types.NEGD, "NEGD", INT, BX, "S:D D:d");
            F(Types.ABSD, "ABSD", INT, BX, "S:D D:d");
            // BITCOUNT is 124, so 123 is padded.
            F(Types.BITCOUNT, "BITCOUNT", INT, BX, "S:W D:w");
            F(Types.BITCOUNTD, "BITCOUNTD", INT, BX, "S:D D:w");
            // 计时器、计数器
            F(Types.TON, "TON", TMR, BX, "T:T SV:W");
            F(Types.TONR, "TONR", TMR, BX, "T:T SV:W");
            F(Types.TOF, "TOF", TMR, BX, "T:T SV:W");
            F(Types.CTUD, "CTUD", CNT, BX, "C:C SV:W");
            // ECNT is written and parsed as CNT.
            F(Types.ECNT, "CNT", CNT, BX, "C:C SV:D");
            // 程序控制
            F(Types.CJ, "CJ", PRG, BX, "L:N");
            F(Types.LBL, "LBL", PRG, BX, "L:N");
            F(Types.CALL, "CALL", PRG, BX, "P:N");
            F(Types.FOR, "FOR", PRG, BX, "n:W");
            F(Types.NEXT, "NEXT", PRG, CL, "");
            F(Types.BREAK, "BREAK", PRG, CL, "");
            // MC is 137 and MCR is 139, so 138 is padded between them.
            F(Types.MC, "MC", PRG, BX, "n:W");
            F(Types.MCR, "MCR", PRG, CL, "n:W");
            F(Types.END, "END", PRG, CL, "");
            F(Types.STL, "STL", PRG, BX, "S:S");
            F(Types.STLE, "STLE", PRG, CL, "");
            F(Types.ST, "ST", PRG, BX, "S:S");
            F(Types.NOP, "NOP", PRG, HL, "");
            // 移位
            F(Types.SHL, "SHL", SFT, BX, "S:W n:W D:w");
            F(Types.SHR, "SHR", SFT, BX, "S:W n:W D:w");
            F(Types.SHLD, "SHLD", SFT, BX, "S:D n:W D:d");
            F(Types.SHRD, "SHRD", SFT, BX, "S:D n:W D:d");
            F(Types.ROL, "ROL", SFT, BX, "S:W n:W D:w");
            F(Types.ROR, "ROR", SFT, BX, "S:W n:W D:w");
            F(Types.ROLD, "ROLD", SFT, BX, "S:D n:W D:d");
            F(Types.RORD, "RORD", SFT, BX, "S:D n:W D:d");
            F(Types.SFTL, "SFTL", SFT, BX, "S:B D:b n1:W n2:W");
            F(Types.SFTR, "SFTR", SFT, BX, "S:B D:b n1:W n2:W");
            F(Types.WSFL, "WSFL", SFT, BX, "S:W D:w n1:W n2:W");
            F(Types.WSFR, "WSFR", SFT, BX, "S:W D:w n1:W n2:W");
            // 中断
            F(Types.EI, "EI", ITR, CL, "");
            F(Types.DI, "DI", ITR, CL, "");
            // 实时时钟
            F(Types.TRD, "TRD", RTC, BX, "D:w");
            F(Types.TWR, "TWR", RTC, BX, "S:W");
            // 通讯
            F(Types.MODBUS, "MBUS", COM, BX, "COM:W TBL:N");
            // 脉冲
            F(Types.PLSH, "PLSH", PLS, BX, "F:D N:D Y:Y");
            F(Types.PLSB, "PLSB", PLS, BX, "F:D Y:Y");
            F(Types.PLSA, "PLSA", PLS, BX, "F:D N:D T:W Y:Y");
            F(Types.PLSR_H, "DRVI", PLS, BX, "N:D F:D TA:W TD:W Y:Y DIR:b");
            F(Types.PLSR_B, "DRVA", PLS, BX, "N:D F:D TA:W TD:W Y:Y DIR:b");
            F(Types.PNEXT, "PNEXT", PLS, BX, "Y:Y");
            F(Types.PWM, "PWM", PLS, BX, "DUTY:W T:W Y:Y");
            F(Types.STOP, "STOP", PLS, BX, "Y:Y MODE:W T:W");
            F(Types.PLSR, "PLSR", PLS, BX, "D:w Y:Y");
            F(Types.TBL, "TBL", PLS, BX, "Y:Y DIR:b D:w");
            F(Types.ZRNR, "ZRNR", PLS, BX, "Y:Y DIR:b D:w");
            F(Types.POLYLINE, "POLYLINE", PLS, BX, "Y:Y DIR:b D:w");
            F(Types.ECAM, "ECAM", PLS, BX, "Y:Y DIR:b D:w");
            // 高速计数
            F(Types.CTCNT, "HCNT", HSC, BX, "C:C SV:D");
            F(Types.HSCS, "HSCS", HSC, BX, "C:C D:w");
            F(Types.CAM, "CAM", HSC, BX, "C:C D:w");
            // 辅助
            F(Types.HLine, string.Empty, AUX, HL, "");
            F(Types.VLine, string.Empty, AUX, VL, "");
            // UNKNOWN is a real name, so a line starting with it parses as UnknownBox.
            F(Types.UnknownBox, "UNKNOWN", AUX, BX, "I:N ...");
            // PID
            F(Types.EPID, "EPID", PID, BX, "S:W D:w");
            // 字符串
            F(Types.StringMove, "SMOV", STR, BX, "S:W D:w");
            F(Types.StringLength, "SLEN", STR, BX, "S:W D:w");
            // 程序树列出前340个编号（QuickTreeView），其余为不用的格式
            while (list.Count < 340) list.Add(new LadderUnitFormat((Types)list.Count, string.Empty, AUX, HL, ""));
            Formats = list.ToArray();
            // Padding is filtered out by its empty name. Any two real names equal ignoring case
            // would make ToDictionary throw, so every name in the table must be unique
            // case-insensitively.
            TypeOfNames = Formats.Where(f => f.Name.Length > 0).ToDictionary(f => f.Name, f => f.Type, StringComparer.OrdinalIgnoreCase);
        }
        #endregion
    }
}
