using SolmeLin.Core.Models;
using Xunit;

namespace SolmeLin.Tests.Core
{
    public class ValueModelTests
    {
        private static ValueModel Word() { return new ValueModel(null, new ValueFormat("W", ValueModel.Types.Word)); }

        [Fact]
        public void ParsesEachKindOfAddress()
        {
            var v = Word();
            // Assert returns null on success and an error otherwise. Lower-case input is accepted,
            // and Text comes back upper-case.
            Assert.Null(v.Assert("x17"));
            Assert.Equal(ValueModel.Bases.X, v.Base);
            // X addresses are octal: 17 octal is 15.
            Assert.Equal(15, v.Offset);
            Assert.Equal("X17", v.Text);

            Assert.Null(v.Assert("D10.F"));
            Assert.True(v.IsWordBit);
            // Offset counts bits here: word 10, bit F (15), gives 10 * 16 + 15 = 175.
            Assert.Equal(10 * 16 + 15, v.Offset);

            Assert.Null(v.Assert("D0V1"));
            Assert.Equal(ValueModel.Bases.V, v.Intra);
            Assert.Equal(1, v.IntraOffset);

            // K16M0 is 16 bits starting at M0, read as one word.
            Assert.Null(v.Assert("K16M0"));
            Assert.True(v.IsBitWord);
            Assert.Equal(16, v.Size);

            Assert.Null(v.Assert("H1F"));
            Assert.Equal(ValueModel.Bases.Constant, v.Base);
            // H marks hexadecimal: 1F is 31.
            Assert.Equal(31, v.Offset);
        }

        [Theory]
        [InlineData("")]          // empty
        [InlineData("X18")]       // X/Y addresses are octal
        [InlineData("K70000")]    // beyond 16 bits for a word operand
        [InlineData("K1.5")]      // a word operand needs an integer
        [InlineData("K33M0")]     // bit groups hold 1 to 32 bits
        [InlineData("QQ1")]       // unknown text
        public void RejectsBadTextAndKeepsTheOldValue(string text)
        {
            var v = Word();
            Assert.Null(v.Assert("D5"));
            Assert.NotNull(v.Assert(text));
            // A rejected text leaves the earlier address untouched.
            Assert.Equal("D5", v.Text);
        }
    }
}
