namespace SolmeLin.Core.Models
{
    public partial class LadderUnitModel
    {
        /// <summary>
        /// 指令类型。数值是Formats的下标并写入文件，不可改变顺序；新指令只加在末尾（别名之前）。
        /// 各转换器与打印中的不同写法是同一指令的别名（同一switch中出现的写法不能是别名）。
        /// </summary>
        public enum Types
        {
            /// <summary>没有指令（转换中的占位判断）</summary>
            NONAME = -1,
            // 位指令
            LD, LDI, LDD, LDDI, LDP, LDF, WON, WOFF, WUE, WDE, BLD, MEP, MEF, INV,
            OUT, ORB_LD, SET, SETI, RST, RSTI, ALT, PLS, PLF,
            // 比较
            WCMP_E, WCMP_NE, WCMP_GE, WCMP_LE, WCMP_G, WCMP_L,
            DCMP_E, DCMP_NE, DCMP_GE, DCMP_LE, DCMP_G, DCMP_L,
            FCMP_E, FCMP_NE, FCMP_GE, FCMP_LE, FCMP_G, FCMP_L,
            CMP, CMPD, CMPF, ZCP, ZCPD, ZCPF,
            // 转换
            WTOD, WTOF, DTOF, FTOW, FTOD, BIN, BIND, BCD, DBCD, GRY, DGRY, GBIN, DGBIN, ASCII, HEX, DECO, ENCOH,
            // 逻辑运算
            WAND, WOR, WXOR, DWAND, DWOR, DWXOR, WINV, DWINV,
            // 传送
            MOV, MOVD, MOVF, BMOV, DBMOV, FMOV, FMOVD, XCH, XCHD, XCHF, SWAP, SWAPD, SWAPF,
            // 浮点运算
            ADDF, SUBF, MULF, DIVF, MODF, REMF, SQRT, POW, SIN, COS, TAN, ASIN, ACOS, ATAN, ABSF, NEGF,
            // 整数运算
            ADD, SUB, MUL, DIV, MOD, REM, INC, DEC, NEG, ABS,
            /// <summary>
            /// From here on, values are pinned explicitly, because the numbers are fixed indices
            /// into Formats and are stored in saved files.
            /// </summary>
            ADDD, SUBD, MULD, DIVD, MODD, REMD,
            // 程序树为117、123、118、138号指令给出“创建带参数的函数”（QuickTreeView的funcs_sep）。
            // 调用带参数的函数的指令只有CALLM（程序控制），编号117；118、123、138号没有指令，Formats中为不用的格式
            CALLM = 117,
            /// <summary>
            /// 118 is left empty; DECD, NEGD and ABSD follow as 120 to 122.
            /// </summary>
            INCD = 119, DECD, NEGD, ABSD,
            /// <summary>
            /// 123 is left empty; BITCOUNTD is 125 and TON 126.
            /// </summary>
            BITCOUNT = 124, BITCOUNTD,
            // 计时器、计数器
            TON, TONR, TOF, CTUD, ECNT,
            // 程序控制（CALLM见上）
            CJ, LBL, CALL, FOR, NEXT, BREAK, MC,
            /// <summary>
            /// MC ends at 137, so 138 is left empty; counting on from 139, StringLength ends up at
            /// 183.
            /// </summary>
            MCR = 139, END, STL, STLE, ST, NOP,
            // 移位
            SHL, SHR, SHLD, SHRD, ROL, ROR, ROLD, RORD, SFTL, SFTR, WSFL, WSFR,
            // 中断
            EI, DI,
            // 实时时钟
            TRD, TWR,
            // 通讯
            MODBUS,
            // 脉冲
            PLSH, PLSB, PLSA, PLSR_H, PLSR_B, PNEXT, PWM, STOP, PLSR, TBL, ZRNR, POLYLINE, ECAM,
            // 高速计数
            CTCNT, HSCS, CAM,
            // 辅助（程序树中不列出）：连线、无法转换而保留原文的指令
            HLine, VLine, UnknownBox,
            // PID
            EPID,
            // 字符串
            StringMove, StringLength,

