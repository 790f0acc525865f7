/*
 * Builds PLC firmware by driving external GNU ARM tools: Compile(PLCType) picks compiler flags, a
 * memory linker script and a link command from the PLC type. It compiles the generated C sources
 * into numbered objects, links them into downc.elf, and converts that into downc.bin under the
 * application root. The static fields mem_ld and plc_o are written at the start of
 * Compile(PLCType) and read by the link-argument builders, so those builders give a complete
 * command only after Compile has set them for the current type. IsRT1061 and IsWindowsXP must be
 * set beforehand: the first enables the Cortex-M7 flags for one type, and the second routes every
 * command through one cmd shell. On the direct path, the overflow flags and byte counts hold what
 * was parsed from the linker's error output, while Compile() separately builds a shared library
 * for an ARM Linux target.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using SolmeLin.Utility;
using System.Diagnostics;
using System.Threading.Tasks;
using System.Threading;
using SolmeLin.Core.Generate;
using SolmeLin.Device;
using System.Text;

namespace SolmeLin.Core.Helpers
{
    /// <summary>
    /// 编译助手类
    /// </summary>
    public class CompilerHelper
    {
        #region ccmap
        /// <summary>
        /// Table selectors passed to CMBegin. The numbers 1, 3, 4 and 5 also appear as the high
        /// byte of the table-specific CM_PARA values below.
        /// </summary>
        public const int CM_TABLE_REFERENCE_SYMBOLS = 1;       /* access from CMBegin() */
        public const int CM_TABLE_COMMON_SYMBOLS = 2;          /* access from CMBegin() */
        public const int CM_TABLE_DISCARD_INPUT_SECTIONS = 3;  /* access from CMBegin() */
        public const int CM_TABLE_MEMORY_CONFIGURATION = 4;    /* access from CMBegin() */
        public const int CM_TABLE_LINKER_SCRIPT_AND_MEMORY_MAP = 5;    /* access from CMBegin() */

        /// <summary>
        /// Field selectors for CMFindI, CMFindT, CMGetI and CMGetT. Values 1 to 7 are shared ones;
        /// the rest are 0x0N00 plus a small index, where N matches a CM_TABLE number. For example,
        /// CM_PARA_MEM_ORIGIN is 0x0402 under table 4, and CM_PARA_LIK_LOAD is 0x0501 because it
        /// adds CM_PARA_FILEPATH (1) to 0x0500.
        /// </summary>
        public const int CM_PARA_FILEPATH = 1;
        public const int CM_PARA_O = 2;
        public const int CM_PARA_ADDRESS = 3;
        public const int CM_PARA_SIZE = 4;
        public const int CM_PARA_SYMBOL = 5;
        public const int CM_PARA_SECTION = 6;
        public const int CM_PARA_UNKNOWN = 7;
        public const int CM_PARA_REF_O = (0x0100+0x01);
        public const int CM_PARA_REF_FILEPATH = (0x0100+0x02);
        public const int CM_PARA_REF_WHOLE_ARCHIVE = (0x0100+0x03);
        public const int CM_PARA_DIS_OFFSET = (0x0300+0x01);
        public const int CM_PARA_MEM_NAME = (0x0400+CM_PARA_FILEPATH);
        public const int CM_PARA_MEM_ORIGIN = (0x0400+0x02);
        public const int CM_PARA_MEM_LENGTH = (0x0400+0x03);
        public const int CM_PARA_MEM_ATTRIBUTES = (0x0400+0x04);
        public const int CM_PARA_LIK_LOAD = (0x0500+CM_PARA_FILEPATH);
        public const int CM_PARA_LIK_START_GROUP = (0x0500+0x02);
        public const int CM_PARA_LIK_END_GROUP = (0x0500+0x03);

        /// <summary>
        /// Search mode values for the cm_find_def argument. Each nonzero one is a distinct bit (1,
        /// 2, 4, 8, 16), so they do not overlap when combined, and CM_FIND_NEXT is zero, so it adds
        /// no bit.
        /// </summary>
        public const int CM_FIND_STARTWITH =                0x0001;
        public const int CM_FIND_ENDWITH =                  0x0002;
        public const int CM_FIND_CONTAIN =                  0x0004;
        public const int CM_FIND_EXIST =                    0x0008;
        public const int CM_FIND_LAST =                     0x0010;
        public const int CM_FIND_NEXT =                     0x0000;

        /// <summary>
        /// Platform invoke bindings to exported functions of a native library, resolved through the
        /// relative path "downg/ccmap.dll" when first called. String parameters are marshalled with
        /// the default rules, and every function is declared to return an int.
        /// </summary>
        [DllImport("downg/ccmap.dll", EntryPoint = "cmOpen")]
        public static extern int CMOpen(string filepath);
        [DllImport("downg/ccmap.dll", EntryPoint = "cmIsOpening")]
        public static extern int CMIsOpening();
        [DllImport("downg/ccmap.dll", EntryPoint = "cmClose")]
        public static extern int CMClose();
        [DllImport("downg/ccmap.dll", EntryPoint = "cmBegin")]
        public static extern int CMBegin(int cm_table_def);
        [DllImport("downg/ccmap.dll", EntryPoint = "cmEnd")]
        public static extern int CMEnd();
        [DllImport("downg/ccmap.dll", EntryPoint = "cmFindI")]
        public static extern int CMFindI(int cm_para_def, int now, int value, int cm_find_def);
        [DllImport("downg/ccmap.dll", EntryPoint = "cmFindT")]
        public static extern int CMFindT(int cm_para_def, int now, string text, int cm_find_def);
        /// <summary>
        /// CMGetI writes its result into the caller's variable through the ref parameter.
        /// </summary>
        [DllImport("downg/ccmap.dll", EntryPoint = "cmGetI")]
        public static extern int CMGetI(int cm_para_def, int now, ref int value);
        /// <summary>
        /// CMGetT hands back a native character pointer through ref, so callers need an unsafe
        /// context to read the text it points to.
        /// </summary>
        [DllImport("downg/ccmap.dll", EntryPoint = "cmGetT")]
        public static unsafe extern int CMGetT(int cm_para_def, int now, ref char* text);
        [DllImport("downg/ccmap.dll", EntryPoint = "cmGetFirst")]
        public static extern int CMGetFirst();
        [DllImport("downg/ccmap.dll", EntryPoint = "cmGetLast")]
        public static extern int CMGetLast();
        [DllImport("downg/ccmap.dll", EntryPoint = "cmSaveLinker")]
        public static extern int CMSaveLinker(string filepath);
        #endregion
        /// <summary>
        /// 目录:固件编译工作目录
        /// </summary>
        private static string dir_rt1052 = string.Format("{0}\\downg\\RT1052",FileHelper.AppRootPath);
        /// <summary>
        /// 目录:固件编译文件输出目录
        /// </summary>
        private static string dir_build = string.Format("{0}\\downg\\build",FileHelper.AppRootPath);
        /// <summary>
        /// 目录:ARM编译器执行文件目录
        /// </summary>
        private static string dir_arm_exe = Path.DirectorySeparatorChar == '\\' ? string.Format("{0}\\Compiler\\arm\\bin", FileHelper.AppRootPath) : "/usr/bin";
        /// <summary>
        /// 目录:编译工作目录
        /// </summary>
        private static string dir_arm_working = string.Format("{0}\\downg", FileHelper.AppRootPath);
        /// <summary>
        /// 目录:ARM编译器执行文件目录
        /// </summary>
        private static string dir_linux_exe = string.Format("{0}\\Compiler\\linux\\bin", FileHelper.AppRootPath);
        /// <summary>
        /// 目录:编译工作目录
        /// </summary>
        public static string dir_linux_working = string.Format("{0}\\downg\\linux", FileHelper.AppRootPath);

        public const string linux_so = @"/usr/lib";

        public const string linux_config = @"/configfs";

        /// <summary>
        /// 是否RT1061内核（App.SolmeLinStartInfo）、是否Windows XP（App.Version_Win），由调用方在编译前读一次App后设置
        /// </summary>
        public static bool IsRT1061 { get; set; }

        /// <summary>
        /// When true, Compile(PLCType) writes every gcc and objcopy command into a single cmd
        /// process instead of starting each tool directly, and that path does not parse the link
        /// output for region overflows.
        /// </summary>
        public static bool IsWindowsXP { get; set; }

        /// <summary>
        /// 路径按Windows的写法拼成，不在Windows上时把“\”换成本机的分隔符
        /// </summary>
        private static string Native(string text)
        {
            // Leaves text unchanged on Windows; elsewhere every backslash becomes the native
            // separator, so "downg\build\downc_0.o" becomes "downg/build/downc_0.o".
            return Path.DirectorySeparatorChar == '\\' ? text : text.Replace('\\', Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// ARM编译器名称:ARM gcc编译工具
        /// </summary>
        private const string LINUX_GCC = "arm-linux-gnueabihf-gcc";
        /// <summary>
        /// ARM编译器名称:ARM gcc编译工具
        /// </summary>
        private const string ARM_GCC = "arm-none-eabi-gcc";
        /// <summary>
        /// ARM编译器名称:ARM objcopy工具
        /// </summary>
        private const string ARM_OBJCOPY = "arm-none-eabi-objcopy";
        /// <summary>
        /// M3编译参数
        /// </summary>
        private const string CORTEX_M3_ARGUMENTS = "-mcpu=cortex-m3 -mthumb -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant";
        /// <summary>
        /// M4编译参数
        /// </summary>
        private const string CORTEX_M4_ARGUMENTS = "-mcpu=cortex-m4 -mthumb -mfloat-abi=hard -mfpu=fpv4-sp-d16 -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant";
        /// <summary>
        /// M7编译参数
        /// </summary>
        private const string CORTEX_M7_ARGUMENTS = "-mcpu=cortex-m7 -mthumb -mfloat-abi=hard -mfpu=fpv5-d16 -g -O3 -fno-exceptions -munaligned-access -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant";

        /// <summary>
        /// Name of the memory linker script, chosen by the PLC type switch in Compile(PLCType) and
        /// passed as the first -T script by the M3 and M4 link builders. The M7 builders use a
        /// fixed script instead and ignore this field.
        /// </summary>
        private static string mem_ld;

        /// <summary>
        /// Set to type.ToString() in Compile(PLCType) and passed as -l{1}, so the linker looks for
        /// a library named after the PLC type. It is placed inside --whole-archive, so all of that
        /// library's members are kept.
        /// </summary>
        private static string plc_o;

        /// <summary>
        /// 连接调用参数:连接调用文件
        /// </summary>
        private static string LINK
        {
            get
            {
                // Placeholders: {0} mem_ld, {1} plc_o, {2} dir_arm_working as the -L search path,
                // {3} dir_build holding the objects, and {4} the application root receiving
                // downc.elf and aa.map. The object list is fixed to downlib.o, downc.o and
                // downf.o, unlike GetLINK, which takes the list from the caller.
                return string.Format("-mcpu=cortex-m3 -mthumb -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles -T {0} -T libs.ld -T sections.ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" \"{3}\\downlib.o\" \"{3}\\downc.o\" \"{3}\\downf.o\" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM3l_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath);
            }
        }
        /// <summary>
        /// 连接调用参数:连接调用文件
        /// </summary>
        private static string LINKM4
        {
            get
            {
                // Same layout and placeholders as LINK, but with Cortex-M4 hard-float flags
                // (fpv4-sp-d16) and the M4 float math library in place of the M3 one.
                return string.Format("-mcpu=cortex-m4 -mthumb -mfloat-abi=hard -mfpu=fpv4-sp-d16 -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles -T {0} -T libs.ld -T sections.ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" \"{3}\\downlib.o\" \"{3}\\downc.o\" \"{3}\\downf.o\" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM4lf_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath);
            }
        }
        /// <summary>
        /// 连接调用参数:连接调用文件
        /// </summary>
        private static string LINKM7
        {
            get
            {
                // Uses its own placeholders: {0} dir_rt1052, which supplies all three linker
                // scripts and the library path; {1} dir_build for the objects and for downc.elf;
                // and {2} the application root for the map file. mem_ld and plc_o are not read,
                // and fixed libraries replace -l{1}.
                return string.Format("-mcpu=cortex-m7 -mthumb -mfloat-abi=hard -mfpu=fpv5-d16 -munaligned-access -std=c++11 -O3 -fno-exceptions -g -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -T \"{0}\\mem_RT1061PLC.ld\" -T \"{0}\\libs.ld\" -T \"{0}\\sections_xip_RT1061PLC.ld\" -nostartfiles -Xlinker -gc-sections --specs=nano.specs -L \"{0}\" -o \"{1}\\downc.elf\" \"{1}\\downc.o\" \"{1}\\downlib.o\" \"{1}\\downf.o\" -Wl,-Map,\"{2}\\aa.map\"  -Wl,--whole-archive -lFGRE_M8X8T -larm_cortexM7lfdp_math -lfreertos -llwip -Wl,--no-whole-archive -lm", dir_rt1052, dir_build, FileHelper.AppRootPath);
            }
        }

        #region 内存状况

        /// <summary>
        /// Overflow state is written only by the direct-process path of Compile(PLCType). All four
        /// values are reset before the link output is parsed, then at most one flag and count pair
        /// is set, and the exception that follows leaves them for callers to read.
        /// </summary>
        private static bool isflashoverflowed = false;
        private static bool isramoverflowed = false;
        /// <summary>
        /// Byte counts parsed from the linker's "overflowed by N" message; a count stays 0 if its
        /// digits do not parse.
        /// </summary>
        private static int flashoverflowbyte = 0;
        private static int ramoverflowbyte = 0;

        /// <summary>
        /// Read-only views for callers that catch the OverflowException from Compile(PLCType) and
        /// need to report which region overflowed and by how much.
        /// </summary>
        public static bool IsFlashOverflowed
        {
            get { return CompilerHelper.isflashoverflowed; }
        }

        public static bool IsRamOverflowed
        {
            get { return CompilerHelper.isramoverflowed; }
        }

        public static int FlashOverflowByte
        {
            get { return CompilerHelper.flashoverflowbyte; }
        }

        public static int RamOverflowByte
        {
            get { return CompilerHelper.ramoverflowbyte; }
        }

        #endregion
        /// <summary>
        /// Builds the Cortex-M3 gcc link command with the same placeholder meaning as LINK: {0}
        /// mem_ld, {1} plc_o, {2} dir_arm_working, {4} application root. Each object path is quoted
        /// and followed by a space, in list order, so paths containing spaces stay single arguments
        /// and Compile's order becomes the command-line order.
        /// </summary>
        private static string GetLINK(List<string> ofiles)
        {
            StringBuilder builder = new StringBuilder();
            // Adds --specs=nosys.specs at the front, besides the --specs=nano.specs that follows,
            // which LINK does not have.
            builder.Append("-mcpu=cortex-m3 -mthumb -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles --specs=nosys.specs");
            builder.Append(string.Format(" -T {0} -T libs.ld -T sections.ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" ", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            // Example: for the list ["b\downc_0.o", "b\downf.o"] this appends "\"b\downc_0.o\"
            // \"b\downf.o\" " before the map and library options.
            foreach (string item in ofiles)
            {
                builder.Append("\"");
                builder.Append(item);
                builder.Append("\" ");
            }
            // Libraries come after the objects so they can resolve the objects' undefined symbols;
            // -lm sits outside the whole-archive block and is searched normally.
            builder.Append(string.Format(" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM3l_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            return builder.ToString();
        }
        /// <summary>
        /// Same command as GetLINK for GD types, differing only in using sections(GD).ld instead of
        /// sections.ld and in leaving out --specs=nosys.specs.
        /// </summary>
        private static string GetLINKGD(List<string> ofiles)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("-mcpu=cortex-m3 -mthumb -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles ");
            builder.Append(string.Format(" -T {0} -T libs.ld -T sections(GD).ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" ", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            foreach (string item in ofiles)
            {
                builder.Append("\"");
                builder.Append(item);
                builder.Append("\" ");
            }
            builder.Append(string.Format(" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM3l_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            return builder.ToString();
        }
        /// <summary>
        /// Cortex-M4 counterpart of GetLINK: hard-float flags with fpv4-sp-d16 and the M4 float
        /// math library, with objects appended the same way.
        /// </summary>
        private static string GetLINKM4(List<string> ofiles)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("-mcpu=cortex-m4 -mthumb -mfloat-abi=hard -mfpu=fpv4-sp-d16 -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles --specs=nosys.specs");
            builder.Append(string.Format(" -T {0} -T libs.ld -T sections.ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" ", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            foreach (string item in ofiles)
            {
                builder.Append("\"");
                builder.Append(item);
                builder.Append("\" ");
            }
            builder.Append(string.Format(" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM4lf_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            return builder.ToString();
        }
        /// <summary>
        /// Combines the M4 flags and math library of GetLINKM4 with the sections(GD).ld script of
        /// GetLINKGD, again without --specs=nosys.specs.
        /// </summary>
        private static string GetLINKM4GD(List<string> ofiles)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("-mcpu=cortex-m4 -mthumb -mfloat-abi=hard -mfpu=fpv4-sp-d16 -munaligned-access -std=gnu11 -O2 -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant -nostartfiles ");
            builder.Append(string.Format(" -T {0} -T libs.ld -T sections(GD).ld -Lldscripts -Xlinker -gc-sections -u_printf_float --specs=nano.specs -L \"{2}\" -o \"{4}\\downc.elf\" ", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            foreach (string item in ofiles)
            {
                builder.Append("\"");
                builder.Append(item);
                builder.Append("\" ");
            }
            builder.Append(string.Format(" -Wl,-Map,\"{4}\\aa.map\" -Wl,--whole-archive -l{1} -larm_cortexM4lf_math -Wl,--no-whole-archive -lm", mem_ld, plc_o, dir_arm_working, dir_build, FileHelper.AppRootPath));
            return builder.ToString();
        }
        /// <summary>
        /// Cortex-M7 link command. All linker scripts and the library path come from dir_rt1052,
        /// and downc.elf and aa.map go to the application root. Fixed libraries replace the plc_o
        /// library, so mem_ld and plc_o play no part.
        /// </summary>
        private static string GetLINKM7(List<string> ofiles)
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("-mcpu=cortex-m7 -mthumb -mfloat-abi=hard -mfpu=fpv5-d16 -munaligned-access -std=c++11 -O3 -fno-exceptions -g -fsigned-char -ffunction-sections -fdata-sections -ffreestanding -fsingle-precision-constant --specs=nosys.specs");
            builder.Append(string.Format(" -T \"{0}\\mem_RT1061PLC.ld\" -T \"{0}\\libs.ld\" -T \"{0}\\sections_xip_RT1061PLC.ld\" -nostartfiles -Xlinker -gc-sections --specs=nano.specs -L \"{0}\" -o \"{1}\\downc.elf\" ", dir_rt1052, FileHelper.AppRootPath));
            foreach (string item in ofiles)
            {
                builder.Append("\"");
                builder.Append(item);
                builder.Append("\" ");
            }
            builder.Append(string.Format(" -Wl,-Map,\"{0}\\aa.map\" -Wl,--whole-archive -lFGRE_C8X8T_V2 -larm_cortexM7lfdp_math -lfreertos -llwip -Wl,--no-whole-archive -lm", FileHelper.AppRootPath));
            return builder.ToString();
        }

        public static void Compile(PLCType type)
        {
            // Set first because the M3 and M4 link builders read this field rather than a
            // parameter.
            plc_o = type.ToString();
            // M7 wins over M4, and M4 over the M3 default. For example, CDP6_120_ET gets the M7
            // flags only while IsRT1061 is true; otherwise it falls back to the M3 flags, because
            // AssertM4 does not list it.
            string arguments = AssertM7(type) ? CORTEX_M7_ARGUMENTS : AssertM4(type) ? CORTEX_M4_ARGUMENTS : CORTEX_M3_ARGUMENTS;
            // Chooses the memory script by type; any type not listed, such as CDECO_XD2_14MR,
            // takes the default mem(F103PLC).ld. The choice is independent of the M4 and GD
            // checks: Country_XL3_16MRE gets mem(F407PLC).ld and also passes both AssertM4 and
            // AssertGD.
            switch (type.Type)
            {
                case EnumPLCType.XP_D:
                case EnumPLCType.XP_DR:
                case EnumPLCType.XP_D24:
                case EnumPLCType.XP_D24R:
                case EnumPLCType.XP_A:
                case EnumPLCType.XP_T:
                case EnumPLCType.XP_18MR:
                case EnumPLCType.CDC3_A:
                case EnumPLCType.CDC3_D:
                    mem_ld = "mem(F103VG).ld";
                    break;
                case EnumPLCType.XL0_16MR:
                case EnumPLCType.XL0_24MR:
                case EnumPLCType.XL0_32MR:
                case EnumPLCType.XL1_24T:
                case EnumPLCType.XL3_16MR:
                case EnumPLCType.XL3_24T:
                case EnumPLCType.XL3_32MT:
                case EnumPLCType.XL3_60MT:
                case EnumPLCType.XL5_60T:
                case EnumPLCType.CDF6_60:
                case EnumPLCType.CDF5_32:
                case EnumPLCType.CDF6_48T:
                case EnumPLCType.Country_XL0_16MR:
                case EnumPLCType.Country_XL0_24MR:
                case EnumPLCType.Country_XL0_32MR:
                case EnumPLCType.Country_XL3_16MR:
                case EnumPLCType.Country_XL3_32MT:
                case EnumPLCType.Country_XL3_60MT:
                case EnumPLCType.Country_XL5_60T:
                case EnumPLCType.Country_CDF6_60:
                case EnumPLCType.Country_CDF5_32:
                case EnumPLCType.Country_CDF6_48T:
                case EnumPLCType.Country_XD5_32MT:
                case EnumPLCType.CDCompact_XL0_24MR:
                case EnumPLCType.CDCompact_XL0_32MR:
                case EnumPLCType.CDCompact_XL5_60T:
                case EnumPLCType.CDECO_XD1_14:
                case EnumPLCType.CDECO_XD1_18:
                case EnumPLCType.CDECO_XD1_24R:
                case EnumPLCType.CDECO_XD1_32:
                case EnumPLCType.CDECO_XD2_16MR:
                case EnumPLCType.CDECO_XD2_24MR:
                case EnumPLCType.CDECO_XD2_24T:
                case EnumPLCType.CDECO_XD2_24TR:
                case EnumPLCType.CDECO_XD2_32MT:
                case EnumPLCType.CDECO_XE2_16MT:
                    mem_ld = "mem(F103PLC).ld";
                    break;
                case EnumPLCType.XL3_24ET:
                case EnumPLCType.XL3_32ET:
                case EnumPLCType.XL3_60ET:
                case EnumPLCType.XL5_60TE:
                case EnumPLCType.CDF6_48ET:
                case EnumPLCType.XD5_32ET:
                case EnumPLCType.CDP6_72ET:
                case EnumPLCType.CDP6_120_ET:
                    mem_ld = "mem(F207PLC).ld";
                    break;
                case EnumPLCType.XL3_16MRE:
                case EnumPLCType.XL0_24MRE:
                case EnumPLCType.XL3_32MRE:
                case EnumPLCType.XL5_32MT:
                case EnumPLCType.Country_XL0_24MRE:
                case EnumPLCType.Country_XL3_16MRE:
                case EnumPLCType.Country_XL3_32MRE:
                case EnumPLCType.Country_XL5_32MT:
                case EnumPLCType.Country_CDF5_32E:
                case EnumPLCType.CDCompact_XL0_24MRE:
                case EnumPLCType.CDCompact_XL3_16MRE:
                case EnumPLCType.CDCompact_XL3_32MRE:
                case EnumPLCType.CDCompact_XL5_32MTE:
                case EnumPLCType.CDCompact_XD5_32MTE:
                case EnumPLCType.CDECO_XD2_24MRE:
                case EnumPLCType.CDECO_XD2_24MTE:
                case EnumPLCType.CDECO_XE2_32MTE:
                    mem_ld = "mem(F407PLC).ld";
                    break;
                default:
                    mem_ld = "mem(F103PLC).ld";
                    break;
            }
            try
            {
                // Outputs from earlier runs are removed first, so the final existence check on
                // downc.bin succeeds only if this run produced it. File.Delete does nothing when a
                // file is absent.
                File.Delete(Native(string.Format("{0}\\downc.elf", FileHelper.AppRootPath)));
                File.Delete(Native(string.Format("{0}\\downc.bin", FileHelper.AppRootPath)));
                // Works on a copy, so inserting the main source does not change InstHelper.CFiles.
                List<string> cfiles = InstHelper.CFiles.ToList();
                List<string> ofiles = new List<string>();
                // downc.c goes first, so it always compiles to downc_0.o and the first extra
                // source to downc_1.o; the link keeps this order.
                cfiles.Insert(0, string.Format("{0}\\downc.c", dir_arm_working));
                Process cmd = null;
                string _out = null;
                // Object names depend only on their index, so every build writes the same
                // downc_N.o files. They are removed first, so a source that fails to compile
                // cannot link the object of an earlier build.
                for (int i = 0; i < cfiles.Count(); i++)
                {
                    string ofile = string.Format("{0}\\downc_{1}.o", dir_build, i);
                    File.Delete(Native(ofile));
                    ofiles.Add(ofile);
                }
                // Shell path: one cmd process receives each command line on standard input and
                // runs them one after another in the order written.
                if (IsWindowsXP)
                {
                    string filename = null;
                    string arguments_ = null;
                    string original = null;
                    StringBuilder _builder = new StringBuilder();
                    cmd = new Process();
                    cmd.StartInfo.FileName = "cmd";
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.RedirectStandardInput = true;
                    cmd.StartInfo.RedirectStandardOutput = true;
                    cmd.StartInfo.RedirectStandardError = true;
                    cmd.StartInfo.CreateNoWindow = true;
                    cmd.Start();
                    // Background tasks copy the shell's standard output and error to the debug log
                    // while it runs.
                    Task.Factory.StartNew(() =>
                    {
                        while (!cmd.HasExited)
                        {
                            TempDebugger.WriteLine(cmd.StandardOutput.ReadToEnd());
                        }
                    });
                    Task.Factory.StartNew(() =>
                    {
                        while (!cmd.HasExited)
                        {
                            TempDebugger.WriteLine(cmd.StandardError.ReadToEnd());
                        }
                    });
                    // Each source is compiled with -c into the object at the same index in ofiles,
                    // and the full command, with the quoted gcc path, is echoed to the log.
                    for (int i = 0; i < cfiles.Count(); i++)
                    {
                        string cfile = cfiles[i];
                        string ofile = ofiles[i];
                        filename = string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC);
                        arguments_ = string.Format("{0} -c \"{1}\" -o \"{2}\"", arguments, cfile, ofile);
                        original = string.Format("\"{0}\" {1}", filename, arguments_);
                        cmd.StandardInput.WriteLine(original);
                        TempDebugger.WriteLine(original);
                    }
                    {
                        filename = string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC);
                        // downf.c and downlib.c are always compiled from dir_arm_working into
                        // dir_build under fixed object names, separate from the numbered list.
                        arguments_ = string.Format("{0} -c \"{1}\\downf.c\" -o \"{2}\\downf.o\"", arguments, dir_arm_working, dir_build);
                        original = string.Format("\"{0}\" {1}", filename, arguments_);
                        cmd.StandardInput.WriteLine(original);
                        TempDebugger.WriteLine(original);
                    }
                    // downf.o and downlib.o are appended after the numbered objects, so they come
                    // last on the link line.
                    ofiles.Add(string.Format("{0}\\downf.o", dir_build));
                    {
                        filename = string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC);
                        arguments_ = string.Format("{0} -c \"{1}\\downlib.c\" -o \"{2}\\downlib.o\"", arguments, dir_arm_working, dir_build);
                        original = string.Format("\"{0}\" {1}", filename, arguments_);
                        cmd.StandardInput.WriteLine(original);
                        TempDebugger.WriteLine(original);
                    }
                    ofiles.Add(string.Format("{0}\\downlib.o", dir_build));
                    {
                        filename = string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC);
                        // Picks the link builder in this order: M7, M4 with GD, M4, GD, then plain
                        // M3. For example, CDECO_XD2_14MR is GD but not M4 and gets GetLINKGD,
                        // while Country_XL0_16MR is both and gets GetLINKM4GD.
                        arguments_ = AssertM7(type) ? GetLINKM7(ofiles) : (AssertM4(type) && AssertGD(type)) ? GetLINKM4GD(ofiles) : AssertM4(type) ? GetLINKM4(ofiles) : AssertGD(type) ? GetLINKGD(ofiles) : GetLINK(ofiles);
                        original = string.Format("\"{0}\" {1}", filename, arguments_);
                        cmd.StandardInput.WriteLine(original);
                        TempDebugger.WriteLine(original);
                    }
                    {
                        // objcopy -O binary writes the raw image downc.bin from downc.elf, both in
                        // the application root. This path does not inspect the link output, so a
                        // failure shows up only as a missing downc.bin.
                        filename = string.Format("{0}\\{1}", dir_arm_exe, ARM_OBJCOPY);
                        arguments_ = string.Format("-O binary \"{0}\\downc.elf\" \"{0}\\downc.bin\"", FileHelper.AppRootPath);
                        original = string.Format("\"{0}\" {1}", filename, arguments_);
                        cmd.StandardInput.WriteLine(original);
                        TempDebugger.WriteLine(original);
                    }
                    // exit ends the shell after the queued commands, which lets the loop below see
                    // HasExited become true.
                    cmd.StandardInput.WriteLine("exit");
                    while (!cmd.HasExited)
                    {
                        string _error = cmd.StandardError.ReadToEnd();
                        _builder.Append(_error);
                    }
                }
                else
                {
                    List<string> bunch_cfiles = cfiles.ToList();        //需要创建副本用于循环，否则在子线程中获取到已清除的文件
                    List<string> bunch_ofiles = ofiles.ToList();
                    // Sources are compiled in batches of at most 64, each batch in parallel. For
                    // example, 150 sources give batches starting at 0, 64 and 128, holding 64, 64
                    // and 22 files.
                    for (int k = 0; k < bunch_cfiles.Count(); k += 64)
                    {
                        // cfiles and ofiles are reassigned to the current batch, and the lambda
                        // reads these variables. Each index it finds is therefore relative to the
                        // batch and picks the object path at the same position.
                        cfiles = bunch_cfiles.GetRange(k, Math.Min(64, bunch_cfiles.Count() - k));
                        ofiles = bunch_ofiles.GetRange(k, Math.Min(64, bunch_ofiles.Count() - k));
                        ParallelLoopResult loopResult = Parallel.ForEach(cfiles, (cfile) =>
                        {
                            int index = cfiles.IndexOf(cfile);
                            string ofile = ofiles[index];
                            Process unitCmd = new Process();

                            // Only standard error is redirected, since gcc writes its diagnostics
                            // there; each compile's text is collected and logged as one block.
                            unitCmd.StartInfo.RedirectStandardError = true;
                            unitCmd.StartInfo.FileName = Native(string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC));
                            unitCmd.StartInfo.Arguments = Native(string.Format("{0} -c \"{1}\" -o \"{2}\"", arguments, cfile, ofile));
                            TempDebugger.WriteLineWithDate(string.Format("{0} {1}", unitCmd.StartInfo.FileName, unitCmd.StartInfo.Arguments));
                            unitCmd.StartInfo.UseShellExecute = false;
                            unitCmd.StartInfo.CreateNoWindow = true;
                            unitCmd.Start();

                            StringBuilder unitBuilder = new StringBuilder();
                            int counter = 0;
                            // ReadToEnd blocks until gcc closes its error stream, which normally
                            // happens as it exits, so this loop usually runs once; the read after
                            // it picks up anything left. The loop is capped at 1000 rounds, after
                            // which OverflowException is thrown.
                            while (!unitCmd.HasExited)
                            {
                                string output = unitCmd.StandardError.ReadToEnd();
                                unitBuilder.Append(output);
                                Thread.Sleep(10);
                                if (++counter > 1000)
                                {
                                    throw new OverflowException();
                                }
                            }
                            unitBuilder.Append(unitCmd.StandardError.ReadToEnd());
                            unitCmd.WaitForExit();
                            unitCmd.Close();
                            string totalOutput = unitBuilder.ToString();
                            TempDebugger.WriteLineWithDate(totalOutput);
                            // A compiler reporting "out of memory" aborts the build with
                            // OverflowException. Thrown inside Parallel.ForEach, it reaches the
                            // catch below wrapped in an AggregateException.
                            if (totalOutput.Contains("out of memory"))
                            {
                                throw new OverflowException();
                            }
                        });
                        while (!loopResult.IsCompleted)
                        {
                            Thread.Sleep(100);
                        }
                    }
                    // The full lists are restored so downf.o and downlib.o are appended after
                    // every numbered object, not only after the last batch.
                    cfiles = bunch_cfiles;
                    ofiles = bunch_ofiles;
                    var _builder = new StringBuilder();

                    // downf.c is compiled alone after all batches, with the same architecture
                    // flags as the numbered sources.
                    cmd = new Process();
                    cmd.StartInfo.RedirectStandardError = true;
                    cmd.StartInfo.FileName = Native(string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC));
                    cmd.StartInfo.Arguments = Native(string.Format("{0} -c \"{1}\\downf.c\" -o \"{2}\\downf.o\"", arguments, dir_arm_working, dir_build));
                    TempDebugger.WriteLineWithDate(string.Format("{0} {1}", cmd.StartInfo.FileName, cmd.StartInfo.Arguments));
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    cmd.Start();
                    while (!cmd.HasExited)
                    {
                        string output = cmd.StandardError.ReadToEnd();
                        _builder.Append(output);
                        Thread.Sleep(10);
                    }
                    _builder.Append(cmd.StandardError.ReadToEnd());
                    cmd.Close();
                    TempDebugger.WriteLineWithDate(_builder.ToString());
                    ofiles.Add(string.Format("{0}\\downf.o", dir_build));

                    _builder = new StringBuilder();
                    // downlib.o is added last, matching the order used on the shell path.
                    string libOutput = string.Format("{0}\\downlib.o", dir_build);
                    cmd = new Process();
                    cmd.StartInfo.RedirectStandardError = true;
                    cmd.StartInfo.FileName = Native(string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC));
                    cmd.StartInfo.Arguments = Native(string.Format("{0} -c \"{1}\\downlib.c\" -o \"{2}\\downlib.o\"", arguments, dir_arm_working, dir_build));
                    TempDebugger.WriteLineWithDate(string.Format("{0} {1}", cmd.StartInfo.FileName, cmd.StartInfo.Arguments));
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    cmd.Start();
                    while (!cmd.HasExited)
                    {
                        string output = cmd.StandardError.ReadToEnd();
                        _builder.Append(output);
                        Thread.Sleep(10);
                    }
                    _builder.Append(cmd.StandardError.ReadToEnd());
                    cmd.Close();
                    TempDebugger.WriteLineWithDate(string.Format("Filename={0}\nArguments={1}\n{2}\n", cmd.StartInfo.FileName, cmd.StartInfo.Arguments, _builder.ToString()));
                    ofiles.Add(libOutput);

                    _builder = new StringBuilder();
                    cmd = new Process();
                    cmd.StartInfo.RedirectStandardError = true;
                    cmd.StartInfo.FileName = Native(string.Format("{0}\\{1}", dir_arm_exe, ARM_GCC));
                    // Same builder choice as on the shell path; Native then turns the backslashes
                    // in every script, directory and object path into the native separator.
                    cmd.StartInfo.Arguments = Native(AssertM7(type) ? GetLINKM7(ofiles) : (AssertM4(type) && AssertGD(type)) ? GetLINKM4GD(ofiles) : AssertM4(type) ? GetLINKM4(ofiles) : AssertGD(type) ? GetLINKGD(ofiles) : GetLINK(ofiles));
                    TempDebugger.WriteLineWithDate(string.Format("{0} {1}", cmd.StartInfo.FileName, cmd.StartInfo.Arguments));
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    cmd.Start();
                    while (!cmd.HasExited)
                    {
                        string output = cmd.StandardError.ReadToEnd();
                        _builder.Append(output);
                        Thread.Sleep(10);
                    }
                    _builder.Append(cmd.StandardError.ReadToEnd());
                    _out = _builder.ToString();
                    TempDebugger.WriteLineWithDate(string.Format("Filename={0}\nArguments={1}\n{2}\n", cmd.StartInfo.FileName, cmd.StartInfo.Arguments, _out));
                    cmd.Close();
                    
                    // Results of an earlier build are cleared, so a link without overflow leaves
                    // all four at false and 0.
                    isflashoverflowed = false;
                    flashoverflowbyte = 0;
                    isramoverflowed = false;
                    ramoverflowbyte = 0;
                    // These patterns match the GNU ld message for a memory region the image does
                    // not fit, such as "region `FLASH' overflowed by 1234 bytes".
                    string patternflash = @"region `FLASH' overflowed by";
                    string patternram = @"region `RAM' overflowed by";
                    int indexflash = _out.IndexOf(patternflash);
                    int indexram = _out.IndexOf(patternram);

                    // FLASH is checked first, so when both regions overflow only FLASH is
                    // recorded.
                    if (indexflash >= 0)
                    {
                        // Skips the pattern and the following space. For "... overflowed by 1234
                        // bytes", the start lands on '1', the scan stops at the space after '4',
                        // and r is "1234".
                        indexflash += (patternflash.Length + 1);
                        int index_b = indexflash;
                        while (char.IsDigit(_out[index_b]))
                            index_b++;

                        string r = _out.Substring(indexflash, index_b - indexflash);
                        isflashoverflowed = true;
                        // flashoverflowbyte is an out argument, so a failed parse sets it to 0
                        // while isflashoverflowed stays true.
                        int.TryParse(r, out flashoverflowbyte);
                        // Throwing here skips objcopy, so no downc.bin is produced for an image
                        // that does not fit.
                        throw new OverflowException();
                    }
                    else if (indexram >= 0)
                    {
                        // Same digit scan as for FLASH, applied to the RAM message.
                        indexram += (patternram.Length + 1);
                        int index_b = indexram;
                        while (char.IsDigit(_out[index_b]))
                            index_b++;

                        string r = _out.Substring(indexram, index_b - indexram);
                        isramoverflowed = true;
                        int.TryParse(r, out ramoverflowbyte);
                        throw new OverflowException();
                    }

                    // objcopy runs only when the link output showed no region overflow.
                    _builder = new StringBuilder();
                    cmd = new Process();
                    cmd.StartInfo.RedirectStandardError = true;
                    cmd.StartInfo.FileName = Native(string.Format("{0}\\{1}", dir_arm_exe, ARM_OBJCOPY));
                    cmd.StartInfo.Arguments = Native(string.Format("-O binary \"{0}\\downc.elf\" \"{0}\\downc.bin\"", FileHelper.AppRootPath));
                    TempDebugger.WriteLineWithDate(string.Format("{0} {1}", cmd.StartInfo.FileName, cmd.StartInfo.Arguments));
                    cmd.StartInfo.UseShellExecute = false;
                    cmd.StartInfo.CreateNoWindow = true;
                    cmd.Start();
                    while (!cmd.HasExited)
                    {
                        string output = cmd.StandardError.ReadToEnd();
                        _builder.Append(output);
                        Thread.Sleep(10);
                    }
                    _builder.Append(cmd.StandardError.ReadToEnd());
                    TempDebugger.WriteLineWithDate(string.Format("Filename={0}\nArguments={1}\n{2}\n", cmd.StartInfo.FileName, cmd.StartInfo.Arguments, _builder.ToString()));
                    cmd.Close();
                }
                // Final check for both paths: a missing image, whether from a failed compile, link
                // or conversion, becomes FileNotFoundException.
                if (!File.Exists(Native(string.Format("{0}\\downc.bin", FileHelper.AppRootPath))))
                {
                    throw new FileNotFoundException();
                }
            }
            catch (Exception ex)
            {
                // Logs the message and stack trace before passing the exception on to the caller.
                TempDebugger.WriteLine(ex.Message);
                TempDebugger.WriteLine(ex.StackTrace);
                throw ex;
            }
        }

        public static void Compile()
        {
            try
            {
                // Builds libLadder.so.0 for an ARM Linux target from downc.c and downf.c. Both
                // names resolve relative to dir_linux_working, because that is set as the working
                // directory.
                Process cmd = new Process();
                cmd.StartInfo.RedirectStandardError = true;
                cmd.StartInfo.WorkingDirectory = dir_linux_working;
                cmd.StartInfo.FileName = string.Format("{0}\\{1}", dir_linux_exe, LINUX_GCC);
                // -shared with -fPIC produces position-independent code for a shared library; both
                // sources are compiled and linked in a single gcc call.
                cmd.StartInfo.Arguments = string.Format("-O2 -shared -std=gnu11 -fPIC -o libLadder.so.0 downc.c downf.c");
                cmd.StartInfo.UseShellExecute = false;
                cmd.StartInfo.CreateNoWindow = true;
                cmd.Start();

                StringBuilder _builder = new StringBuilder();
                while (!cmd.HasExited)
                {
                    _builder.Append(cmd.StandardError.ReadToEnd());
                    Thread.Sleep(10);
                }
                _builder.Append(cmd.StandardError.ReadToEnd());
                cmd.WaitForExit();
                cmd.Close();

                // Success is judged only by whether the library file exists afterwards.
                if (!File.Exists(string.Format("{0}\\libLadder.so.0", dir_linux_working)))
                {
                    throw new FileNotFoundException();
                }
            }
            catch (Exception ex)
            {
                // Rethrows to the caller; unlike Compile(PLCType), nothing is logged here.
                throw ex;
            }
        }

        /// <summary>
        /// True for the Cortex-M4 types. type?.Type yields null for a null type, which matches no
        /// case, so null returns false.
        /// </summary>
        private static bool AssertM4(PLCType type)
        {
            switch (type?.Type)
            {
                case EnumPLCType.XL3_16MRE:
                case EnumPLCType.XL0_24MRE:
                case EnumPLCType.XL3_32MRE:
                case EnumPLCType.XL5_32MT:
                case EnumPLCType.Country_XL0_16MR:
                case EnumPLCType.Country_XL0_24MR:
                case EnumPLCType.Country_XL0_32MR:
                case EnumPLCType.Country_XL3_16MR:
                case EnumPLCType.Country_XL3_32MT:
                case EnumPLCType.Country_XL3_60MT:
                case EnumPLCType.Country_XL5_60T:
                case EnumPLCType.Country_CDF6_60:
                case EnumPLCType.Country_CDF5_32:
                case EnumPLCType.Country_CDF6_48T:
                case EnumPLCType.Country_XD5_32MT:
                case EnumPLCType.Country_XL0_24MRE:
                case EnumPLCType.Country_XL3_16MRE:
                case EnumPLCType.Country_XL3_32MRE:
                case EnumPLCType.Country_XL5_32MT:
                case EnumPLCType.Country_CDF5_32E:
                case EnumPLCType.CDCompact_XL0_24MR:
                case EnumPLCType.CDCompact_XL0_32MR:
                case EnumPLCType.CDCompact_XL5_60T:
                case EnumPLCType.CDCompact_XL0_24MRE:
                case EnumPLCType.CDCompact_XL3_16MRE:
                case EnumPLCType.CDCompact_XL3_32MRE:
                case EnumPLCType.CDCompact_XL5_32MTE:
                case EnumPLCType.CDCompact_XD5_32MTE:
                case EnumPLCType.CDECO_XD1_14:
                case EnumPLCType.CDECO_XD1_18:
                case EnumPLCType.CDECO_XD1_24R:
                case EnumPLCType.CDECO_XD1_32:
                case EnumPLCType.CDECO_XD2_16MR:
                case EnumPLCType.CDECO_XD2_24MR:
                case EnumPLCType.CDECO_XD2_24T:
                case EnumPLCType.CDECO_XD2_24TR:
                case EnumPLCType.CDECO_XD2_32MT:
                case EnumPLCType.CDECO_XE2_16MT:
                case EnumPLCType.CDECO_XD2_24MRE:
                case EnumPLCType.CDECO_XD2_24MTE:
                case EnumPLCType.CDECO_XE2_32MTE:
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only for CDP6_120_ET while IsRT1061 is set; the same type without IsRT1061 builds
        /// as M3. type is dereferenced directly, so a null type throws NullReferenceException here.
        /// </summary>
        private static bool AssertM7(PLCType type)
        {
            if (type.Type == EnumPLCType.CDP6_120_ET && IsRT1061)
                return true;
            else
                return false;
        }

        /// <summary>
        /// True for types linked with sections(GD).ld. The set overlaps AssertM4 but adds
        /// CDCompact_XD5_32MT, CDECO_XD2_14MR and CDECO_XD2_16M, which therefore get M3 flags with
        /// GetLINKGD. A null type returns false, as in AssertM4.
        /// </summary>
        private static bool AssertGD(PLCType type)
        {
            switch (type?.Type)
            {
                case EnumPLCType.Country_XL0_16MR:
                case EnumPLCType.Country_XL0_24MR:
                case EnumPLCType.Country_XL0_32MR:
                case EnumPLCType.Country_XL3_16MR:
                case EnumPLCType.Country_XL3_32MT:
                case EnumPLCType.Country_XL3_60MT:
                case EnumPLCType.Country_XL5_60T:
                case EnumPLCType.Country_CDF6_60:
                case EnumPLCType.Country_CDF5_32:
                case EnumPLCType.Country_CDF6_48T:
                case EnumPLCType.Country_XD5_32MT:
                case EnumPLCType.Country_XL0_24MRE:
                case EnumPLCType.Country_XL3_16MRE:
                case EnumPLCType.Country_XL3_32MRE:
                case EnumPLCType.Country_XL5_32MT:
                case EnumPLCType.Country_CDF5_32E:
                case EnumPLCType.CDCompact_XL0_24MR:
                case EnumPLCType.CDCompact_XL0_32MR:
                case EnumPLCType.CDCompact_XL5_60T:
                case EnumPLCType.CDCompact_XL0_24MRE:
                case EnumPLCType.CDCompact_XL3_16MRE:
                case EnumPLCType.CDCompact_XL3_32MRE:
                case EnumPLCType.CDCompact_XL5_32MTE:
                case EnumPLCType.CDCompact_XD5_32MTE:
                case EnumPLCType.CDCompact_XD5_32MT:
                case EnumPLCType.CDECO_XD1_14:
                case EnumPLCType.CDECO_XD1_18:
                case EnumPLCType.CDECO_XD1_24R:
                case EnumPLCType.CDECO_XD1_32:
                case EnumPLCType.CDECO_XD2_16MR:
                case EnumPLCType.CDECO_XD2_24MR:
                case EnumPLCType.CDECO_XD2_24T:
                case EnumPLCType.CDECO_XD2_24TR:
                case EnumPLCType.CDECO_XD2_32MT:
                case EnumPLCType.CDECO_XE2_16MT:
                case EnumPLCType.CDECO_XD2_24MRE:
                case EnumPLCType.CDECO_XD2_24MTE:
                case EnumPLCType.CDECO_XE2_32MTE:
                case EnumPLCType.CDECO_XD2_14MR:
                case EnumPLCType.CDECO_XD2_16M:
                    return true;
            }
            return false;
        }
    }
}
