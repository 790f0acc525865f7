/*
 * Splits a module's ladder into KVSConvertDiagram row ranges by scanning the last column of each
 * row for the marker codes listed below. The first range carrying neither a subroutine nor an
 * interrupt number is recorded as MainDiagram, and Holds starts empty.
 */
using System;
using System.Collections.Generic;

namespace SolmeLin.Core.Models.Converts.KVS
{
    public class KVSConvertModule
    {
        protected KVSConvertProject parent;
        protected Utility.Files.KVS.KVSModule origin;
        protected KVSConvertModuleType type;
        protected KVSConvertDiagram maindiagram;
        protected List<KVSConvertDiagram> diagrams;
        protected List<KVSConvertModuleHold> holds;

        public KVSConvertModule(KVSConvertProject _parent, Utility.Files.KVS.KVSModule _origin, KVSConvertModuleType _type)
        {
            parent = _parent;
            origin = _origin;
            type = _type;
            maindiagram = null;
            diagrams = new List<KVSConvertDiagram>();
            holds = new List<KVSConvertModuleHold>();

            // 寻找主要程序与子程序划分格式的梯
            Utility.Files.KVS.KVSLadder lad_tmp1 = origin.Ladder;

            // 检查格式：('MI’SBR' SBR n)
            KVSConvertDiagram dia_tmp = null;
            // tmpsl is the first row of the open range, or -1 when none is open; it starts at 0,
            // so the rows before the first marker form a range.
            int tmpsl = 0;      // tmp_startline
            int tmpsbr = -1;    // tmp_subroutinenumber
            int tmpitp = -1;    // tmp_interruptnumber
            for (int lineid = 0; lineid < lad_tmp1.RowCount; lineid++)
            {
                var unit = lad_tmp1.Children[lad_tmp1.ColCount - 1, lineid];
                if (unit == null) continue;
                switch (unit.Code)
                {
                    // 0x3C endsbr
                    // 0x3D FEND
                    case 0x3C:
                    case 0x3D:
                        // 0x52 sbr
                        // 0xAD i_tp
                    case 0x52:
                    case 0xAD:
                        // Any marker closes an open range at the row before it; for example, a
                        // FEND at row 10 closes rows 0 to 9. With nothing open, as after an end
                        // marker, it does nothing. A range still open when the rows run out is not
                        // added.
                        if (tmpsl >= 0)
                        {
                            dia_tmp = new KVSConvertDiagram(this, origin);
                            dia_tmp.RowStart = tmpsl;
                            dia_tmp.RowCount = lineid - tmpsl;
                            dia_tmp.SBRID = tmpsbr;
                            dia_tmp.ITPID = tmpitp;
                            diagrams.Add(dia_tmp);
                            // Only the first range with neither number set becomes MainDiagram.
                            if (maindiagram == null && tmpsbr < 0 && tmpitp < 0) maindiagram = dia_tmp;
                            tmpsbr = -1;
                            tmpitp = -1;
                            tmpsl = -1;
                        }
                        break;
                }
                switch (unit.Code)
                {
                    // Subroutine and interrupt markers then open a new range on the next row,
                    // numbered by their first argument's OffsetBase; rows between an end marker
                    // and the next opener belong to no diagram.
                    case 0x52:
                        tmpsl = lineid + 1;
                        tmpsbr = (int)unit.Args[0].OffsetBase;
                        break;

                    case 0xAD:
                        tmpsl = lineid + 1;
                        tmpitp = (int)unit.Args[0].OffsetBase;
                        break;
                }
            }
        }

        public KVSConvertProject Parent { get { return parent; } }
        public Utility.Files.KVS.KVSModule Origin { get { return origin; } }
        public KVSConvertModuleType Type { get { return type; } }
        public KVSConvertDiagram MainDiagram { get { return maindiagram; } }
        public IList<KVSConvertDiagram> Diagrams { get { return diagrams; } }
        public IList<KVSConvertModuleHold> Holds { get { return holds; } }
    }
}