            #region 别名
            // 连线
            HLINE = HLine, HConnection = HLine, VLINE = VLine, VConnection = VLine,
            // 无法转换、保留原文
            ET = UnknownBox, KVSA = UnknownBox, ApdUnit = UnknownBox, BLOCK = UnknownBox,
            // 触点与线圈
            CONTACT = LD, LoadOpen = LD, CONTACT_NC = LDI, AND_NOT = LDI,
            /// <summary>
            /// Each alias shares its target's value, so Formats, saving and Parse treat it as that
            /// instruction. ToString on such a value may return any name sharing it, so don't rely
            /// on enum names for display or storage. A member added after the last alias would
            /// continue from CALL (133) and collide with FOR.
            /// </summary>
            RISING = LDP, LoadRising = LDP, AND_LDP = LDP, FALLING = LDF, AND_LDF = LDF,
            ANDB_LD = LDD, AND_LOAD = LDDI,
            OutputUnit = MEP, AND_RP = MEP, RISE = MEP, AND_RF = MEF, FALL = MEF, NotUnit = INV,
            OUTPUT = OUT, OutLink = OUT, SetCoil = SET, RESET = RST, ResetCoil = RST,
            // 比较触点
            CMP_E_Open = WCMP_E, CMP_NE_Open = WCMP_NE, CMP_GE_Open = WCMP_GE, CMP_LE_Open = WCMP_LE, CMP_GT_Open = WCMP_G, CMP_LT_Open = WCMP_L,
            INT_EQ = WCMP_E, INT_NEQ = WCMP_NE, INT_EQ_GREATER = WCMP_GE, INT_EQ_LESS = WCMP_LE, INT_GREATER = WCMP_G, INT_LESS = WCMP_L,
            Compare = WCMP_GE,
            DCMP_E_Open = DCMP_E, DCMP_NE_Open = DCMP_NE, DCMP_GE_Open = DCMP_GE, DCMP_LE_Open = DCMP_LE, DCMP_GT_Open = DCMP_G, DCMP_LT_Open = DCMP_L,
            DINT_EQ = DCMP_E, DINT_NEQ = DCMP_NE, DINT_EQ_GREATER = DCMP_GE, DINT_EQ_LESS = DCMP_LE, DINT_GREATER = DCMP_G, DINT_LESS = DCMP_L,
            REAL_EQ = FCMP_E, REAL_NEQ = FCMP_NE, REAL_EQ_GREATER = FCMP_GE, REAL_EQ_LESS = FCMP_LE, REAL_GREATER = FCMP_G, REAL_LESS = FCMP_L,
            DCMP = CMPD, ECMP = CMPF, DZCP = ZCPD, EZCP = ZCPF,
            // 转换
            WTD = WTOD, FLT = WTOF, DFLT = DTOF, INT = FTOW, DINT = FTOD, DBIN = BIND,
            // 逻辑
            NOT = WINV, CML = WINV, Inverse = WINV,
            DNOT = DWINV, CMLD = DWINV, CMLF = DWINV, InverseD = DWINV, INVD = DWINV, DINV = DWINV,
            // 传送
            Copy = MOV, MovUnit = MOV, BlockTransfer16 = BMOV,
            DMOV = MOVD, MovWUnit = MOVD, EMOV = MOVF, MovDUnit = MOVF, DFMOV = FMOVD, DXCH = XCHD,
            // 运算
            EADD = ADDF, ESUB = SUBF, EMUL = MULF, EDIV = DIVF, ESQR = SQRT,
            DADD = ADDD, DSUB = SUBD, DMUL = MULD, DDIV = DIVD, DINC = INCD, DDEC = DECD, DNEG = NEGD,
            Inc = INC, Dec = DEC,
            // 移位
            ShiftLeft = SHL, ShiftLeftD = SHLD, DSHL = SHLD, DSHR = SHRD, DROL = ROLD, DROR = RORD,
            // 计时、程序控制
            TIMER = TON, Func = CALLM, PlcModule = CALL,
            #endregion
        }

        /// <summary>
        /// 指令的图形。KVS转换中的写法是别名：Empty为线圈类输出，Unit为方框，SameLine为横线。
        /// </summary>
        public enum Shapes
        {
            /// <summary>横线（只画一条穿过的线）</summary>
            EmptyUnit,
            /// <summary>触点 -| |-</summary>
            Contact,
            /// <summary>线圈 -( )-</summary>
            VerticalLineWithArch,
            /// <summary>方框指令，占两格，显示指令名和参数</summary>
            HorizontalLineWithWord,
            /// <summary>竖线，以及画在横线上的取反/边沿标记（INV、MEP、MEF）</summary>
            VerticalLine,

            /// <summary>
            /// These share the values of the shapes above. A member added after Unit would take 4
            /// and collide with VerticalLine.
            /// </summary>
            SameLine = EmptyUnit,
            Empty = VerticalLineWithArch,
            Unit = HorizontalLineWithWord,
        }

        /// <summary>
        /// 指令分类，数值是程序树指令结点（QuickTreeView.QTVIH_Insts）的下标
        /// </summary>
        public enum Outlines
        {
            /// <summary>
            /// The order matters because the values index the program tree nodes: BIT is 0 and
            /// STRING is 21.
            /// </summary>
            BIT, COMPARE, CONVERT, LOGIC, MOVE, FLOAT, INTEGER, TIMER, COUNTER, TABLE, PROGRAM, SHIFT,
            /// <summary>中断与间接类指令，宿主模式下禁用</summary>
            INTINDIRECT,
            REALTIME, COMMUNICATION, PULSE, HIGHCOUNT,
            /// <summary>辅助（连线、保留原文的指令），程序树中不显示</summary>
            AUXILIAR,
            PID, DATACONTROL, EXTERNALIO, STRING,
        }
    }
}
