/*
 * Collects the function blocks a conversion refers to, each added once on request. Every
 * FPConvertFunc created here appends its text to PreCode, which begins with the common defines.
 * Convert copies the accumulated text into the target function block model, so it has to run after
 * all lookups.
 */
using SolmeLin.Utility.Files.FP;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SolmeLin.Core.Models.Converts.FP
{
    public class FPConvertFuncBlock
    {
        private FPProject source;
        private FuncBlockModel target;
        private Dictionary<string, FPConvertFunc> funcs;
        private StringBuilder precode;

        public FPConvertFuncBlock(FPProject _source, FuncBlockModel _target)
        {
            source = _source;
            target = _target;
            funcs = new Dictionary<string, FPConvertFunc>();
            precode = new StringBuilder(FPFuncBlock.CommonDefines);
            precode.Append("\n\n");
        }

        public FPProject Source => source;
        public FuncBlockModel Target => target;

        public IDictionary<string, FPConvertFunc> Funcs => funcs;
        public StringBuilder PreCode => precode;

        public void Convert()
        {
            target.Code = precode.ToString();
        }

        public FPConvertFunc GetFunc(string name)
        {
            FPConvertFunc result = null;
            // Names already converted come from the cache, so their text is not appended a second
            // time.
            if (funcs.TryGetValue(name, out result))
            {
                return result;
            }
            FPFuncBlock core = null;
            // Names unknown to FPFuncBlock return null and are not cached.
            if (!FPFuncBlock.ItemOfNames.TryGetValue(name, out core))
            {
                return result;
            }
            result = new FPConvertFunc(this, core);
            funcs.Add(name, result);
            return result;
        }
    }
}
