using System;
using SolmeLin.Utility;
using Xunit;

namespace SolmeLin.Tests
{
    public class StartInfoTests
    {
        [Fact]
        public void LadderPathIsTheFolderTheHostStartedIn()
        {
            var info = new SamDrawStartInfo();
            Assert.Equal(Environment.CurrentDirectory, info.LadderPath);
        }
    }
}
