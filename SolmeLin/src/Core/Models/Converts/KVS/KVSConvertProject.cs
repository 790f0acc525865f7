/*
 * Builds a conversion model from a parsed KVS ladder project and then writes the converted result
 * into the current target project. Static tables map KVS instruction codes to target instruction
 * types, list instructions that cannot be converted, and give default targets for system values.
 * The constructor wraps each KVS module, collects operands named in scripts, and groups every
 * referenced KVS value into remap ranges by area. It then picks a default target PLC, lays
 * addresses out, lists unsupported instructions, and builds a remap context for each ladder cell
 * with the extra values, temporaries and helper functions that context asks for. After that,
 * InitRemap (run by the TargetPLCType setter), AutoRemap, AutoCreateValue and Convert carry the
 * shared range and context state through to the final diagrams.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

using SolmeLin.Utility;
using static SolmeLin.Utility.App;
using SolmeLin.Device;
using SolmeLin.Utility.Files.KVS;
using SolmeLin.Global;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// KVS 转换中的 KVS 工程模型
    /// </summary>
    public class KVSConvertProject : INotifyPropertyChanged
    {
        #region 静态域
        /// <summary>
        /// Keyed by a system value's SysCode. _SysRemap gives each matching system remap the
        /// entry's fixed Target name, or for the AutoAdjust entries only the AutoAdjust flag. Codes
        /// not listed leave their remap without a target.
        /// </summary>
        public static readonly Dictionary<ushort, KVSSystemDefaultRemap> SystemDefaultRemaps;
        /// <summary>
        /// Keyed by KVS instruction code. The constructor copies each entry whose code appears in
        /// any module's ladder into UnInsts once, using the shared HasVisit flag to skip repeats.
        /// </summary>
        public static readonly Dictionary<ushort, KVSUnsupportedInstruction> UnsupportedInstructions;
        /// <summary>
        /// Keyed by KVS instruction code. The constructor looks up each ladder cell here and asks
        /// the matching entry for a KVSUnitRemapContext. Codes found neither here nor in
        /// UnsupportedInstructions are passed over without any record.
        /// </summary>
        public static readonly Dictionary<ushort, KVSUnitRemap> UnitRemaps;
        /// <summary>
        /// Keyed by instruction code. When a cell's context sets IsNeedUnitFunc, the constructor
        /// asks the creator here for a shared or per-unit KVSConvertUnitFunc.
        /// </summary>
        public static readonly Dictionary<ushort, KVSConvertFuncCreator> UnitFuncCreators;
        /// <summary>
        /// Matches word-area operands in script text: the area name, a decimal number, an optional
        /// '.type' or '.bit' suffix and an optional ':' index. GetScriptArg reads groups 1 to 6.
        /// </summary>
        public static readonly Regex Regex_Value;
        /// <summary>
        /// Same shape as Regex_Value, for the bit areas R, CR, MR and LR. GetScriptArg splits their
        /// decimal number into hundreds and remainder before using it as an offset.
        /// </summary>
        public static readonly Regex Regex_R;
        /// <summary>
        /// Same shape as Regex_Value, for B and W, except that the number is hexadecimal and is
        /// parsed as hex by GetScriptArg.
        /// </summary>
        public static readonly Regex Regex_B;
        /// <summary>
        /// Decimal constant text: an optional minus sign, digits, an optional fraction and an
        /// optional type suffix.
        /// </summary>
        public static readonly Regex Regex_K;
        /// <summary>
        /// Hexadecimal constant text: a '$' followed by hex digits, which are captured in group 1.
        /// </summary>
        public static readonly Regex Regex_H;
        #endregion 静态域

        #region 字段

        /// <summary>
        /// KVS 工程
        /// </summary>
        private KVSProject origin;

        /// <summary>
        /// 目标 PLC 机型
        /// </summary>
        private PLCType targetplctype;

        /// <summary>
        /// 目标 PLC 机型对象
        /// </summary>
        private PLCDevice targetplcdev;

        /// <summary>
        /// 所有 KVS 转换中的模块
        /// </summary>
        private List<KVSConvertModule> modules;

        /// <summary>
        /// KVS 转换过程连续重映射地址集合
        /// </summary>
        private List<KVSValueRemapRange> remaps;

        /// <summary>
        /// KVS 转换过程系统值映射集合
        /// </summary>
        private List<KVSValueRemapRange> systemremaps;

        /// <summary>
        /// 包含在梯图中却无法转换的指令的集合
        /// </summary>
        private List<KVSUnsupportedInstruction> uninsts;

        /// <summary>
        /// 脚本函数的集合
        /// </summary>
        private List<KVSConvertFunc> funcs;
        /// <summary>
        /// Created empty and exposed through FuncMacros; nothing else in this class fills it.
        /// </summary>
        private List<KVSConvertFunctionalMacro> funcmacros;

        /// <summary>
        /// 需要在目标工程中创建的变量
        /// </summary>
        private List<KVSCreateValue> createvalues;

        /// <summary>
        /// 转换过程中的临时变量（位）
        /// </summary>
        private List<KVSTemporaryValue> tempms;
        /// <summary>
        /// 转换过程中的临时变量（字）
        /// </summary>
        private List<KVSTemporaryValue> tempds;

        /// <summary>
        /// 指令的自定义方法
        /// </summary>
        private Dictionary<ulong, KVSConvertUnitFunc> unitfuncs;

        /// <summary>
        /// Helper functions made once per cell when a context sets IsNeedUnitFuncUnique. Unlike
        /// unitfuncs they are never shared, and Convert writes them after the shared ones.
        /// </summary>
        private List<KVSConvertUnitFunc> uniqueunitfuncs;

        /// <summary>
        /// 所有脚本中使用到的变量
        /// </summary>
        private Dictionary<ulong, KVSScriptArg> scriptargs;

        /// <summary>
        /// 指令地址映射工具
        /// </summary>
        private Dictionary<KVSUnit, KVSUnitRemapContext> remapcontexts;

        /// <summary>
        /// 影响指令执行的 R 区映射范围
        /// </summary>
        private KVSValueRemapRange rgxr, rgyr, rgr;
        /// <summary>
        /// 影响指令执行的 MR 区映射范围
        /// </summary>
        private KVSValueRemapRange rgmr;
        /// <summary>
        /// 影响指令执行的 CR 区映射范围
        /// </summary>
        private KVSValueRemapRange rgcr;
        /// <summary>
        /// Source ranges of word areas. InitRemap sends DM, CM, TM and CTC into the shared D pool
        /// irgd, and AutoRemap packs them there in that order.
        /// </summary>
        private KVSValueRemapRange rgdm, rgcm, rgtm, rgctc;
        /// <summary>
        /// Timer, counter and CTH source ranges. T and C map onto the device's T and C ranges,
        /// while CTH is pinned by InitRemap to a fixed counter span that AutoRemap does not lay
        /// out.
        /// </summary>
        private KVSValueRemapRange rgt, rgc, rgcth;
        /// <summary>
        /// Holds the values referenced by instructions with codes 70, 72 or 73, gathered across all
        /// areas in the constructor. It is also in remaps, but InitRemap skips it in the area
        /// switch and maps it to S.
        /// </summary>
        private KVSValueRemapRange rgs;

        /// <summary>
        /// 影响指令执行的 R 特殊值映射范围
        /// </summary>
        private KVSValueRemapRange syscr;
        /// <summary>
        /// System-value range for DM and CM, mapped by InitRemap into D from 8000 upward. Its
        /// partner syscr takes R and CR system values into M from 8000 upward.
        /// </summary>
        private KVSValueRemapRange syscm;

        //目标映射范围 
        private IntRange irgd, irgm;
        #endregion 字段

        #region 构造函数
        /// <summary>
        /// KVS 转换过程模型的静态域构造函数
        /// </summary>
        static KVSConvertProject()
        {
            // All five patterns are anchored at both ends, so a word carrying any extra character
            // outside the pattern does not match. The three area patterns are compiled because
            // GetScriptArg runs them on every script word.
            Regex_Value = new Regex(@"^(DM|CM|TM|C|T|CTH|CTC|FM|EM)([0-9]*)(\.(B|U|S|L|D|F|DF|([0-9]*)))?(:Z?[0-9]*)?$", RegexOptions.Compiled);
            Regex_R = new Regex(@"^(R|CR|MR|LR)([0-9]*)(\.(B|U|S|L|D|F|DF|([0-9]*)))?(:Z?[0-9]*)?$", RegexOptions.Compiled);
            Regex_B = new Regex(@"^(B|W)([0-9a-fA-F]*)(\.(B|U|S|L|D|F|DF|([0-9]*)))?(:Z?[0-9]*)?$", RegexOptions.Compiled);
            Regex_K = new Regex(@"^-?([0-9]*)(\.[0-9]*)?(U|S|D|L|F|DF)?$");
            Regex_H = new Regex(@"^\$([0-9a-fA-F]*)$");

            #region 系统默认映射地址
            SystemDefaultRemaps = new Dictionary<ushort, KVSSystemDefaultRemap> {
                { 2, new KVSSystemDefaultRemap { SysCode = 2, Target = "M8151", } },
                { 3, new KVSSystemDefaultRemap { SysCode = 3, Target = "M8152", } },
                { 4, new KVSSystemDefaultRemap { SysCode = 4, Target = "M8158" } },
                { 5, new KVSSystemDefaultRemap { SysCode = 5, Target = "M8159" } },
                { 6, new KVSSystemDefaultRemap { SysCode = 6, Target = "M8160" } },
                { 7, new KVSSystemDefaultRemap { SysCode = 7, Target = "M8150" } },
                { 8, new KVSSystemDefaultRemap() { SysCode = 8, AutoAdjust = true } },
                { 10, new KVSSystemDefaultRemap() { SysCode = 10, AutoAdjust = true } },
                { 11, new KVSSystemDefaultRemap() { SysCode = 11, AutoAdjust = true } },
                { 12, new KVSSystemDefaultRemap() { SysCode = 12, AutoAdjust = true } },
                { 13, new KVSSystemDefaultRemap() { SysCode = 13, AutoAdjust = true } },
                { 48, new KVSSystemDefaultRemap { SysCode = 48, Target = "M8164" } },
            };
            #endregion 系统默认映射地址

            #region 不支持的指令
            UnsupportedInstructions = new Dictionary<ushort, KVSUnsupportedInstruction> {
                { 57356, new KVSUnsupportedInstruction { Code = 57356, Inst = "TMU", Name = "10 μs 高速定时器" } },
                { 58, new KVSUnsupportedInstruction { Code = 58, Inst = "UDT", Name = "加/减定时器" } },
                { 56, new KVSUnsupportedInstruction { Code = 56, Inst = "ITVL", Name = "间隔定时器" } },
                { 69, new KVSUnsupportedInstruction { Code = 69, Inst = "MEMSW", Name = "存储器开关" } },
                { 57617, new KVSUnsupportedInstruction { Code = 57617, Inst = "FRSET", Name = "文件寄存器组切换" } },
                { 57621, new KVSUnsupportedInstruction { Code = 57621, Inst = "FRSTM", Name = "文件寄存器全部保存" } },
                { 57622, new KVSUnsupportedInstruction { Code = 57622, Inst = "FRLDM", Name = "文件寄存器成批读出" } },
                { 57618, new KVSUnsupportedInstruction { Code = 57618, Inst = "UREAD", Name = "缓冲存储器读出" } },
                { 57619, new KVSUnsupportedInstruction { Code = 57619, Inst = "UWRIT", Name = "缓冲存储器写入" } },
                { 57620, new KVSUnsupportedInstruction { Code = 57620, Inst = "UFILL", Name = "缓冲存储器填充" } },
                { 90, new KVSUnsupportedInstruction { Code = 90, Inst = "TMIN", Name = "微调器" } },
                { 58192, new KVSUnsupportedInstruction { Code = 58192, Inst = "TPOUT", Name = "分时比例输出" } },
                { 58193, new KVSUnsupportedInstruction { Code = 58193, Inst = "LLFLT", Name = "推进迟滞滤波器" } },
                { 152, new KVSUnsupportedInstruction { Code = 152, Inst = "HKEY", Name = "16键输入" } },
                { 170, new KVSUnsupportedInstruction { Code = 170, Inst = "HSP", Name = "高速HSP" } },
                { 58133, new KVSUnsupportedInstruction { Code = 58133, Inst = "DIC", Name = "中断禁止范围" } },
                { 177, new KVSUnsupportedInstruction { Code = 177, Inst = "PLSX", Name = "斜坡控制X轴" } },
                { 178, new KVSUnsupportedInstruction { Code = 178, Inst = "PLSY", Name = "斜坡控制Y轴" } },
                { 179, new KVSUnsupportedInstruction { Code = 179, Inst = "JOGX", Name = "JOG动作X轴" } },
                { 180, new KVSUnsupportedInstruction { Code = 180, Inst = "JOGY", Name = "JOG动作Y轴" } },
                { 181, new KVSUnsupportedInstruction { Code = 181, Inst = "ORGX", Name = "原点回归X轴" } },
                { 182, new KVSUnsupportedInstruction { Code = 182, Inst = "ORGY", Name = "原点回归Y轴" } },
                { 183, new KVSUnsupportedInstruction { Code = 183, Inst = "TCHX", Name = "示教X轴" } },
                { 184, new KVSUnsupportedInstruction { Code = 184, Inst = "TCHY", Name = "示教Y轴" } },
                { 58134, new KVSUnsupportedInstruction { Code = 58134, Inst = "HOMEX", Name = "移动到初始位置X轴" } },
                { 58135, new KVSUnsupportedInstruction { Code = 58135, Inst = "HOMEY", Name = "移动到初始位置Y轴" } },
                { 58145, new KVSUnsupportedInstruction { Code = 58145, Inst = "CHGSPX", Name = "速度更改X轴" } },
                { 58146, new KVSUnsupportedInstruction { Code = 58146, Inst = "CHGSPY", Name = "速度更改Y轴" } },
                { 58157, new KVSUnsupportedInstruction { Code = 58157, Inst = "RFSPSX", Name = "当前值刷新X轴" } },
                { 58158, new KVSUnsupportedInstruction { Code = 58158, Inst = "RFSPSY", Name = "当前值刷新Y轴" } },
                { 58207, new KVSUnsupportedInstruction { Code = 58207, Inst = "PSTRT", Name = "定位运转" } },
                { 58208, new KVSUnsupportedInstruction { Code = 58208, Inst = "JOG", Name = "JOG动作" } },
                { 58209, new KVSUnsupportedInstruction { Code = 58209, Inst = "ORG", Name = "原点回归" } },
                { 58210, new KVSUnsupportedInstruction { Code = 58210, Inst = "TCH", Name = "示教" } },
                { 58211, new KVSUnsupportedInstruction { Code = 58211, Inst = "HOME", Name = "移动到初始位置" } },
                { 58212, new KVSUnsupportedInstruction { Code = 58212, Inst = "CHGSP", Name = "速度更改" } },
                { 58213, new KVSUnsupportedInstruction { Code = 58213, Inst = "CHGTGT", Name = "目标值更改" } },
                { 58214, new KVSUnsupportedInstruction { Code = 58214, Inst = "RFSPS", Name = "当前值刷新" } },
                { 58148, new KVSUnsupportedInstruction { Code = 58148, Inst = "MCMP", Name = "多控制段比较器" } },
                { 58136, new KVSUnsupportedInstruction { Code = 58136, Inst = "ABSENC", Name = "绝对值编码器" } },
                { 58137, new KVSUnsupportedInstruction { Code = 58137, Inst = "INCENC", Name = "增量式编码器" } },
                { 58152, new KVSUnsupportedInstruction { Code = 58152, Inst = "FCNT", Name = "频率测量" } },
                { 58153, new KVSUnsupportedInstruction { Code = 58153, Inst = "RCNT", Name = "转速测量" } },
                { 58138, new KVSUnsupportedInstruction { Code = 58138, Inst = "PID", Name = "PID控制" } },
                { 58194, new KVSUnsupportedInstruction { Code = 58194, Inst = "PIDAT", Name = "自动校正PID控制" } },
                { 58140, new KVSUnsupportedInstruction { Code = 58140, Inst = "LOGE", Name = "使能记录/跟踪" } },
                { 58141, new KVSUnsupportedInstruction { Code = 58141, Inst = "LOGD", Name = "去能记录/跟踪" } },
                { 58162, new KVSUnsupportedInstruction { Code = 58162, Inst = "TRGD", Name = "记录数据获取" } },
                { 58142, new KVSUnsupportedInstruction { Code = 58142, Inst = "MWRIT", Name = "存储卡写入" } },
                { 58143, new KVSUnsupportedInstruction { Code = 58143, Inst = "MREAD", Name = "读出存储卡" } },
                { 58144, new KVSUnsupportedInstruction { Code = 58144, Inst = "MFREE", Name = "以千字节单位获取存储卡容量" } },
                { 58149, new KVSUnsupportedInstruction { Code = 58149, Inst = "MMKDIR", Name = "创建存储卡文件夹" } },
                { 58160, new KVSUnsupportedInstruction { Code = 58160, Inst = "MRMDIR", Name = "删除存储卡文件夹" } },
                { 58161, new KVSUnsupportedInstruction { Code = 58161, Inst = "MDEL", Name = "删除存储卡文件" } },
                { 58181, new KVSUnsupportedInstruction { Code = 58181, Inst = "MPRINT", Name = "存储卡字符串写入" } },
                { 58182, new KVSUnsupportedInstruction { Code = 58182, Inst = "MREADL", Name = "读取存储卡的1行" } },
                { 58183, new KVSUnsupportedInstruction { Code = 58183, Inst = "MCOPY", Name = "复制存储卡内的文件" } },
                { 58184, new KVSUnsupportedInstruction { Code = 58184, Inst = "MMOV", Name = "移动存储卡内的文件" } },
                { 58185, new KVSUnsupportedInstruction { Code = 58185, Inst = "MREN", Name = "变更存储卡内的文件名" } },
                { 58186, new KVSUnsupportedInstruction { Code = 58186, Inst = "MFREEK", Name = "以千字节单位获取存储卡容量" } },
                { 58187, new KVSUnsupportedInstruction { Code = 58187, Inst = "MSTAT", Name = "获取存储卡内的文件状态" } },
                { 58150, new KVSUnsupportedInstruction { Code = 58150, Inst = "AWNUM", Name = "用户消息 1 显示" } },
                { 58151, new KVSUnsupportedInstruction { Code = 58151, Inst = "AWMSG", Name = "用户消息 2 显示" } },
                { 58159, new KVSUnsupportedInstruction { Code = 58159, Inst = "RFSFRC", Name = "刷新自由运行计数器" } },
                { 58202, new KVSUnsupportedInstruction { Code = 58202, Inst = "SPRD", Name = "读取传感器参数" } },
                { 58203, new KVSUnsupportedInstruction { Code = 58203, Inst = "SPWR", Name = "写入传感器参数" } },
                { 58204, new KVSUnsupportedInstruction { Code = 58204, Inst = "SSVC", Name = "执行传感器服务" } },
                { 58205, new KVSUnsupportedInstruction { Code = 58205, Inst = "RFSCI", Name = "更改循环通信输入" } },
                { 58206, new KVSUnsupportedInstruction { Code = 58206, Inst = "RFSCO", Name = "循环通信输出更改" } },
            }; 
            #endregion 不支持的指令

            #region 指令的重映射
            // Suffix lists follow one pattern: code 0 is the unsigned word form, 1 the signed word
            // form, 2 and 3 the double-word forms (2 unsigned), and 4 the float form. TempIn and
            // TempOut name the LD_T or LF_T temporaries used for wider forms. Lists without code 4
            // have no float form. Entries built from a KVS…Remap subclass get their special
            // handling from that class.
            UnitRemaps = new Dictionary<ushort, KVSUnitRemap> {
                { 0, new KVSUnitRemap { Origin = 0, Target = LadderUnitModel.Types.LD } },
                { 1, new KVSUnitRemap { Origin = 1, Target = LadderUnitModel.Types.LDI } },
                { 6, new KVSUnitRemap { Origin = 6, Target = LadderUnitModel.Types.LDP } },
                { 7, new KVSUnitRemap { Origin = 7, Target = LadderUnitModel.Types.LDF } },
                { 57350, new KVSUnitRemap { Origin = 57350, Target = LadderUnitModel.Types.RISE } },
                { 57351, new KVSUnitRemap { Origin = 57351, Target = LadderUnitModel.Types.FALL } },
                { 12, new KVSBLDRemap { Origin = 12, Target = LadderUnitModel.Types.BLD } },
                { 13, new KVSBLDBRemap { Origin = 13, Target = LadderUnitModel.Types.BLD } },
                { 18, new KVSUnitRemap {
                    Origin = 18, Target = LadderUnitModel.Types.ADD,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.ADD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.ADD },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.ADDD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.ADDD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.ADDF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 23, new KVSUnitRemap {
                    Origin = 23, Target = LadderUnitModel.Types.SUB,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SUB, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SUB },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SUBD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SUBD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.SUBF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 22, new KVSUnitRemap {
                    Origin = 22, Target = LadderUnitModel.Types.MUL,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MUL, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MUL },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MULD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MULD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MULF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 21, new KVSUnitRemap {
                    Origin = 21, Target = LadderUnitModel.Types.DIV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.DIV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.DIV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DIVD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DIVD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.DIVF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 20, new KVSUnitRemap {
                    Origin = 20, Target = LadderUnitModel.Types.MOD,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MOD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MOD },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MODD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MODD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MODF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 19, new KVSUnitRemap {
                    Origin = 19, Target = LadderUnitModel.Types.REM,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.REM, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.REM },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.REMD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.REMD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.REMF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 36, new KVSUnitRemap { Origin = 36, Target = LadderUnitModel.Types.OUT } },
                { 37, new KVSUnitRemap { Origin = 37, Target = LadderUnitModel.Types.OUT, IsInvert = true } },
                { 38, new KVSSETRemap { Origin = 38, Target = LadderUnitModel.Types.SET } },
                { 39, new KVSRSTRemap { Origin = 39, Target = LadderUnitModel.Types.RST } },
                { 40, new KVSKEEPRemap { Origin = 40, Target = LadderUnitModel.Types.SET } },
                { 41, new KVSUnitRemap { Origin = 41, Target = LadderUnitModel.Types.PLS } },
                { 42, new KVSUnitRemap { Origin = 42, Target = LadderUnitModel.Types.PLS, IsInvert = true } },
                { 43, new KVSONDLRemap { Origin = 43, Target = LadderUnitModel.Types.TON } },
                { 44, new KVSOFDLRemap { Origin = 44, Target = LadderUnitModel.Types.TOF } },
                { 45, new KVSSHOTRemap { Origin = 45, Target = LadderUnitModel.Types.SET, IsPulselize = true } },
                { 47, new KVSUnitRemap { Origin = 47, Target = LadderUnitModel.Types.ALT } },
                { 48, new KVSBOUTRemap { Origin = 48, Target = LadderUnitModel.Types.WOR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WOR },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WOR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWOR },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWOR },
                    },
                } },
                { 49, new KVSBOUBRemap { Origin = 49, Target = LadderUnitModel.Types.WAND,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WAND },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WAND },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWAND },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWAND },
                    },
                } },
                { 50, new KVSBSETRemap { Origin = 50, Target = LadderUnitModel.Types.WOR, IsPulselize = true,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WOR, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WOR, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWOR, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWOR, IsPulselize = true },
                    },
                } },
                { 51, new KVSBRSTRemap { Origin = 51, Target = LadderUnitModel.Types.WAND, IsPulselize = true,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WAND, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WAND, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWAND, IsPulselize = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWAND, IsPulselize = true },
                    },
                } },
                { 52, new KVSTMRRemap { Origin = 52, Target = LadderUnitModel.Types.TON } },
                { 53, new KVSTMRRemap { Origin = 53, Target = LadderUnitModel.Types.TON } },
                { 54, new KVSTMRRemap { Origin = 54, Target = LadderUnitModel.Types.TON } },
                { 55, new KVSCRemap { Origin = 55, Target = LadderUnitModel.Types.RST } },
                { 57344, new KVSOUTCRemap { Origin = 57344, Target = LadderUnitModel.Types.CTUD } },
                { 57, new KVSUDCRemap { Origin = 57, Target = LadderUnitModel.Types.CTUD } },
                { 57347, new KVSUnitRemap { Origin = 57347, Target = LadderUnitModel.Types.INV } },
                { 57348, new KVSUnitRemap { Origin = 57348, Target = LadderUnitModel.Types.MEP } },
                { 57349, new KVSUnitRemap { Origin = 57349, Target = LadderUnitModel.Types.MEF } },
                { 57345, new KVSUnitRemap { Origin = 57347, Target = LadderUnitModel.Types.NOP } },
                { 57346, new KVSUnitRemap { Origin = 57348, Target = LadderUnitModel.Types.NOP } },
                { 68, new KVSSFTRemap { Origin = 68, Target = LadderUnitModel.Types.CALLM } },
                { 70, new KVSUnitRemap { Origin = 70, Target = LadderUnitModel.Types.STL } },
                { 71, new KVSUnitRemap { Origin = 71, Target = LadderUnitModel.Types.STLE } },
                { 72, new KVSUnitRemap { Origin = 72, Target = LadderUnitModel.Types.STL } },
                { 73, new KVSJMPRemap { Origin = 73, Target = LadderUnitModel.Types.SET } },
                { 74, new KVSENDSRemap { Origin = 74, Target = LadderUnitModel.Types.RST } },
                { 75, new KVSUnitRemap { Origin = 75, Target = LadderUnitModel.Types.WON } },
                { 76, new KVSUnitRemap { Origin = 76, Target = LadderUnitModel.Types.WOFF } },
                { 77, new KVSUnitRemap { Origin = 77, Target = LadderUnitModel.Types.WUE } },
                { 78, new KVSUnitRemap { Origin = 78, Target = LadderUnitModel.Types.WDE } },
                { 79, new KVSMCRemap { Origin = 79, Target = LadderUnitModel.Types.MC } },
                { 80, new KVSUnitRemap { Origin = 80, Target = LadderUnitModel.Types.MCR } },
                { 81, new KVSCALLRemap { Origin = 81, Target = LadderUnitModel.Types.CALL } },
                { 57624, new KVSECALLRemap { Origin = 57624, Target = LadderUnitModel.Types.CALL } },
                { 84, new KVSUnitRemap { Origin = 84, Target = LadderUnitModel.Types.FOR } },
                { 85, new KVSUnitRemap { Origin = 85, Target = LadderUnitModel.Types.NEXT } },
                { 86, new KVSUnitRemap { Origin = 86, Target = LadderUnitModel.Types.BREAK } },
                { 57600, new KVSUnitRemap { Origin = 57600, Target = LadderUnitModel.Types.CJ } },
                { 57614, new KVSUnitRemap { Origin = 57614, Target = LadderUnitModel.Types.CJ, IsInvert = true } },
                { 57601, new KVSGOTORemap { Origin = 57601, Target = LadderUnitModel.Types.CJ } },
                { 57602, new KVSUnitRemap { Origin = 57602, Target = LadderUnitModel.Types.LBL } },
                { 57623, new KVSSCJRemap { Origin = 57600, Target = LadderUnitModel.Types.CJ } },
                { 57604, new KVSMCALLRemap { Origin = 57604, Target = LadderUnitModel.Types.CALL } },
                { 57605, new KVSMSTRTRemap { Origin = 57605, Target = LadderUnitModel.Types.CALL } },
                { 57606, new KVSMENDRemap { Origin = 57606, Target = LadderUnitModel.Types.CALL } },
                { 57607, new KVSMDSTRTRemap { Origin = 57607, Target = LadderUnitModel.Types.CALL } },
                { 57608, new KVSMDSTOPRemap { Origin = 57608, Target = LadderUnitModel.Types.CALL } },
                { 57615, new KVSUnitRemap { Origin = 57615, Target = LadderUnitModel.Types.DI } },
                { 57616, new KVSUnitRemap { Origin = 57616, Target = LadderUnitModel.Types.EI } },
                { 91, new KVSUnitRemap {
                    Origin = 91, Target = LadderUnitModel.Types.MOV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MOV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MOV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MOVF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 87, new KVSUnitRemap {
                    Origin = 87, Target = LadderUnitModel.Types.MOV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MOV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MOV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MOVF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 88, new KVSUnitRemap {
                    Origin = 88, Target = LadderUnitModel.Types.MOV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MOV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MOV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MOVF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 89, new KVSUnitRemap {
                    Origin = 89, Target = LadderUnitModel.Types.MOV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.MOV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.MOV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T", IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.MOVD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.MOVF, TempIn = "LF_T", TempOut = "LF_T" },
                    },
                } },
                { 92, new KVSUnitRemap {
                    Origin = 92, Target = LadderUnitModel.Types.FMOV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.FMOV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.FMOV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.FMOVD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.FMOVD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.FMOVD },
                    },
                } },
                { 93, new KVSUnitRemap {
                    Origin = 93, Target = LadderUnitModel.Types.BIN,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.BIN, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.BIN },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.BIND, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.BIND },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.BIND },
                    },
                } },
                { 57856, new KVSPMOVRemap { Origin = 57856, Target = LadderUnitModel.Types.CALLM } },
                { 58195, new KVSBYLMOVRemap { Origin = 58195, Target = LadderUnitModel.Types.CALLM } },
                { 58196, new KVSBYBMOVRemap { Origin = 58196, Target = LadderUnitModel.Types.CALLM } },
                { 94, new KVSUnitRemap {
                    Origin = 94, Target = LadderUnitModel.Types.NEG,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.NEG, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.NEG },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.NEGD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.NEGD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.NEGF },
                    },
                } },
                { 95, new KVSUnitRemap {
                    Origin = 95, Target = LadderUnitModel.Types.ABS,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.ABS, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.ABS },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.ABSD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.ABSD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.ABSF },
                    },
                } },
                { 96, new KVSUnitRemap {
                    Origin = 96, Target = LadderUnitModel.Types.XCH,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.XCH, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.XCH },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.XCHD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.XCHD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.XCHF },
                    },
                } },
                { 97, new KVSUnitRemap {
                    Origin = 97, Target = LadderUnitModel.Types.CML,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.CML, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.CML },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.CMLD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.CMLD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.CMLF },
                    },
                } },
                { 98, new KVSINCRemap {
                    Origin = 98, Target = LadderUnitModel.Types.INC,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.INC, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.INC },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.INCD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.INCD },
                    },
                } },
                { 99, new KVSDECRemap {
                    Origin = 99, Target = LadderUnitModel.Types.DEC,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.DEC, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.DEC },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DECD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DECD },
                    },
                } },
                { 100, new KVSROOTRemap {
                    Origin = 100, Target = LadderUnitModel.Types.SQRT,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SQRT, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SQRT },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SQRT, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SQRT },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.SQRT },
                    },
                } },
                { 57897, new KVSPOWRemap {
                    Origin = 57897, Target = LadderUnitModel.Types.POW,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.POW, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.POW },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.POW, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.POW },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.POW },
                    },
                } },
                { 101, new KVSCMPRemap {
                    Origin = 101, Target = LadderUnitModel.Types.CMP,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.CMP, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.CMP },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.CMPD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.CMPD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.CMPF },
                    },
                } },
                { 102, new KVSZCMPRemap {
                    Origin = 102, Target = LadderUnitModel.Types.ZCP,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.ZCP, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.ZCP },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.ZCPD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.ZCPD },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.ZCPF },
                    },
                } },
                { 103, new KVSUnitRemap {
                    Origin = 103, Target = LadderUnitModel.Types.WAND,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WAND, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WAND },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWAND, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWAND },
                    },
                } },
                { 104, new KVSUnitRemap {
                    Origin = 104, Target = LadderUnitModel.Types.WOR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WOR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWOR },
                    },
                } },
                { 105, new KVSUnitRemap {
                    Origin = 105, Target = LadderUnitModel.Types.WXOR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WXOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WXOR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWXOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWXOR },
                    },
                } },
                { 57857, new KVSENRRemap {
                    Origin = 57857, Target = LadderUnitModel.Types.WXOR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WXOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WXOR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWXOR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWXOR },
                    },
                } },
                { 106, new KVSUnitRemap {
                    Origin = 106, Target = LadderUnitModel.Types.WINV,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.WINV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.WINV },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.DWINV, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.DWINV },
                    },
                } },
                { 107, new KVSSWAPRemap {
                    Origin = 107, Target = LadderUnitModel.Types.SWAP,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SWAP, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SWAP },
                        // KVSSWAPRemap writes S, K16, D: the words swap by a 16-bit rotation.
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.ROLD, IsUnsigned = true, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.ROLD, TempIn = "LD_T", TempOut = "LD_T" },
                        new KVSUnitSuffixRemap { Code = 4, Target = LadderUnitModel.Types.SWAPF },
                    },
                } },
                { 108, new KVSUnitRemap {
                    Origin = 108, Target = LadderUnitModel.Types.SHR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SHR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SHR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SHRD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SHRD },
                    },
                } },
                { 109, new KVSUnitRemap {
                    Origin = 109, Target = LadderUnitModel.Types.SHL,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SHL, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SHL },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SHLD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SHLD },
                    },
                } },
                { 57907, new KVSUnitRemap {
                    Origin = 57907, Target = LadderUnitModel.Types.SHR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SHR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SHR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SHRD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SHRD },
                    },
                } },
                { 57908, new KVSUnitRemap {
                    Origin = 57908, Target = LadderUnitModel.Types.SHL,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.SHL, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.SHL },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.SHLD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.SHLD },
                    },
                } },
                { 110, new KVSUnitRemap {
                    Origin = 110, Target = LadderUnitModel.Types.BITCOUNT,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.BITCOUNT, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.BITCOUNT },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.BITCOUNTD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.BITCOUNTD },
                    },
                } },
                { 111, new KVSUnitRemap {
                    Origin = 111, Target = LadderUnitModel.Types.BITCOUNT,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.BITCOUNT, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.BITCOUNT },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.BITCOUNTD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.BITCOUNTD },
                    },
                } },
                { 57860, new KVSUnitRemap {
                    Origin = 57860, Target = LadderUnitModel.Types.ROR,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.ROR, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.ROR },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.RORD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.RORD },
                    },
                } },
                { 57861, new KVSUnitRemap {
                    Origin = 57861, Target = LadderUnitModel.Types.ROL,
                    Suffixs = {
                        new KVSUnitSuffixRemap { Code = 0, Target = LadderUnitModel.Types.ROL, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 1, Target = LadderUnitModel.Types.ROL },
                        new KVSUnitSuffixRemap { Code = 2, Target = LadderUnitModel.Types.ROLD, IsUnsigned = true },
                        new KVSUnitSuffixRemap { Code = 3, Target = LadderUnitModel.Types.ROLD },
                    },
                } },
            };
            #endregion 指令的重映射

            #region 指令符合映射时，自定义执行内容的工具
            // Keys are a subset of UnitRemaps' keys. Each is paired there with its own remap
            // subclass: KVSBLDRemap, KVSBLDBRemap, KVSSFTRemap, KVSPMOVRemap, KVSBYLMOVRemap and
            // KVSBYBMOVRemap.
            UnitFuncCreators = new Dictionary<ushort, KVSConvertFuncCreator> {
                { 12, new KVSBLDFuncCreator() },
                { 13, new KVSBLDBFuncCreator() },
                { 68, new KVSSFTFuncCreator() },
                { 57856, new KVSPMOVFuncCreator() },
                { 58195, new KVSBYLMOVFuncCreator() },
                { 58196, new KVSBYBMOVFuncCreator() },
            }; 
            #endregion 指令符合映射时，自定义执行内容的工具
        }

        /// <summary>
        /// 根据 KVS 工程创建转换过程模型
        /// </summary>
        public KVSConvertProject(KVSProject _origin)
        {
            this.origin = _origin;
            this.modules = new List<KVSConvertModule>();
            this.remaps = new List<KVSValueRemapRange>();
            this.systemremaps = new List<KVSValueRemapRange>();
            this.uninsts = new List<KVSUnsupportedInstruction>();
            this.funcs = new List<KVSConvertFunc>();
            this.funcmacros = new List<KVSConvertFunctionalMacro>();
            this.unitfuncs = new Dictionary<ulong, KVSConvertUnitFunc>();
            this.uniqueunitfuncs = new List<KVSConvertUnitFunc>();
            this.scriptargs = new Dictionary<ulong, KVSScriptArg>();
            this.remapcontexts = new Dictionary<KVSUnit, KVSUnitRemapContext>();
            this.createvalues = new List<KVSCreateValue>();
            this.tempms = new List<KVSTemporaryValue>();
            this.tempds = new List<KVSTemporaryValue>();
            // Called before the instruction loop below asks any creator for functions. The SFT
            // creator is one of the static instances in UnitFuncCreators that every project
            // shares.
            KVSSFTFuncCreator.Reset();

            // 模块
            foreach (KVSModule m in origin.InitModules)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.InitModule));
            // Modules are appended in a fixed order: init, normal, hold, period, macro, hold
            // macro. Later name lookups use FirstOrDefault on this list, so if two modules share a
            // name, the one added first is found.
            foreach (KVSModule m in origin.Modules)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.Module));
            foreach (KVSModule m in origin.HoldModules)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.HoldModule));
            foreach (KVSModule m in origin.PeriodModules)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.PeriodModule));
            foreach (KVSModule m in origin.Macros)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.Macro));
            foreach (KVSModule m in origin.HoldMacros)
                this.modules.Add(new KVSConvertModule(this, m, KVSConvertModuleType.HoldMacro));

            // 脚本中使用的变量
            foreach (KVSConvertModule mod in this.modules)
            {
                // Script text sits on ladder lines, either as a zone script or as a rectangle
                // script. A line may hold both, and each one is scanned.
                foreach (KVSLadderLine line in mod.Origin.Ladder.Lines)
                {
                    if (line.IsZoneScript)
                        this.InitScript(mod, line.ZoneScript);
                    if (line.IsRectScript)
                        this.InitScript(mod, line.RectScript);
                }
            }
            // Each script operand is attached to the KVSValue it names, so that value counts as
            // referenced in the range loop below. Without this, a value used only in scripts would
            // fail the Args.Count check and get no target. The (uint) cast keeps only the low 32
            // bits of Offset, dropping any bit or index data that GetScriptArg stored above them.
            foreach (KVSScriptArg sarg in this.scriptargs.Values)
            {
                origin.GetValue(sarg.Core.Code, (uint)sarg.Core.Offset).Args.Add(sarg.Core);
            }

            // 变量映射范围
            KVSValueRemapRange rg = null;
            // srg gathers system values of the same area as rg. It exists only when the device
            // lists the area in a values-info entry, because it is made as a Clone of rg.
            KVSValueRemapRange srg = null;
            // steprg is one range for step operands across every area. Its bounds grow to cover
            // each step value seen.
            KVSValueRemapRange steprg = null;
            // rmp is the remap opened most recently. Following values whose offsets fall inside
            // its span join it instead of opening a new remap.
            KVSValueRemap rmp = null;
            KVSDevice dev = origin.Device;
            // Values are walked in the dictionary's enumeration order, and a new range opens
            // whenever a value falls outside the current one. Values of one area that are not
            // consecutive in this order therefore end up in separate ranges.
            foreach (KVSValue v in origin.Values.Values)
            {
                // Constants, and values that no instruction or script references, need no target
                // address.
                if (v.IsConst || v.Args.Count() == 0) continue;
                // rg?.Include gives null when rg is null, so the first value also takes this
                // branch.
                if (rg?.Include(v) != true)
                {
                    // A range is kept only if it received items. A range whose values all went to
                    // the step or system range is dropped.
                    if (rg != null && rg.Items.Count() > 0)
                        this.remaps.Add(rg);
                    if (srg != null && srg.Items.Count() > 0)
                        this.systemremaps.Add(srg);
                    // The range is keyed by the value's area code and the area name from
                    // KVSArg.GetCodeName; InitRemap switches on that name.
                    rg = new KVSValueRemapRange(this) { KVSBaseCode = v.Code, KVSBase = KVSArg.GetCodeName(v.Code) };
                    rmp = null; srg = null;
                    // The device's values-info entry that covers v sets the range bounds to the
                    // whole device area, not just the used offsets. With no matching entry the
                    // bounds are not set here and no system range is created.
                    KVSValuesInfo vsi = dev.VSIList.FirstOrDefault(_vsi => _vsi.Include(v));
                    if (vsi != null)
                    {
                        rg.KVSMinOffset = (int)vsi.MinOffset;
                        rg.KVSMaxOffset = (int)vsi.MaxOffset;
                        srg = rg.Clone();
                    }
                }
                // Opens a new remap unless v lies in [OriginOffset, OriginOffset + Number) of the
                // current one. For example, a remap at DM100 with Number 8 absorbs DM103 but not
                // DM108.
                if (rmp == null || (long)v.Offset < rmp.OriginOffset || (long)v.Offset >= rmp.OriginOffset + rmp.Number)
                {
                    // A value counts as a step operand if any referencing instruction has code 70,
                    // 72 or 73, which UnitRemaps sends to STL, STL and KVSJMPRemap. Script args
                    // have no Parent, so they give null here.
                    bool isstep = false;
                    foreach (KVSArg arg in v.Args)
                    {
                        ushort? code = arg?.Parent?.Code;
                        if (code == 70 || code == 72 || code == 73)
                            isstep = true;
                    }
                    if (isstep)
                    {
                        // Created at the first step value, with both bounds at that value's
                        // offset. The Min and Max below widen it even across areas, while its base
                        // code stays that of the first step value.
                        if (steprg == null)
                        {
                            steprg = new KVSValueRemapRange(this)
                            {
                                KVSBaseCode = v.Code,
                                KVSBase = KVSArg.GetCodeName(v.Code),
                                KVSMinOffset = (int)v.Offset,
                                KVSMaxOffset = (int)v.Offset
                            };
                        }
                        steprg.KVSMinOffset = Math.Min(steprg.KVSMinOffset, (int)v.Offset);
                        steprg.KVSMaxOffset = Math.Max(steprg.KVSMaxOffset, (int)v.Offset);
                        // rmp now belongs to steprg, so the Dict filling below writes into the
                        // step range rather than rg.
                        rmp = new KVSValueRemap(steprg, v);
                        steprg.Items.Add(rmp);
                    }
                    else if (v.SystemValue != null && srg != null)
                    {
                        // System values go to the system range when one exists. If the area has no
                        // values-info entry, they fall through to the ordinary range.
                        rmp = new KVSValueRemap(srg, v);
                        srg.Items.Add(rmp);
                    }
                    else
                    {
                        rmp = new KVSValueRemap(rg, v);
                        rg.Items.Add(rmp);
                    }
                    foreach (KVSArg arg in v.Args)
                    {
                        KVSArgFormat af = arg.Format;
                        if (af == null) continue;
                        // Number is the widest span any referencing arg needs: CountBase plus
                        // CountFactor times the instruction's constant operand CountID. For example,
                        // base 0, factor 1 and a constant 8 give 8. A non-constant count sets
                        // HasVarNumber, which makes _AutoRemap spread targets in proportion.
                        int number = af.CountBase;
                        // CountID indexes the parent instruction's operands. An ID outside that
                        // list leaves number at CountBase.
                        if (af.CountID >= 0 && af.CountID < arg.Parent.Args.Count())
                        {
                            KVSArg carg = arg.Parent.Args[af.CountID];
                            if (carg.IsConst)
                                number += (int)(af.CountFactor * (long)carg.OffsetBase);
                            else
                                rmp.HasVarNumber = true;
                        }
                        // Number and MarginBack only grow, so the widest demand among all
                        // referencing instructions wins. _AutoRemap leaves MarginBack free offsets
                        // in front of the remap when it packs.
                        rmp.Number = Math.Max(rmp.Number, number);
                        rmp.MarginBack = Math.Max(rmp.MarginBack, af.CountBack);
                    }
                    // Each offset the remap covers points back to it in its range's Dict, which
                    // Remap uses to find the remap for any offset inside the span. An offset
                    // already claimed by an earlier remap keeps that remap. For example,
                    // OriginOffset 10 and Number 4 register offsets 10, 11, 12 and 13.
                    for (int i = rmp.OriginOffset; i < rmp.OriginOffset + rmp.Number; i++)
                    {
                        if (!rmp.Parent.Dict.ContainsKey(i))
                            rmp.Parent.Dict.Add(i, rmp);
                    }
                }
            }
            // Flushes the last open ranges. The step range is also added to remaps and kept in rgs
            // so that InitRemap and AutoRemap can treat it separately.
            if (rg != null && rg.Items.Count() > 0)
                this.remaps.Add(rg);
            if (srg != null && srg.Items.Count() > 0)
                this.systemremaps.Add(srg);
            if (steprg != null && steprg.Items.Count() > 0)
            {
                this.rgs = steprg;
                this.remaps.Add(steprg);
            }

            // Picks the default target model. The setter calls InitRemap, which needs remaps and
            // rgs filled above, and AutoRemap then needs the range fields that InitRemap sets.
            this.TargetPLCType = this.List_TargetPLCTypes.FirstOrDefault(pt => pt.Type == EnumPLCType.FGs_32MT_A);
            this.AutoRemap();

            // 不支持的指令
            foreach (KVSUnsupportedInstruction ui in UnsupportedInstructions.Values)
                ui.HasVisit = false;
            // HasVisit lives on the static table entries that every project shares, so it is
            // cleared first. Each unsupported code found is then listed once, in order of first
            // appearance.
            foreach (KVSConvertModule mod in this.modules)
            {
                foreach (KVSUnit unit in mod.Origin.Ladder.Children)
                {
                    KVSUnsupportedInstruction ui = null;
                    if (UnsupportedInstructions.TryGetValue(unit.Code, out ui) && !ui.HasVisit)
                    {
                        ui.HasVisit = true;
                        this.uninsts.Add(ui);
                    }
                }
            }

            // 指令映射
            foreach (KVSConvertModule mod in this.modules)
            {
                KVSLadder ladder = mod.Origin.Ladder;
                for (int y = 0; y < ladder.RowCount; y++)
                {
                    // Cells on script-generated lines get no remap context.
                    if (ladder.Lines[y].IsScriptGenerated) continue;
                    for (int x = 0; x < ladder.ColCount; x++)
                    {
                        KVSUnit unit = ladder.Children[x, y];
                        KVSUnitRemap remap = null;
                        // Empty cells and codes without an entry in UnitRemaps are passed over
                        // here; unsupported codes were already listed above.
                        if (unit == null || !UnitRemaps.TryGetValue(unit.Code, out remap)) continue;
                        // GetContext can decline a cell by returning null. That cell then gets no
                        // context, no created values and no helper function.
                        KVSUnitRemapContext ctx = remap.GetContext(this, unit);
                        if (ctx == null) continue;
                        // AutoCreateValue later walks these contexts to fill in their used values.
                        this.remapcontexts.Add(unit, ctx);
                        // Codes 57607 and 57608 are handled in UnitRemaps by KVSMDSTRTRemap and
                        // KVSMDSTOPRemap. Their first argument names a module, and that module
                        // gets at most one hold with one created Boolean, however many cells name
                        // it.
                        if (unit.Code == 57607 || unit.Code == 57608)
                        {
                            // Module names are compared exactly. A name that matches no module
                            // creates nothing, and AutoCreateValue then writes "???" for it.
                            KVSConvertModule m = this.modules.FirstOrDefault(__mod => __mod.Origin.Name.Equals(unit.Args[0].Text));
                            if (m != null && m.Holds.Count() == 0)
                            {
                                KVSConvertModuleHold hold = new KVSConvertModuleHold(m);
                                KVSCreateValue cv = new KVSCreateValue("自保持条件", string.Format("模块 {0} 的自保持条件", m.Origin.Name), ValueModel.Types.Boolean, 0);
                                hold.StartUnit = unit;
                                hold.UsedValue = cv;
                                m.Holds.Add(hold);
                                this.createvalues.Add(cv);
                            }
                        }
                        else if (unit.Code == 57605 || unit.Code == 57606)
                        {
                            // Codes 57605 and 57606 are handled by KVSMSTRTRemap and KVSMENDRemap.
                            // They get one hold per distinct argument list, so the same macro
                            // called with different operands gets separate Boolean conditions.
                            KVSConvertModule m = this.modules.FirstOrDefault(__mod => __mod.Origin.Name.Equals(unit.Args[0].Text));
                            if (m != null)
                            {
                                StringBuilder sb = new StringBuilder();
                                // Arguments after the first are joined with commas in their
                                // ToString form; operands DM0 and R100 give the key "DM0,R100".
                                // AutoCreateValue rebuilds the same string to find the hold again,
                                // so the two builders must stay identical.
                                for (int i = 1; i < unit.Args.Count(); i++)
                                {
                                    if (sb.Length > 0)
                                    {
                                        sb.Append(",");
                                    }
                                    sb.Append(unit.Args[i]);
                                }
                                string args = sb.ToString();
                                if (m.Holds.FirstOrDefault(_hold => _hold.Arguments.Equals(args)) == null)
                                {
                                    KVSConvertModuleHold hold = new KVSConvertModuleHold(m);
                                    KVSCreateValue cv = new KVSCreateValue("自保持条件", string.Format("宏 {0}({1}) 的自保持条件", m.Origin.Name, args), ValueModel.Types.Boolean, 0);
                                    hold.Arguments = args;
                                    hold.StartUnit = unit;
                                    hold.UsedValue = cv;
                                    m.Holds.Add(hold);
                                    this.createvalues.Add(cv);
                                }
                            }
                        }
                        else
                        {
                            // Temporaries are counted per instruction, not created per
                            // instruction. The shared pools tempms and tempds only grow to the
                            // largest count any single instruction needs, and AutoCreateValue
                            // hands out the same slots to every instruction starting from index 0.
                            int tempmcount = 0;
                            int tempdcount = 0;
                            foreach (KVSUnitRemapUsedValue uv in ctx.UsedValues)
                            {
                                // Locals (even those also marked temporary) are named in AutoCreateValue.
                                if (uv.Format.IsLocal) continue;
                                if (uv.Format.IsTemporary)
                                {
                                    // Word and Unsigned take one D slot, while Long, Double and
                                    // Float take two. For example, one Boolean, one Word and one
                                    // Float temporary give tempmcount 1 and tempdcount 3.
                                    switch (uv.Format.ValueType)
                                    {
                                        case ValueModel.Types.Boolean:
                                            tempmcount++;
                                            break;
                                        case ValueModel.Types.Word:
                                        case ValueModel.Types.Unsigned:
                                            tempdcount++;
                                            break;
                                        case ValueModel.Types.Long:
                                        case ValueModel.Types.Double:
                                        case ValueModel.Types.Float:
                                            tempdcount += 2;
                                            break;
                                    }
                                    continue;
                                }
                                // Each used value that is neither temporary nor local gets its own
                                // created value. AutoCreateValue addresses it later and writes the
                                // address back through RelativeContext.
                                KVSCreateValue cv = new KVSCreateValue(uv.Name, uv.Format.Description, uv.Format.ValueType, 0);
                                cv.RelativeContext = uv;
                                this.createvalues.Add(cv);
                            }
                            // Each extra timer or counter a context asks for becomes a Word
                            // created value. AutoCreateValue numbers these after the highest
                            // mapped T or C target.
                            foreach (KVSUnitRemapUsedTimer ut in ctx.UsedTimers)
                            {
                                KVSCreateValue cv = new KVSCreateValue("额外定时器", string.Format("给{0}使用的额外定时器", unit.Format.Name), ValueModel.Types.Word, 0);
                                cv.RelativeContext = ut;
                                cv.TargetBase = cv.GetDefaultBase();
                                this.createvalues.Add(cv);
                            }
                            foreach (KVSUnitRemapUsedCounter uc in ctx.UsedCounters)
                            {
                                KVSCreateValue cv = new KVSCreateValue("额外计数器", string.Format("给{0}使用的额外计数器", unit.Format.Name), ValueModel.Types.Word, 0);
                                cv.RelativeContext = uc;
                                cv.TargetBase = cv.GetDefaultBase();
                                this.createvalues.Add(cv);
                            }
                            // New pool slots are appended only while the pool is shorter than this
                            // instruction's need. The KVSCreateValue made here is linked to its
                            // slot through RelativeContext instead of being added to createvalues;
                            // the pools' UsedValue entries are appended once, after all cells.
                            while (this.tempms.Count < tempmcount)
                            {
                                KVSCreateValue cv = new KVSCreateValue("临时位", "指令使用的临时位", ValueModel.Types.Boolean, 0);
                                KVSTemporaryValue tv = new KVSTemporaryValue();
                                cv.RelativeContext = tv;
                                this.tempms.Add(tv);
                            }
                            while (this.tempds.Count < tempdcount)
                            {
                                KVSCreateValue cv = new KVSCreateValue("临时字", "指令使用的临时字", ValueModel.Types.Word, 0);
                                KVSTemporaryValue tv = new KVSTemporaryValue();
                                cv.RelativeContext = tv;
                                this.tempds.Add(tv);
                            }
                            // Shared helper functions are cached under a 64-bit key. Unique ones
                            // are made fresh for each cell that asks for one.
                            if (ctx.IsNeedUnitFunc)
                            {
                                KVSConvertUnitFunc func = null;
                                KVSConvertFuncCreator creator = null;
                                uint flag = ctx.UnitFuncFlag;
                                ushort level = ctx.UnitFuncLevel;
                                // Level fills bits 48–63, code bits 32–47 and flag bits 0–31;
                                // because flag is a uint and code a ushort, the parts never
                                // overlap. Example: level 1, code 68 and flag 3 give
                                // 0x0001004400000003.
                                ulong key = ((ulong)level << 48) + ((ulong)unit.Code << 32) + flag;
                                if (ctx.IsNeedUnitFuncUnique)
                                {
                                    // A code missing from UnitFuncCreators leaves func null, so
                                    // the context's UnitFunc is set to null.
                                    if (UnitFuncCreators.TryGetValue(unit.Code, out creator))
                                    {
                                        func = creator.ToUnitFuncUnique(unit);
                                        this.uniqueunitfuncs.Add(func);
                                    }
                                }
                                else if (!this.unitfuncs.TryGetValue(key, out func) && UnitFuncCreators.TryGetValue(unit.Code, out creator))
                                {
                                    // Only the first cell with a given key creates the function.
                                    // Later cells with the same level, code and flag reuse it from
                                    // unitfuncs.
                                    func = creator.ToUnitFunc(level, flag);
                                    this.unitfuncs.Add(key, func);
                                }
                                ctx.UnitFunc = func;
                            }
                        }
                    }
                }
            }
            // Pool temporaries are added last, after every per-instruction value, so
            // AutoCreateValue gives them addresses after those values in each area.
            this.createvalues.AddRange(this.tempms.Select(t => t.UsedValue));
            this.createvalues.AddRange(this.tempds.Select(t => t.UsedValue));
        }
        #endregion 构造函数

        #region 属性
        public KVSProject Origin { get { return this.origin; } }

        /// <summary>
        /// Returns PLCType.List itself.
        /// </summary>
        public IList<PLCType> List_TargetPLCTypes { get { return PLCType.List; } }
        /// <summary>
        /// Setting the model looks up its device, rebinds every range through InitRemap and raises
        /// change events for TargetPLCType and TargetPLCDev. It does not call AutoRemap, so earlier
        /// target offsets remain until AutoRemap runs again.
        /// </summary>
        public PLCType TargetPLCType
        {
            get { return this.targetplctype; }
            set 
            {
                // targetplcdev must be set before InitRemap, which reads its X, Y, T, C, S, M and
                // D ranges.
                this.targetplctype = value;
                this.targetplcdev = DeviceManager.GetDeviceByType(value);
                this.InitRemap();
                this.IvProp("TargetPLCType");
                this.IvProp("TargetPLCDev");
            }
        }
        public PLCDevice TargetPLCDev { get { return this.targetplcdev; } }

        /// <summary>
        /// These properties return the model's own collections, so changes made through them change
        /// this model.
        /// </summary>
        public IList<KVSConvertModule> Modules { get { return this.modules; } }
        public IList<KVSValueRemapRange> Remaps { get { return this.remaps; } }
        public IList<KVSValueRemapRange> SystemRemaps { get { return this.systemremaps; } }
        public IList<KVSUnsupportedInstruction> UnInsts { get { return this.uninsts; } }
        public IList<KVSConvertFunc> Funcs { get { return this.funcs; } }
        public IList<KVSConvertFunctionalMacro> FuncMacros { get { return this.funcmacros; } }
        public IList<KVSCreateValue> CreateValues { get { return this.createvalues; } }
        public IList<KVSTemporaryValue> TempMs { get { return this.tempms; } }
        public IList<KVSTemporaryValue> TempDs { get { return this.tempds; } }
        public IDictionary<ulong, KVSConvertUnitFunc> UnitFuncs { get { return this.unitfuncs; } }
        public IList<KVSConvertUnitFunc> UniqueUnitFuncs { get { return this.uniqueunitfuncs; } }
        public IDictionary<ulong, KVSScriptArg> ScriptArgs { get { return this.scriptargs; } }
        public IDictionary<KVSUnit, KVSUnitRemapContext> RemapContexts { get { return this.remapcontexts; } }
        #endregion 属性

        #region 方法
        /// <summary>
        /// 初始化目标重映射设置
        /// </summary>
        public void InitRemap()
        {
            // All bindings are cleared first, so an area that matches nothing in this call holds
            // null rather than a range bound by a previous call.
            this.rgxr = null;
            this.rgyr = null;
            this.rgr = null;
            this.rgmr = null;
            this.rgcr = null;
            this.rgdm = null;
            this.rgcm = null;
            this.rgtm = null;
            this.rgctc = null;
            this.rgt = null;
            this.rgc = null;
            this.rgcth = null;
            this.syscr = null;
            this.syscm = null;

            // The general M and D pools span 0 to 8000. System values are placed above them, from
            // 8000 up to the device's end.
            this.irgm = new IntRange(0, 8000);
            this.irgd = new IntRange(0, 8000);

            // When several ranges share a base, the field keeps the last one seen.
            foreach (KVSValueRemapRange rrg in this.remaps)
            {
                if (rrg == this.rgs) continue;
                switch (rrg.KVSBase)
                {
                    case "R":
                        // An R range goes to X if all its bounds lie in 0–79, to Y if they lie in
                        // 80–159, and otherwise to M; a range crossing 79/80 goes to M. _AutoRemap
                        // subtracts 80 or 160 to match these splits.
                        if (rrg.KVSMinOffset >= 0 && rrg.KVSMaxOffset <= 79)
                        {
                            this.rgxr = rrg;
                            rrg.SetSamRange("X", this.targetplcdev.XRange);
                        }
                        else if (rrg.KVSMinOffset >= 80 && rrg.KVSMaxOffset <= 159)
                        {
                            this.rgyr = rrg;
                            rrg.SetSamRange("Y", this.targetplcdev.YRange);
                        }
                        else
                        {
                            this.rgr = rrg;
                            rrg.SetSamRange("M", irgm);
                        }
                        break;
                    case "MR":
                        this.rgmr = rrg;
                        rrg.SetSamRange("M", irgm);
                        break;
                    case "CR":
                        this.rgcr = rrg;
                        rrg.SetSamRange("M", irgm);
                        break;
                    case "DM":
                        this.rgdm = rrg;
                        rrg.SetSamRange("D", irgd);
                        break;
                    case "CM":
                        this.rgcm = rrg;
                        rrg.SetSamRange("D", irgd);
                        break;
                    case "TM":
                        this.rgtm = rrg;
                        rrg.SetSamRange("D", irgd);
                        break;
                    case "T":
                        this.rgt = rrg;
                        rrg.SetSamRange("T", this.targetplcdev.TRange);
                        break;
                    case "C":
                        this.rgc = rrg;
                        rrg.SetSamRange("C", this.targetplcdev.CRange);
                        break;
                    case "CTH":
                        this.rgcth = rrg;
                        // CTH is pinned to C235–C255 with no device lookup. AutoRemap lays out no
                        // targets for it.
                        rrg.SamBase = "C";
                        rrg.SamMinOffset = 235;
                        rrg.SamMaxOffset = 255;
                        break;
                    case "CTC":
                        this.rgctc = rrg;
                        rrg.SetSamRange("D", irgd);
                        break;
                    // Any other base gets no target area and is not laid out by AutoRemap.
                    default:
                        rrg.SamBase = null;
                        break;
                }
            }

            // The switch skips the step range, which is also in remaps; it gets the S area here.
            if (rgs != null)
                rgs.SetSamRange("S", this.targetplcdev.SRange);

            // R and CR system values share one M range above 8000, and DM and CM share one D
            // range. If both bases of a pair occur, the later one in systemremaps takes the field.
            foreach (KVSValueRemapRange srg in this.systemremaps)
            {
                switch (srg.KVSBase)
                {
                    case "R":
                    case "CR":
                        this.syscr = srg;
                        syscr.SamBase = "M";
                        syscr.SamMinOffset = 8000;
                        // The maximum is End − 1, which treats the device range end as exclusive,
                        // the same cap _AutoRemap uses.
                        syscr.SamMaxOffset = (int)this.targetplcdev.MRange.End - 1;
                        break;
                    case "DM":
                    case "CM":
                        this.syscm = srg;
                        syscm.SamBase = "D";
                        syscm.SamMinOffset = 8000;
                        syscm.SamMaxOffset = (int)this.targetplcdev.DRange.End - 1;
                        break;
                }
            }
        }

        /// <summary>
        /// 自动重映射
        /// </summary>
        public void AutoRemap()
        {
            // Each target area is laid out on its own. Groups passed together (R, MR and CR into
            // M; DM, CM, TM and CTC into D) are packed one after another in argument order.
            this._AutoRemap(this.targetplcdev.XRange, rgxr);
            this._AutoRemap(this.targetplcdev.YRange, rgyr);
            this._AutoRemap(this.irgm, rgr, rgmr, rgcr);
            this._AutoRemap(this.irgd, rgdm, rgcm, rgtm, rgctc);
            this._AutoRemap(this.targetplcdev.CRange, rgc);
            this._AutoRemap(this.targetplcdev.TRange, rgt);
            // The step range always takes the packing layout, because its SamBase is S.
            this._AutoRemap(this.targetplcdev.SRange, rgs);

            // System values get fixed names afterwards, apart from the sequential layouts above.
            this._SysRemap(this.syscm, this.syscr);
        }

        /// <summary>
        /// 目标映射是否将会超出范围
        /// </summary>
        public bool IsRemapExceed()
        {
            // Returns true when any group's total source span exceeds its target's Count, the same
            // test _AutoRemap uses to switch to packing. The step range and system ranges are not
            // checked. Example: DM bounds 0–9999 alone sum to 10000, more than the 0–8000 pool.
            bool a = false;
            a |= this._IsRemapExceed(this.targetplcdev.XRange, rgxr);
            a |= this._IsRemapExceed(this.targetplcdev.YRange, rgyr);
            a |= this._IsRemapExceed(this.irgm, rgr, rgmr, rgcr);
            a |= this._IsRemapExceed(this.irgd, rgdm, rgcm, rgtm, rgctc);
            a |= this._IsRemapExceed(this.targetplcdev.CRange, rgc);
            a |= this._IsRemapExceed(this.targetplcdev.TRange, rgt);
            return a;
        }

        /// <summary>
        /// Lays the given source ranges into one target range in order, setting each remap's
        /// HasTarget, Mode and TargetOffset. cur is the next free target offset and carries over
        /// from one range to the next. When the source spans fit the target and the area is not S,
        /// offsets keep their spacing; otherwise remaps are packed tightly, or spread in proportion
        /// after a remap of variable size.
        /// </summary>
        protected void _AutoRemap(IntRange tr, params KVSValueRemapRange[] ranges)
        {
            int cur = (int)tr.Start;
            int num = 0;
            // ct0 and ct1 are the second and third timer pools, starting at 200 and 250. cur
            // serves as the first pool below 200.
            int ct0 = 0x0c8;
            int ct1 = 0x0fa;
            foreach (KVSValueRemapRange rrg in ranges)
            {
                if (rrg != null)
                {
                    // num adds each range's full bounds, KVSMinOffset to KVSMaxOffset inclusive,
                    // not only the used offsets; an R range of 80–159 adds 80.
                    num += rrg.KVSMaxOffset - rrg.KVSMinOffset + 1;
                    foreach (KVSValueRemap rmp in rrg.Items)
                    {
                        // Targets are cleared first, so a remap that finds no room below ends
                        // without one.
                        rmp.HasTarget = false;
                    }
                }
            }

            foreach (KVSValueRemapRange rrg in ranges)
            {
                if (rrg != null)
                {
                    // start marks where this range begins in the target; offsets kept in place are
                    // measured from it.
                    int start = cur;
                    KVSValueRemap prev = null;
                    foreach (KVSValueRemap rmp in rrg.Items)
                    {
                        // Timers are placed by the kind of instruction that uses them, not by
                        // their source offset.
                        if (rrg.KVSBase == "T")
                        {
                            // Only the first arg whose parent has code 52, 53 or 54 picks the
                            // pool. A timer referenced only by other instructions or by scripts
                            // (whose args have no parent) gets no target.
                            foreach (KVSArg arg in rmp.Origin.Args)
                            {
                                bool b = false;
                                switch (arg.Parent?.Code)
                                {
                                    case 52:
                                        b = true;
                                        // The first pool runs from the start of the target T range
                                        // up to 199. Once it is full, further timers of this kind
                                        // get no target.
                                        if (cur < 200)
                                        {
                                            rmp.HasTarget = true;
                                            rmp.Mode = KVSValueRemapMode.Setting;
                                            rmp.TargetOffset = cur++;
                                        }
                                        break;
                                    case 53:
                                        b = true;
                                        if (ct0 < 250)
                                        {
                                            rmp.HasTarget = true;
                                            rmp.Mode = KVSValueRemapMode.Setting;
                                            rmp.TargetOffset = ct0++;
                                        }
                                        break;
                                    case 54:
                                        b = true;
                                        if (ct1 < 256)
                                        {
                                            rmp.HasTarget = true;
                                            rmp.Mode = KVSValueRemapMode.Setting;
                                            rmp.TargetOffset = ct1++;
                                        }
                                        break;
                                }
                                if (b)
                                    break;
                            }
                        }
                        else
                        {
                            // tmp defaults to one past cur and is overwritten by whichever branch
                            // runs.
                            int tmp = cur + 1;
                            // Offsets are kept in place only when the whole group fits and the
                            // area is not S.
                            if (num <= tr.Count && !rrg.SamBase.Equals("S"))
                            {
                                // Target = start + source offset, less 80 for R mapped to Y and
                                // less 160 for R mapped to M. For example, start 0 and R85 in the
                                // Y range give offset 5, and DM120 with start 300 gives 420.
                                cur = start + ((rrg.KVSBase.Equals("R") && rrg.SamBase.Equals("Y")) ? (rmp.OriginOffset - 80) : (rrg.KVSBase.Equals("R") && rrg.SamBase.Equals("M")) ?
                                    (rmp.OriginOffset - 160) : rmp.OriginOffset);
                                rmp.HasTarget = true;
                                // The first remap of the range is marked Setting and later ones
                                // StayRelate.
                                rmp.Mode = prev == null ? KVSValueRemapMode.Setting : KVSValueRemapMode.StayRelate;
                                rmp.TargetOffset = cur;
                            }
                            else
                            {
                                // After a variable-size remap, the gap in source offsets is scaled
                                // by tr.Count / num. Example: a gap of 100, target Count 8000 and
                                // num 16000 give 50.
                                if (prev != null && prev.HasVarNumber)
                                {
                                    tmp = cur + (int)((double)(rmp.OriginOffset - prev.OriginOffset) * tr.Count / num);
                                    rmp.Mode = KVSValueRemapMode.Setting;
                                }
                                else
                                {
                                    if (prev != null)
                                    {
                                        // After a fixed-size remap, the next one starts right
                                        // after it, plus its own MarginBack. For example, prev at
                                        // 10 with Number 4 and MarginBack 0 gives 14.
                                        tmp = cur + prev.Number + rmp.MarginBack;
                                        rmp.Mode = KVSValueRemapMode.AlignFront;
                                    }
                                    else
                                    {
                                        // The first remap starts at start + MarginBack. The Max
                                        // below lifts this to start + MarginBack + 1, because cur
                                        // equals start at that point.
                                        tmp = start + rmp.MarginBack;
                                        rmp.Mode = KVSValueRemapMode.Setting;
                                    }
                                }
                                // Each placement moves at least MarginBack + 1 past cur and is
                                // capped at End − 1.
                                tmp = Math.Max(tmp, cur + rmp.MarginBack + 1);
                                tmp = Math.Min(tmp, (int)tr.End - 1);
                                // Once the cap is reached, tmp equals cur and the remap is left
                                // without a target; later remaps in the group fail the same way.
                                if (tmp > cur)
                                {
                                    rmp.HasTarget = true;
                                    rmp.TargetOffset = tmp;
                                    cur = tmp;
                                }
                            }
                        }
                        prev = rmp;
                    }
                    // The tail step moves cur past the last remap, so the next range in the group
                    // starts after it. It advances by prev.Number, or by the scaled rest of the
                    // source span after a variable-size remap, by at least 1 and never beyond End
                    // − 1. Example: prev at 14 with Number 4 leaves cur at 18.
                    if (prev != null)
                    {
                        int tmp = cur + 1;
                        if (prev.HasVarNumber)
                        {
                            tmp = cur + (int)((double)(rrg.KVSMaxOffset - prev.OriginOffset + 1) * tr.Count / num);
                        }
                        else
                        {
                            tmp = cur + prev.Number;
                        }
                        tmp = Math.Max(tmp, cur + 1);
                        tmp = Math.Min(tmp, (int)tr.End - 1);
                        cur = tmp;
                    }
                }
            }
        }

        /// <summary>
        /// Gives system-value remaps fixed targets from SystemDefaultRemaps, looked up by SysCode.
        /// All items are cleared first, so codes without a default end with no target and
        /// AutoAdjust off.
        /// </summary>
        protected void _SysRemap(params KVSValueRemapRange[] ranges)
        {
            foreach (KVSValueRemapRange rrg in ranges)
            {
                if (rrg != null)
                {
                    foreach (KVSValueRemap rmp in rrg.Items)
                    {
                        rmp.HasTarget = false;
                        rmp.AutoAdjust = false;
                    }
                }
            }

            foreach (KVSValueRemapRange rrg in ranges)
            {
                if (rrg != null)
                {
                    foreach (KVSValueRemap rmp in rrg.Items)
                    {
                        KVSSystemValue sv = rmp?.Origin?.SystemValue;
                        KVSSystemDefaultRemap def = null;
                        if (sv != null && SystemDefaultRemaps.TryGetValue(sv.SysCode, out def))
                        {
                            rmp.HasTarget = true;
                            rmp.Target = def.Target;
                            // Target is whatever the entry holds, which is null for the AutoAdjust
                            // entries in the table.
                            rmp.AutoAdjust = def.AutoAdjust;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same span sum as _AutoRemap, so a true result here means that group was packed
        /// rather than kept in place.
        /// </summary>
        protected bool _IsRemapExceed(IntRange tr, params KVSValueRemapRange[] ranges)
        {
            int num = 0;
            foreach (KVSValueRemapRange rrg in ranges)
            {
                if (rrg != null)
                {
                    num += rrg.KVSMaxOffset - rrg.KVSMinOffset + 1;
                }
            }
            return num > tr.Count;
        }

        /// <summary>
        /// 将 KVS 中变量替换为目标工程中的变量
        /// </summary>
        public bool Remap(KVSArg a, ValueFormat target, out string text)
        {
            // Constants return true at once, with text chosen by the arg's code: 10, 11 and 13
            // give decimal K, 12 four hex digits, 14 eight, 15 a float and 42 a double built from
            // the offset. Example: code 12 with OffsetBase 255 gives "H00FF".
            if (a.IsConst)
            {
                switch (a.Code)
                {
                    case 10:
                    case 11:
                    case 13:
                        text = string.Format("K{0}", a.OffsetBase);
                        break;
                    case 12:
                        text = string.Format("H{0:X4}", a.OffsetBase);
                        break;
                    case 14:
                        text = string.Format("H{0:X8}", a.OffsetBase);
                        break;
                    case 15:
                        text = string.Format("K{0}", ValueConverter.UIntToFloat(a.OffsetBase));
                        break;
                    case 42:
                        text = string.Format("K{0}", ValueConverter.Int64ToDouble((long)a.Offset));
                        break;
                    default:
                        text = string.Format("K{0}", a.OffsetBase);
                        break;
                }
                return true;
            }
            else
            {
                // text starts as the source spelling, so when the method returns false the caller
                // still holds the original operand text.
                text = a.ToString();
                KVSValue v = this.origin.GetValue(a.Code, a.OffsetBase);
                KVSValueRemap r = null;
                // System values are searched in systemremaps, others in remaps. The range must
                // match the area code and hold the offset in its Dict. The lambda's out parameter
                // leaves r as the remap from the range that matched, and the (int) cast keeps only
                // the low 32 bits of Offset.
                KVSValueRemapRange rg = (v.SystemValue == null ? remaps : systemremaps)?.FirstOrDefault(_r => _r.KVSBaseCode == a.CodeBase && _r.Dict.TryGetValue((int)a.Offset, out r));
                // The method fails when no range covers the offset, or when AutoRemap could not
                // place the covering remap.
                if (rg == null)
                {
                    return false;
                }
                else if (!r.HasTarget)
                {
                    return false;
                }
                else
                {
                    // Target offset = source offset − remap origin + remap target. Example: a
                    // remap from DM100 to D20 turns DM105 into D25.
                    text = string.Format("{0}{1}", rg.SamBase, rg.SamOffsetToString((int)(a.OffsetBase - r.OriginOffset + r.TargetOffset)));
                    switch (rg.SamBase)
                    {
                        case "X":
                        case "Y":
                        case "M":
                        case "S":
                            // A bit area used as a word or double-word operand gets a K16 or K32
                            // prefix, for example K16M40. A float operand on a bit area is
                            // refused.
                            switch (target.Type)
                            {
                                case ValueModel.Types.Word:
                                case ValueModel.Types.Unsigned:
                                    text = "K16" + text;
                                    break;
                                case ValueModel.Types.Double:
                                case ValueModel.Types.Long:
                                    text = "K32" + text;
                                    break;
                                case ValueModel.Types.Float:
                                    return false;
                            }
                            break;
                        case "C":
                        case "T":
                            // Timers and counters used as numbers become their value register,
                            // such as TV25 or CV25. Boolean use keeps the plain T or C name built
                            // above.
                            switch (target.Type)
                            {
                                case ValueModel.Types.Word:
                                case ValueModel.Types.Unsigned:
                                case ValueModel.Types.Long:
                                case ValueModel.Types.Double:
                                    text = string.Format("{0}V{1}", rg.SamBase, a.OffsetBase - r.OriginOffset + r.TargetOffset);
                                    break;
                                case ValueModel.Types.Float:
                                    return false;
                            }
                            break;
                        case "D":
                        case "AI":
                        case "AO":
                        case "V":
                        case "Z":
                            // A word area used as a bit gets a bit suffix: the bit index from
                            // OffsetMask when flag 2048 is set, otherwise bit 0. For example,
                            // D25.3 or D25.0.
                            if (target.Type == ValueModel.Types.Boolean)
                            {
                                if ((a.CodeMask & 2048) != 0)
                                {
                                    text = string.Format("{0}.{1}", text, a.OffsetMask);
                                }
                                else
                                {
                                    text = text + ".0";
                                }
                            }
                            break;
                    }
                    // Flag 256 adds an index suffix: OffsetMask above 8 becomes Z(n − 8),
                    // otherwise V(n). For example, OffsetMask 11 appends Z3 and 2 appends V2.
                    // GetScriptArg's 768 flag also contains bit 256.
                    if ((a.CodeMask & 256) != 0)
                    {
                        if (a.OffsetMask > 8)
                        {
                            text = string.Format("{0}Z{1}", text, a.OffsetMask - 8);
                        }
                        else
                        {
                            text = string.Format("{0}V{1}", text, a.OffsetMask);
                        }
                    }
                    return true;
                }
            }
        }

        /// <summary>
        /// 初始化转换脚本
        /// </summary>
        public void InitScript(KVSConvertModule mod, string text)
        {
            // s is the start index of the word being read, or −1 between words.
            int s = -1;
            // The loop runs one step past the end with a '\n' sentinel, so the final word is
            // flushed like any other.
            for (int i = 0; i < text.Length + 1; i++)
            {
                char ch = (i < text.Length) ? text[i] : '\n';
                switch (ch)
                {
                    case '\t':
                    case '\n':
                    case '\r':
                    case ' ':
                        if (s >= 0)
                        {
                            string word = text.Substring(s, i - s);
                            ValueFormat target;
                            // Words that parse as operands are collected; any other word is
                            // ignored here.
                            KVSScriptArg r = this.GetScriptArg(word, out target);
                            if (r != null)
                            {
                                // Key = CodeBase in the high half plus Offset. A word seen again
                                // adds nothing, so the first parse is kept.
                                ulong k = ((ulong)r.Core.CodeBase << 32) + r.Core.Offset;
                                if (!this.scriptargs.ContainsKey(k))
                                {
                                    this.scriptargs.Add(k, r);
                                }
                            }
                            s = -1;
                        }
                        break;
                    // '(' discards the word in progress, so a name written right before a bracket
                    // is not taken as an operand.
                    case '(':
                        s = -1;
                        break;
                    // ')' neither starts nor ends a word.
                    case ')':
                        break;
                    default:
                        if (s < 0)
                        {
                            s = i;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Rewrites a line or rectangle script word by word into target operands. It scans like
        /// InitScript, but copies separators and brackets into the output.
        /// </summary>
        public KVSConvertFunc CreateScriptFunc(KVSConvertModule mod, string text, Enum_KVSConvertFunc_TaskType tasktype)
        {
            // Only line and rectangle scripts are rewritten; any other task type goes straight to
            // the return.
            if (tasktype == Enum_KVSConvertFunc_TaskType.LineScript || tasktype == Enum_KVSConvertFunc_TaskType.RectScript)
            {
                StringBuilder sb = new StringBuilder();
                int s = -1;
                for (int i = 0; i < text.Length + 1; i++)
                {
                    char ch = (i < text.Length) ? text[i] : '\n';
                    switch (ch)
                    {
                        case '\t':
                        case '\n':
                        case '\r':
                        case ' ':
                            if (s >= 0)
                            {
                                string word = text.Substring(s, i - s);
                                ValueFormat vf;
                                KVSScriptArg a = this.GetScriptArg(word, out vf);
                                string t = null;
                                if (a != null && vf != null)
                                {
                                    // An operand that Remap can place is written in target form;
                                    // otherwise the source word is kept.
                                    if (this.Remap(a.Core, vf, out t))
                                    {
                                        sb.Append(t);
                                    }
                                    else
                                    {
                                        sb.Append(word);
                                    }
                                }
                                else if (this.origin.Labels.ContainsKey(word))
                                {
                                    // Project-level labels pass through unchanged.
                                    sb.Append(word);
                                }
                                else if (mod.Origin.Labels.ContainsKey(word))
                                {
                                    // Module labels get a type prefix by ValueType: 1 gives LB, 2
                                    // or 4 LW, 3 or 5 LD, and 6 LF; other types get no prefix. For
                                    // example, a label CNT of type 2 becomes LWCNT.
                                    KVSScriptLabel l = mod.Origin.Labels[word];
                                    switch (l.ValueType)
                                    {
                                        case 1:
                                            sb.Append("LB");
                                            break;
                                        case 2:
                                        case 4:
                                            sb.Append("LW");
                                            break;
                                        case 3:
                                        case 5:
                                            sb.Append("LD");
                                            break;
                                        case 6:
                                            sb.Append("LF");
                                            break;
                                    }
                                    sb.Append(word);
                                }
                                else
                                {
                                    sb.Append(word);
                                }
                                s = -1;
                            }
                            // The separator itself is copied, but not the '\n' sentinel past the
                            // end.
                            if (i < text.Length)
                            {
                                sb.Append(text[i]);
                            }
                            break;
                        case '(':
                            // A word right before '(' is copied as written, without any lookup.
                            if (s >= 0)
                            {
                                string w = text.Substring(s, i - s);
                                s = -1;
                                sb.Append(w);
                            }
                            if (i < text.Length)
                            {
                                sb.Append(text[i]);
                            }
                            break;
                        case ')':
                            if (i < text.Length)
                            {
                                sb.Append(text[i]);
                            }
                            break;
                        default:
                            if (s < 0)
                            {
                                s = i;
                            }
                            break;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Parses one script word into a KVSScriptArg and a temporary ValueFormat carrying the
        /// operand's type. A word that matches none of the three patterns returns null and leaves
        /// vf null.
        /// </summary>
        public KVSScriptArg GetScriptArg(string word, out ValueFormat vf)
        {
            vf = null;
            KVSArg c = null;
            KVSArgFormat af = null;
            KVSScriptArg r = null;
            ValueModel.Types t = ValueModel.Types.Word;

            Match m = null;
            string cn = null;
            string des = null;
            int o = 0;
            int b = -1;
            string n = null;
            string rm = null;
            int rfm = -1;
            // The bit-area pattern is tried first, then the hex-area pattern, then the word-area
            // pattern, and each needs a non-empty number. m keeps the last match tried, so the
            // Success check below fails when none matched.
            if ((m = Regex_R.Match(word))?.Success == true && m.Groups[2].Length > 0)
            {
                cn = m.Groups[1].Value;
                o = int.Parse(m.Groups[2].Value);
                // R numbers are split into hundreds and remainder, with the hundreds shifted up 4
                // bits: R1205 gives (12 << 4) + 5 = 197.
                o = ((o / 100) << 4) + o % 100;
            }
            else if ((m = Regex_B.Match(word))?.Success == true && m.Groups[2].Length > 0)
            {
                cn = m.Groups[1].Value;
                // B and W numbers are hexadecimal, so W1A gives offset 26.
                o = int.Parse(m.Groups[2].Value, System.Globalization.NumberStyles.HexNumber);
            }
            else if ((m = Regex_Value.Match(word))?.Success == true && m.Groups[2].Length > 0)
            {
                cn = m.Groups[1].Value;
                o = int.Parse(m.Groups[2].Value);
            }

            if (m?.Success == true && cn != null)
            {
                // 变量类型
                if (m.Groups[3].Value.Length > 0)
                {
                    des = m.Groups[3].Value;
                }
                if (m.Groups[6].Value.Length > 0)
                {
                    // Group 6 includes the colon, so n[0] is ':' and n[1] tells Z from a plain
                    // number. ":Z3" gives rm "Z" and 3, while ":5" gives 5. A bare ":" or ":Z"
                    // carries no index.
                    n = m.Groups[6].Value;
                    if (n.Length < 2 || n == ":Z")
                        rfm = -1;
                    else if (n[1] == 'Z')
                    {
                        rm = "Z";
                        rfm = int.Parse(n.Substring(2));
                    }
                    else
                    {
                        rm = null;
                        rfm = int.Parse(n.Substring(1));
                    }
                }

                //创建参数
                t = ValueModel.Types.Word;
                // The arg starts with only Offset set; the switch below fills in its area code and
                // the default type for that area.
                c = new KVSArg(null)
                {
                    Offset = (ulong)o,
                };
                // Bit areas default to Boolean; DM, EM, FM, CM, TM and W default to Word; timers
                // and counters default to Long.
                switch (cn)
                {
                    case "R":
                        c.Code = 0;
                        t = ValueModel.Types.Boolean;
                        break;
                    case "MR":
                        c.Code = 17;
                        t = ValueModel.Types.Boolean;
                        break;
                    case "CR":
                        c.Code = 1;
                        t = ValueModel.Types.Boolean;
                        break;
                    case "LR":
                        c.Code = 18;
                        t = ValueModel.Types.Boolean;
                        break;
                    case "DM":
                        c.Code = 6;
                        t = ValueModel.Types.Word;
                        break;
                    case "EM":
                        c.Code = 23;
                        t = ValueModel.Types.Word;
                        break;
                    case "FM":
                        c.Code = 25;
                        t = ValueModel.Types.Word;
                        break;
                    case "CM":
                        c.Code = 7;
                        t = ValueModel.Types.Word;
                        break;
                    case "TM":
                        c.Code = 8;
                        t = ValueModel.Types.Word;
                        break;
                    case "C":
                        c.Code = 3;
                        t = ValueModel.Types.Long;
                        break;
                    case "T":
                        c.Code = 2;
                        t = ValueModel.Types.Long;
                        break;
                    case "CTH":
                        c.Code = 4;
                        t = ValueModel.Types.Long;
                        break;
                    case "CTC":
                        c.Code = 5;
                        t = ValueModel.Types.Long;
                        break;
                    case "B":
                        c.Code = 27;
                        t = ValueModel.Types.Boolean;
                        break;
                    case "W":
                        c.Code = 28;
                        t = ValueModel.Types.Word;
                        break;
                }
                // A type suffix overrides the area default. An unlisted suffix takes the default
                // branch: a number becomes a bit index with Boolean type (DM10.3 gives b 3), ".DF"
                // gives Float, and anything else gives Word.
                switch (des)
                {
                    case ".B":
                        t = ValueModel.Types.Boolean;
                        break;
                    case ".S":
                        t = ValueModel.Types.Word;
                        break;
                    case ".U":
                        t = ValueModel.Types.Unsigned;
                        break;
                    case ".L":
                        t = ValueModel.Types.Long;
                        break;
                    case ".D":
                        t = ValueModel.Types.Double;
                        break;
                    case ".F":
                        t = ValueModel.Types.Float;
                        break;
                    case null:
                        break;
                    default:
                        t = ValueModel.Types.Boolean;
                        if (!int.TryParse(des.Substring(1), out b)) { b = -1; t = des == ".DF" ? ValueModel.Types.Float : ValueModel.Types.Word; }
                        break;
                }
                af = new KVSArgFormat();
                vf = new ValueFormat("TEMP", t, true, true, 0, new Regex[0], null, null, null, null);
                if (t == ValueModel.Types.Long || t == ValueModel.Types.Double || t==ValueModel.Types.Float)
                {
                    af.CountBase = 2;
                }
                // A bit index takes precedence over an index suffix. Flag 2048 is set on Code and
                // the bit number goes above the low 32 bits of Offset, which Remap's (int) cast
                // ignores when it looks up the range.
                if (b >= 0)
                {
                    c.Code = (ushort)(c.Code | 2048);
                    c.Offset = (ulong)c.Offset | ((ulong)b << 32);
                }
                else if (n != null)
                {
                    // Z-indexed operands set flag 256 and plain-number ones set 768; both store
                    // the index number in the high half of Offset. A bare ":" or ":Z" leaves rfm
                    // at −1, which the shift stores as all ones in that half.
                    if (rm != null)
                    {
                        c.Code = (ushort)(c.Code | 256);
                        c.Offset = (ulong)c.Offset | ((ulong)rfm << 32);
                    }
                    else
                    {
                        c.Code = (ushort)(c.Code | 768);
                        c.Offset = (ulong)c.Offset | ((ulong)rfm << 32);
                    }
                }
            }
            if (c != null)
            {
                r = new KVSScriptArg(c);
                // Number is the span counted in the source area: a word read from a bit area
                // covers 16 bits and a long 32, while in word areas they cover 1 or 2 words. For
                // example, R100.U gives 16 and DM0.L gives 2.
                switch (t)
                {
                    case ValueModel.Types.Boolean:
                        r.Number = 1;
                        break;
                    case ValueModel.Types.Word:
                    case ValueModel.Types.Unsigned:
                        r.Number = c.IsOriginBit ? 16 : 1;
                        break;
                    case ValueModel.Types.Long:
                    case ValueModel.Types.Double:
                    case ValueModel.Types.Float:
                        r.Number = c.IsOriginBit ? 32 : 2;
                        break;
                }
            }
            
            return r;
        }

        /// <summary>
        /// 自动映射生成变量地址
        /// </summary>
        public void AutoCreateValue()
        {
            // 初始化地址
            int ms = 0;//M
            int ds = 0;//D
            // ms and ds start one past the highest mapped M and D target (TargetOffset + Number),
            // so created values never overlap mapped ones; a D remap at 120 with Number 4 makes ds
            // 124. System ranges live in systemremaps and are not counted here.
            foreach (KVSValueRemapRange rg in remaps)
            {
                if ("M".Equals(rg.SamBase))
                {
                    foreach (KVSValueRemap r in rg.Items)
                    {
                        if (r.HasTarget)
                        {
                            ms = Math.Max(ms, r.TargetOffset + r.Number);
                        }
                    }
                }
                if ("D".Equals(rg.SamBase))
                {
                    foreach (KVSValueRemap r in rg.Items)
                    {
                        if (r.HasTarget)
                        {
                            ds = Math.Max(ds, r.TargetOffset + r.Number);
                        }
                    }
                }
            }
            // Created timers and counters likewise come after every mapped T and C.
            int ts = remaps.Where(_rg => "T".Equals(_rg.SamBase)).SelectMany(_rg => _rg.Items).Where(_r => _r.HasTarget).Select(_r => _r.TargetOffset + _r.Number).DefaultIfEmpty(0).Max();
            int cs = remaps.Where(_rg => "C".Equals(_rg.SamBase)).SelectMany(_rg => _rg.Items).Where(_r => _r.HasTarget).Select(_r => _r.TargetOffset + _r.Number).DefaultIfEmpty(0).Max();
            //自动分配地址
            foreach (KVSCreateValue cv in this.createvalues)
            {
                // Timers and counters are numbered on from ts and cs with no upper limit. Booleans
                // take M below 8000, Word and Unsigned take one D below 8000, and wider types take
                // two consecutive D words while both fit under 8000. Anything left over gets
                // HasTarget false.
                if (cv.RelativeContext is KVSUnitRemapUsedTimer)
                {
                    cv.TargetOffset = ts++;
                }
                else if (cv.RelativeContext is KVSUnitRemapUsedCounter)
                {
                    cv.TargetOffset = cs++;
                }
                else if (cv.ValueType == ValueModel.Types.Boolean && ms < 8000)
                {
                    cv.TargetOffset = ms++;
                }
                else if ((cv.ValueType == ValueModel.Types.Word || cv.ValueType == ValueModel.Types.Unsigned) && ds < 8000)
                {
                    cv.TargetOffset = ds++;
                }
                else if (ds + 1 < 8000)
                {
                    // Example: ds 7998 gives D7998 and D7999 and leaves ds at 8000.
                    cv.TargetOffset = ds;
                    ds += 2;
                }
                else
                {
                    cv.HasTarget = false;
                }
            }
            //赋值给关联对象
            foreach (KVSCreateValue cv in this.createvalues)
            {
                // The created address is written back into the instruction's used value, timer or
                // counter through RelativeContext: a timer's Value is TV5 and its Bit T5.
                if (cv.RelativeContext is KVSUnitRemapUsedValue)
                {
                    ((KVSUnitRemapUsedValue)cv.RelativeContext).Value = cv.Target;
                }
                else if (cv.RelativeContext is KVSUnitRemapUsedTimer ut)
                {
                    ut.Value = "TV" + cv.TargetOffset;
                    ut.Bit = cv.Target;
                }
                else if (cv.RelativeContext is KVSUnitRemapUsedCounter uc)
                {
                    uc.Value = "CV" + cv.TargetOffset;
                    uc.Bit = cv.Target;
                }
            }
            // A second pass over every context: hold calls get their condition variable, and other
            // cells get their temporaries and locals named.
            foreach (KVSUnitRemapContext ctx in this.remapcontexts.Values)
            {
                KVSUnit u = ctx.Parent;
                if (u.Code == 57607 || u.Code == 57608)
                {
                    KVSConvertModule m = this.modules.FirstOrDefault(__mod => __mod.Origin.Name.Equals(u.Args[0].Text));
                    KVSConvertModuleHold h = m?.Holds?.FirstOrDefault();
                    KVSCreateValue v = h?.UsedValue;
                    // UsedValues[0] receives the first hold condition of the named module; "???"
                    // marks a name that matches no module or hold.
                    ctx.UsedValues[0].Value = v?.Target ?? "???";
                }
                else if (u.Code == 57605 || u.Code == 57606)
                {
                    // The argument key is rebuilt exactly as in the constructor, so the lookup
                    // finds the hold made for these operands.
                    StringBuilder sb = new StringBuilder();
                    for (int i = 1; i < u.Args.Count(); i ++)
                    {
                        if (sb.Length>0)
                        {
                            sb.Append(",");
                        }
                        sb.Append(u.Args[i]);
                    }
                    string args = sb.ToString();
                    KVSConvertModule m = this.modules.FirstOrDefault(__mod => __mod.Origin.Name.Equals(u.Args[0].Text));
                    KVSConvertModuleHold h = m?.Holds?.FirstOrDefault(_hold => _hold.Arguments.Equals(args));
                    KVSCreateValue v = h?.UsedValue;
                    ctx.UsedValues[0].Value = v?.Target ?? "???";
                }

                else
                {
                    // The indexes restart for every cell, so temporaries are reused across
                    // instructions. The constructor sized tempms and tempds with this same
                    // per-cell count, which keeps the indexes inside the pools.
                    int index_m = 0;
                    int index_d = 0;

                    int index_l_m = 0;
                    int index_l_d = 0;
                    int index_l_l = 0;
                    int index_l_f = 0;
                    foreach (KVSUnitRemapUsedValue v in ctx.UsedValues)
                    {
                        if (v.Format.IsTemporary && !v.Format.IsLocal)
                        {
                            if (v.Format.ValueType == ValueModel.Types.Boolean)
                            {
                                v.Value = this.tempms[index_m++].UsedValue.Target;
                            }
                            else if (v.Format.ValueType == ValueModel.Types.Word || v.Format.ValueType == ValueModel.Types.Unsigned)
                            {
                                v.Value = this.tempds[index_d++].UsedValue.Target;
                            }
                            else
                            {
                                // A two-word temporary takes the first slot's address and skips
                                // both slots. For example, a Word then a Long use tempds[0] and
                                // tempds[1], leaving index_d at 3.
                                v.Value = this.tempds[index_d].UsedValue.Target;
                                index_d += 2;
                            }
                        }
                        else if (v.Format.IsLocal)
                        {
                            // Locals get symbolic names numbered per type within the cell, so two
                            // Words become LW_0 and LW_1. A type outside these four becomes "???".
                            if (v.Format.ValueType == ValueModel.Types.Boolean)
                            {
                                v.Value = string.Format("LB_{0}", index_l_m ++);
                            }
                            else if (v.Format.ValueType == ValueModel.Types.Word || v.Format.ValueType == ValueModel.Types.Unsigned)
                            {
                                v.Value = string.Format("LW_{0}", index_l_d ++);
                            }
                            else if (v.Format.ValueType == ValueModel.Types.Double || v.Format.ValueType == ValueModel.Types.Long)
                            {
                                v.Value = string.Format("LD_{0}", index_l_l ++);
                            }
                            else if (v.Format.ValueType == ValueModel.Types.Float)
                            {
                                v.Value = string.Format("LF_{0}", index_l_f ++);
                            }
                            else
                            {
                                v.Value = "???";
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 将转换后的结果，填充到当前工程中
        /// </summary>
        public void Convert()
        {
            // IFParent.Project must be a ProjectModel, or the cast throws.
            ProjectModel project = (ProjectModel)IFParent.Project;
            // The ladder width is raised to at least 10 columns and is never lowered here.
            if (GlobalSetting.LadderXCapacity < 10)
            {
                GlobalSetting.LadderXCapacity = 10;
            }
            //函数
            StringBuilder sb = new StringBuilder();
            // All helper functions go into one function block, shared ones first and unique ones
            // after. Each may chain further functions through Next, and every function in a chain
            // is written on its own line.
            foreach (KVSConvertUnitFunc f in this.unitfuncs.Values)
            {
                for (KVSConvertUnitFunc af = f; af != null; af = af.Next)
                {
                    sb.Append(af.Text);
                    sb.Append("\n");
                }
            }
            foreach (KVSConvertUnitFunc f in this.uniqueunitfuncs)
            {
                for (KVSConvertUnitFunc af = f; af != null; af = af.Next)
                {
                    sb.Append(af.Text);
                    sb.Append("\n");
                }
            }
            FuncBlockModel fbm = new FuncBlockModel(project, "辅助函数", sb.ToString(), false);
            project.FuncBlocks.Add(fbm);
            //填充梯形图
            foreach (KVSConvertModule mod in this.modules)
            {
                foreach (KVSConvertDiagram dia in mod.Diagrams)
                {
                    // Only Main's diagram with neither SBRID nor ITPID set fills the existing main
                    // diagram. Every other diagram becomes a new diagram added to the project.
                    if (mod.Origin.Name.Equals("Main") && dia.SBRID < 0 && dia.ITPID < 0)
                    {
                        dia.Target = project.MainDiagram;
                    }
                    else
                    {
                        string name;
                        if (dia.SBRID >= 0)
                        {
                            // For example, module Main with SBRID 3 becomes "Main_S3", and with
                            // ITPID 2 it becomes "Main_I2".
                            name = string.Format("{0}_S{1}", mod.Origin.Name, dia.SBRID);
                        }
                        else if (dia.ITPID >= 0)
                        {
                            name = string.Format("{0}_I{1}", mod.Origin.Name, dia.ITPID);
                        }
                        else
                        {
                            name = mod.Origin.Name;
                        }
                        LadderDiagramModel ldm = new LadderDiagramModel(project, name, true);
                        project.Diagrams.Add(ldm);
                        dia.Target = ldm;
                    }
                    // Macro calls name the diagram they call by this.
                    dia.Name = dia.Target.Name;
                }
            }
            // Diagrams are converted only after every diagram has a target and a name, so a call
            // converted early can name a diagram that comes later in the list.
            foreach (KVSConvertModule mod in this.modules)
            {
                foreach (KVSConvertDiagram dia in mod.Diagrams)
                {
                    dia.Convert();
                }
            }
        }

        /// <summary>
        /// 属性刷新事件
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property when at least one handler is attached.
        /// </summary>
        protected void IvProp(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion 方法
    }
}
