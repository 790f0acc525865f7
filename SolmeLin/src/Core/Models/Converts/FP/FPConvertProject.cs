/*
 * Drives the conversion of a whole source project into a ProjectModel. The constructor pairs each
 * source ladder with a target diagram and adds one function block model for converted functions.
 * Convert runs every diagram before the function block, so every function requested while
 * converting networks is in the code written last. The remaining methods turn a unit's operands
 * into ladder operand text: GetArg finds the operand cell beside the unit, and the ConvertValue
 * family maps its device code and offset to names such as D100.
 */
using SolmeLin.Core.Models;
using SolmeLin.Core.Models.Converts.FP;
using SolmeLin.Utility;
using SolmeLin.Utility.Files.FP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Models.Converts.FP
{
    public class FPConvertProject
    {
        private FPProject source;
        private ProjectModel target;
        private FPConvertDiagram maindiagram;
        private FPConvertFuncBlock funcblock;
        private List<FPConvertDiagram> diagrams;

        public FPConvertProject(FPProject _source, ProjectModel _target)
        {
            source = _source;
            target = _target;
            // The first source ladder goes to the main diagram; with no source ladders, the main
            // diagram is paired with null.
            maindiagram = new FPConvertDiagram(this,
                source.Ladders.FirstOrDefault(),
                target.MainDiagram);
            diagrams = new List<FPConvertDiagram>()
            {
                maindiagram
            };
            int srcid = 1;
            int tgtid = 0;
            // Remaining source ladders take existing target diagrams in order, and a main-ladder
            // diagram is skipped without using up a source ladder.
            while (srcid < source.Ladders.Count() && tgtid < target.Diagrams.Count())
            {
                FPLadder srcladder = source.Ladders[srcid];
                LadderDiagramModel tgtldm = target.Diagrams[tgtid++];
                if (!tgtldm.IsMainLadder)
                {
                    FPConvertDiagram convertldm = new FPConvertDiagram(this, srcladder, tgtldm);
                    diagrams.Add(convertldm);
                    srcid++;
                }
            }
            // Source ladders left over once the target diagrams run out get new diagrams.
            while (srcid < source.Ladders.Count())
            {
                FPLadder srcladder = source.Ladders[srcid++];
                LadderDiagramModel tgtldm = new LadderDiagramModel(target, srcladder.Name, true);
                target.Diagrams.Add(tgtldm);
                FPConvertDiagram convertldm = new FPConvertDiagram(this, srcladder, tgtldm);
                diagrams.Add(convertldm);
            }
            // All converted functions collect in this one function block model added to the
            // target.
            FuncBlockModel funcblockm = new FuncBlockModel(target, "转换功能块", string.Empty, false);
            target.FuncBlocks.Add(funcblockm);
            funcblock = new FPConvertFuncBlock(source, funcblockm);
        }

        public FPProject Source => source;
        public ProjectModel Target => target;

        public FPConvertDiagram MainDiagram => maindiagram;
        public FPConvertFuncBlock FuncBlock => funcblock;
        public IList<FPConvertDiagram> Diagrams => diagrams;

        public void Convert()
        {
            // Diagrams run first because converting them requests the functions whose text
            // funcblock then writes.
            foreach (var ldm in diagrams)
            {
                ldm.Convert();
            }
            funcblock.Convert();
        }

        /// <summary>
        /// Finds the cell holding operand id of src. Units with XOfWidth above 1 take operand 0
        /// from the left cell and operand 1 from the right. Other units read along the row when
        /// wide and down the column otherwise. With IsUseOffset, operand 0 is the unit's own cell;
        /// without it, counting starts one cell further, so a unit 1 wide at (3,2) reads operand 0
        /// from (3,3).
        /// </summary>
        public FPUnit GetArg(FPUnit src, int id)
        {
            if (src.XOfWidth > 1)
            {
                if (id == 0)
                {
                    return src.Network.Children[src.X - 1, src.Y];
                }
                if (id == 1)
                {
                    return src.Network.Children[src.X + 1, src.Y];
                }
                return null;
            }
            if (!src.Format.IsUseOffset)
            {
                id += 1;
            }
            if (src.Width > 1)
            {
                return src.Network.Children[src.X + id, src.Y];
            }
            else
            {
                return src.Network.Children[src.X, src.Y + id];
            }
        }

        public string ConvertValue(FPUnit src, FPItemConvert ic)
        {
            // Checks run in a fixed order: temporary, then length, then offset, then plain
            // operand, so a match with both EID and OFS set becomes a length.
            if (ic is FPUnitBaseMatch bid)
            {
                if (bid.IsTemp)
                {
                    return ConvertValueTemp(src, bid.OID);
                }
                if (bid.EID >= 0)
                {
                    return ConvertValueLength(src, bid.OID, bid.EID);
                }
                if (bid.OFS > 0)
                {
                    return ConvertValueOffset(src, bid.OID, bid.OFS);
                }
                else
                {
                    return ConvertValue(src, bid.OID);
                }
            }
            if (ic is FPUnitBaseConst bcd)
            {
                return bcd.Text;
            }
            // ??? marks any value that could not be converted.
            return "???";
        }

        protected string ConvertValueBaseAndOffset(uint maincode, int offset)
        {
            // maincode is the device area, already masked to the second byte of MainCode.
            switch (maincode)
            {
                case 0x0000_0000: //X
                    return string.Format("X{0}", ValueConverter.IntToDex(offset));
                case 0x0000_0100: //Y
                    return string.Format("Y{0}", ValueConverter.IntToDex(offset));
                case 0x0000_0200: //M
                    return string.Format("M{0}", offset);
                case 0x0000_0300: //E
                    // E bits continue the M range from 4000, so E10 becomes M4010.
                    return string.Format("M{0}", offset + 4000);
                case 0x0000_1500: //D
                    return string.Format("D{0}", offset);
                case 0x0000_0500: //C
                    return string.Format("C{0}", offset);
                case 0x0000_0400: //T
                    return string.Format("T{0}", offset);
                case 0x0000_1000: //DX
                    // Word devices become 16-bit groups starting at bit offset * 16, so word 2
                    // starts at bit 32 before IntToDex formats it.
                    return string.Format("K16X{0}", ValueConverter.IntToDex(offset * 16));
                case 0x0000_1100: //DY
                    return string.Format("K16Y{0}", ValueConverter.IntToDex(offset * 16));
                case 0x0000_1200: //DM
                    return string.Format("K16M{0}", offset * 16);
                case 0x0000_1300: //DE
                    return string.Format("K16M{0}", offset * 16 + 4000);
                case 0x0000_1C00: //V
                    // Offsets from 1000 up are counter values, so 1005 becomes CV5 and 5 becomes
                    // TV5.
                    if (offset >= 1000)
                        return string.Format("CV{0}", offset - 1000);
                    else
                        return string.Format("TV{0}", offset);
            }
            return "???";
        }

        public string ConvertValue(FPUnit src, int id)
        {
            FPUnit arg = GetArg(src, id);
            if (arg == null)
            {
                return "???";
            }
            // For timers and counters, operand 0 maps to the current value of the same timer or
            // counter, the TMR and TML timers shifted to their areas.
            switch (src.ToString())
            {
                case "TMX":
                    if (id == 0)
                        return string.Format("TV{0}", arg.Offset);
                    break;
                case "TMR":
                    if (id == 0)
                        return string.Format("TV{0}", 200 + arg.Offset);
                    break;
                case "TML":
                    if (id == 0)
                        return string.Format("TV{0}", 250 + arg.Offset);
                    break;
                case "CT":
                    if (id == 0)
                        return string.Format("CV{0}", arg.Offset);
                    break;
            }

            // Any other operand keeps its device area and offset.
            return ConvertValueBaseAndOffset(arg.MainCode & 0xff00u, (int)arg.Offset);
        }

        /// <summary>
        /// Temporaries are numbered by their slot in fc.Temps, so slot 2 declared LOCAL_WORD
        /// becomes LW2. An unknown kind, or a unit without a function conversion, yields ???.
        /// </summary>
        public string ConvertValueTemp(FPUnit src, int id)
        {
            if (src.Convert is FPUnitFuncConvert fc)
            {
                if (id >= fc.Temps.Count())
                {
                    return "???";
                }
                switch (fc.Temps[id])
                {
                    case "LOCAL_BIT":
                        return string.Format("LB{0}", id);
                    case "LOCAL_WORD":
                        return string.Format("LW{0}", id);
                    case "LOCAL_DWORD":
                        return string.Format("LD{0}", id);
                    case "LOCAL_FLOAT":
                        return string.Format("LF{0}", id);
                }
            }
            return "???";
        }

        public string ConvertValueOffset(FPUnit src, int oid, int ofs)
        {
            FPUnit arg = GetArg(src, oid);
            if (arg == null)
            {
                return "???";
            }

            // ofs shifts the operand's own offset, so D100 with ofs 1 becomes D101.
            return ConvertValueBaseAndOffset(arg.MainCode & 0xff00u, (int)arg.Offset + ofs);
        }

        public string ConvertValueLength(FPUnit src, int oid, int eid)
        {
            FPUnit oarg = GetArg(src, oid);
            FPUnit earg = GetArg(src, eid);
            if (oarg == null || earg == null)
            {
                return "???";
            }
            // The length counts both ends, so offsets 10 to 14 give K5.
            return string.Format("K{0}", earg.Offset - oarg.Offset + 1);
        }
    }
}
