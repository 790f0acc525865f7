using System.Linq;
using SolmeLin.Core.Models;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class ProjectTreeRuleTests
    {
        [Fact]
        public void OnlyCallmOfTheTreesParamsFunctionNumbersIsAnInstruction()
        {
            // The project tree gives "Create Parameters Function" to instructions 117, 123, 118 and 138.
            var listed = new[] { 117, 123, 118, 138 }.Select(i => LadderUnitModel.Formats[i]).Where(f => f.IsUsed);
            Assert.Equal(LadderUnitModel.Types.CALLM, Assert.Single(listed).Type);
        }
    }
}
