/*
 * Checks the shipped default board list: it has five space-separated entries, starting with
 * PCIIO16 and ending with PCI32In and its fifteen IDs.
 */
using Xunit;

namespace VIE.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void DefaultBoardListHoldsTheFiveBoards()
        {
            var boardList = VIEIOLib.Settings1.Default.BoardList;

            Assert.Equal(5, boardList.Count);
            Assert.Equal("PCIIO16 Type2 2 192 4 1,2", boardList[0]);
            Assert.Equal("PCI32In Type1 3 0 1 1,2,3,4,5,6,7,8,9,10,11,12,13,14,15", boardList[4]);
        }
    }
}
