using System.IO;
using SolmeLin.Core.Models;
using SolmeLin.Device;
using SolmeLin.Utility;
using Xunit;

namespace SolmeLin.Tests.Dialogs
{
    public class ProjectPasswordTests
    {
        /// <summary>
        /// The rule LadderPropertyDialog applies before enabling protection: 4 to 24 letters or digits.
        /// </summary>
        private static bool Acceptable(string password)
        {
            var match = StringHelper.PasswordRegex.Match(password);
            // The match must cover the whole string, not only a part of it.
            return password.Length >= 4 && password.Length <= 24
                && match.Success && match.Length == password.Length && match.Groups.Count == 1;
        }

        [Theory]
        [InlineData("abcd", true)]
        [InlineData("Ab12Cd34Ef56Gh78Ij90Kl12", true)]
        [InlineData("abc", false)]
        [InlineData("Ab12Cd34Ef56Gh78Ij90Kl123", false)]
        [InlineData("ab cd", false)]
        [InlineData("abc!", false)]
        public void LengthAndCharacters(string password, bool accepted)
        {
            Assert.Equal(accepted, Acceptable(password));
        }

        [Fact]
        public void ProtectionSurvivesTheProjectFile()
        {
            string path = Path.Combine(Path.GetTempPath(), "solmelin-password.ssp");
            var project = new ProjectModel(null, "P", DeviceManager.GetDeviceByType(PLCType.FGs_32MT_A));
            // Eight letters and digits, within the 4-to-24 rule.
            project.Password = "Secret42";
            project.PasswordIsEnable = true;
            project.Save(path);

            var reopened = new ProjectModel(null, "Q");
            reopened.Load(path);
            Assert.True(reopened.PasswordIsEnable);
            Assert.Equal("Secret42", reopened.Password);
            // Case is kept, not folded.
            Assert.NotEqual("secret42", reopened.Password);
            File.Delete(path);
        }
    }
}
