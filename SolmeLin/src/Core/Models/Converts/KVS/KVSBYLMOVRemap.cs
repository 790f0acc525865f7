/*
 * Converts a multi-segment transfer into a unit-function call followed by three MOV steps.
 * GetContext asks for a unit function and three word temporaries. ToUnit remaps five source
 * operands against the function's argument formats and passes two of them and the first temporary
 * to the call. It then fills each temporary from one of the remaining operands with a MOV. A
 * missing context, a missing function or any failed remap falls back to ToUnitA.
 */
using System;

using SolmeLin.Utility.Files.KVS;

namespace SolmeLin.Core.Models.Converts.KVS
{
    /// <summary>
    /// 顺控多段传送重映射
    /// </summary>
    public class KVSBYLMOVRemap : KVSUnitRemap
    {
        protected static readonly KVSUnitRemapUsedValueFormat Temporary = new KVSUnitRemapUsedValueFormat()
        {
            ValueType = ValueModel.Types.WORD,
            IsSequence = true,
            IsTemporary = true,
        };

        protected static readonly KVSConvertUnit MOV = new KVSConvertUnit()
        {
            InstType = LadderUnitModel.Types.MOV,

        };
        /// <summary>
        /// Asks the project for a unit function and reserves the three sequence temporaries that
        /// ToUnit reads as UsedValues[0..2].
        /// </summary>
        public override KVSUnitRemapContext GetContext(KVSConvertProject project, KVSUnit unit)
        {
            
            var retn = new KVSUnitRemapContext(unit)
            {
                IsNeedUnitFunc = true,
            };
            for (int i = 0; i < 3; i++)
                retn.UsedValues.Add(new KVSUnitRemapUsedValue(retn, Temporary));
            return retn;
        }

        public override KVSConvertUnit ToUnit(KVSConvertProject project, KVSUnit unit)
        {
            KVSUnitRemapContext context = null;

            if (!project.RemapContexts.TryGetValue(unit, out context)) { return ToUnitA(unit); } 

            var m = context.UnitFunc;
            if(m == null) { return ToUnitA(unit); }

            var retn = target.Clone();

            string Sn = null;
            string Dn = null;

            string Dx = null;
            string Sx = null;
            string Tx = null;

            // The operand order differs from the function's: Args[0] and Args[2] map to the first
            // two function arguments, while Args[1], Args[3] and Args[4] all use the format of its
            // third.
            if (!project.Remap(unit.Args[0],m.Args[0].Format,out Sn)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[2],m.Args[1].Format,out Dn)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[1],m.Args[2].Format,out Dx)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[3],m.Args[2].Format,out Sx)) { return ToUnitA(unit); }
            if (!project.Remap(unit.Args[4], m.Args[2].Format,out Tx)) { return ToUnitA(unit); }

            retn.Args.Add(m.Name);
            retn.Args.Add(Sn);
            retn.Args.Add(Dn);
            // Only the first temporary is handed to the call; the MOVs chained after it write all
            // three.
            retn.Args.Add(context.UsedValues[0].Value);

            var t = MOV.Clone();
            retn.Next = t;
            // Each MOV gets its own RelateY of -3, -2 and -1, and moves Dx, Sx and Tx into
            // temporaries 0, 1 and 2 respectively.
            t.RelateY = -3;
            t.Args.Add(Dx);
            t.Args.Add(context.UsedValues[0].Value);

            t.Next = MOV.Clone();
            t = t.Next;
            t.RelateY = -2;
            t.Args.Add(Sx);
            t.Args.Add(context.UsedValues[1].Value);

            t.Next = MOV.Clone();
            t = t.Next;
            t.RelateY = -1;
            t.Args.Add(Tx);
            t.Args.Add(context.UsedValues[2].Value);

            return retn;
        }


    }
}
