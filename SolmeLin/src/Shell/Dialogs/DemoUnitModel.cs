/*
 * A ladder unit model that always reports itself used, otherwise constructed as its base.
 */
using SolmeLin.Core.Models;

namespace SolmeLin.Shell.Dialogs
{
    public class DemoUnitModel : LadderUnitModel
    {
        public DemoUnitModel(LadderNetworkModel _parent, Types _type) : base(_parent, _type)
        {
        }

        public override bool IsUsed => true;
    }
}
