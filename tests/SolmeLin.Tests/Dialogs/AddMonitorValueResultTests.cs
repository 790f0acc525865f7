using System.Linq;
using SolmeLin.Core.Models;
using SolmeLin.Shell.Dialogs;
using Xunit;

namespace SolmeLin.Tests.Dialogs
{
    public class AddMonitorValueResultTests
    {
        /// <summary>
        /// Mono matches a constructor call against every constructor of the class, and decoding the
        /// one that takes the (WPF) dialog fails once where WPF is missing; later calls resolve.
        /// </summary>
        static AddMonitorValueResultTests()
        {
            try { Create(ValueModel.Bases.D, 0, ValueModel.Types.Word, 0, 1); }
            catch (System.IO.FileNotFoundException) { }
        }

        private static AddMonitorValueDialog_Result Create(ValueModel.Bases bas, int offset, ValueModel.Types type, int flag, int multi)
        {
            // INVALID with offset 0 means no intra (index) register.
            return new AddMonitorValueDialog_Result(bas, offset, ValueModel.Bases.INVALID, 0, type, flag, multi);
        }

        [Fact]
        public void DoubleWordsStepByTwoRegisters()
        {
            // A DWord takes two registers, so three of them start at 10, 12 and 14. Each split
            // result counts as one.
            var multi = Create(ValueModel.Bases.D, 10, ValueModel.Types.DWord, 0, 3);
            var singles = multi.GetMultiResults().ToList();
            Assert.Equal(new[] { 10, 12, 14 }, singles.Select(r => r.Offset));
            Assert.All(singles, r => Assert.Equal(1, r.MultiNumber));
        }

        [Fact]
        public void WordBitsCarryIntoTheNextWord()
        {
            // For a word, flag is the bit index. Past bit 15 it wraps to bit 0 of the next word:
            // 10.14, 10.15, 11.0, 11.1.
            var multi = Create(ValueModel.Bases.D, 10, ValueModel.Types.Bit, 14, 4);
            var singles = multi.GetMultiResults().ToList();
            Assert.Equal(new[] { "10.14", "10.15", "11.0", "11.1" }, singles.Select(r => r.Offset + "." + r.Flag));
        }

        [Fact]
        public void BitWordsStepByTheirLength()
        {
            // For M with Word type, flag 8 is the bit-group length, so the groups start at 0, 8
            // and 16.
            var multi = Create(ValueModel.Bases.M, 0, ValueModel.Types.Word, 8, 3);
            Assert.Equal(new[] { 0, 8, 16 }, multi.GetMultiResults().Select(r => r.Offset));
        }

        [Fact]
        public void NothingToSplitGivesNothing()
        {
            // A count of 0 yields an empty sequence.
            var multi = Create(ValueModel.Bases.D, 0, ValueModel.Types.Word, 0, 0);
            Assert.Empty(multi.GetMultiResults());
        }
    }
}
