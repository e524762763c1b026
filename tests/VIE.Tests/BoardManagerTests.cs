using System.Collections.Generic;
using System.IO;
using Xunit;

namespace VIE.Tests
{
    /// <summary>
    /// Runs on the driver stand-in, whose installed cards are listed in vtio-cards.txt in the
    /// working directory.
    /// </summary>
    [TestCaseOrderer("VIE.Tests.ByNameOrderer", "VIE.Tests")]
    public class BoardManagerTests
    {
        /// <summary>
        /// A card matches this layout only if its type number is 1 and its ID equals id.
        /// </summary>
        private static BoardType Layout(short id, int offset, int increment, int channels)
        {
            return new BoardType
            {
                Name = "Test" + id, ID = new short[] { id }, Type = CardType.Type1,
                ChannelAddressOffset = offset, ChannelOffsetIncrement = increment, TotalChannels = channels
            };
        }

        /// <summary>
        /// Keeps the last four fields of each card line, in result order, so a result compares
        /// directly with the file.
        /// </summary>
        private static List<(int, int, int, int)> Locations(List<Board> boards)
        {
            return boards.ConvertAll(b => (b.BaseAddress, (int)b.IRQ, (int)b.Bus, (int)b.SlotNumber));
        }

        [Fact]
        public void DriverSession_StartOpensOnceAndRetriesAfterAFailure()
        {
            // A failed open makes the Instance getter itself throw, and the next access still
            // succeeds, so the failure leaves no instance cached.
            File.WriteAllText("vtio-cards.txt", "open -1\n");
            Assert.Throws<IOException>(() => BoardManager.Instance);

            File.WriteAllText("vtio-cards.txt", "open 5\n");
            BoardManager manager = BoardManager.Instance;
            // With "open 5", Start reports false instead of throwing, and the next Start tries the
            // driver again.
            Assert.False(manager.Start());

            File.WriteAllText("vtio-cards.txt", "open 0\n");
            Assert.True(manager.Start());
            // Opened once: the driver is not asked again.
            File.WriteAllText("vtio-cards.txt", "open -1\n");
            Assert.True(manager.Start());
            manager.Stop();
            // Stopped: the next Start opens the driver again.
            Assert.Throws<IOException>(() => manager.Start());
        }

        [Fact]
        public void GetAvailableBoards_GivesOneBoardPerCardOfTheTypeAndIds()
        {
            // Only the first, third and fourth cards match: the second has type number 2, and the
            // fifth has ID 0x32, which is outside the layout's two IDs.
            File.WriteAllText("vtio-cards.txt",
                "card 1 0x30 0xE000 5 1 2\ncard 2 0x30 0xD000 9 2 4\ncard 1 0x30 0xE100 7 1 3\n" +
                "card 1 0x31 0xC000 10 0 1\ncard 1 0x32 0xB000 11 0 6\n");
            BoardType bt = Layout(0x30, 0x10, 4, 3);
            bt.ID = new short[] { 0x30, 0x31 };
            bt.ReadableBitsName = new[] { "in0" };
            bt.WritableBitsName = new[] { "out0" };

            var boards = BoardManager.Instance.GetAvailableBoards(bt);

            // Results keep card-file order rather than ID order, so the 0x31 card at 0xC000 comes
            // last.
            Assert.Equal(new[] { (0xE000, 5, 1, 2), (0xE100, 7, 1, 3), (0xC000, 10, 0, 1) },
                Locations(boards));
            foreach (Board b in boards)
            {
                // Each board gets its own copy of the type and of its ID array. The pin-name
                // arrays are shared with the argument by reference.
                Assert.NotSame(bt, b.BoardType);
                Assert.NotSame(bt.ID, b.BoardType.ID);
                Assert.Equal(bt.ID, b.BoardType.ID);
                Assert.Equal(bt.Name, b.BoardType.Name);
                Assert.Equal(3, b.BoardType.TotalChannels);
                Assert.Same(bt.ReadableBitsName, b.BoardType.ReadableBitsName);
                Assert.Same(bt.WritableBitsName, b.BoardType.WritableBitsName);
            }
            Assert.NotSame(boards[0].BoardType, boards[1].BoardType);
            // A null type gives an empty list, not an exception.
            Assert.Empty(BoardManager.Instance.GetAvailableBoards(null));
        }

        [Fact]
        public void GetAvailableBoards_ScansEveryTypeOfTheShippedList()
        {
            // With no argument, the cards are matched against the shipped default list. PCIIO16
            // takes IDs 1 and 2, and PCI32In takes IDs 1 to 15.
            File.WriteAllText("vtio-cards.txt",
                "card 2 1 0xE000 5 1 2\ncard 2 2 0xE100 7 1 3\ncard 1 5 0xC000 10 0 1\n");

            var boards = BoardManager.Instance.GetAvailableBoards();

            Assert.Equal(new[] { (0xE000, 5, 1, 2), (0xE100, 7, 1, 3), (0xC000, 10, 0, 1) },
                Locations(boards));
            // A default entry reads as name, type, channel count, offset, increment and IDs, so
            // "PCIIO16 Type2 2 192 4" gives 2 channels, offset 0xC0 and increment 4.
            Assert.Equal(new[] { ("PCIIO16", CardType.Type2, 0xC0, 4, 2, true, true, 16, 16),
                                 ("PCIIO16", CardType.Type2, 0xC0, 4, 2, true, true, 16, 16),
                                 ("PCI32In", CardType.Type1, 0, 1, 3, true, false, 24, 0) },
                boards.ConvertAll(b => b.BoardType).ConvertAll(t => (t.Name, t.Type, t.ChannelAddressOffset,
                    t.ChannelOffsetIncrement, t.TotalChannels, t.Readable, t.Writable, t.ReadableBits, t.WritableBits)));
        }

        [Fact]
        public void GetAvailableBoards_ReadsHexIdsPinLabelsAndModuleFlags()
        {
            string home = Directory.GetCurrentDirectory();
            string dir = Directory.CreateDirectory(Path.Combine(home, "own-list")).FullName;
            // A list file in the working directory replaces the shipped list. IDs and the offset
            // are read as hex, so 10 becomes 0x10 and 8001 wraps to a negative short. Names
            // missing below total are filled with their index as text.
            File.WriteAllText(Path.Combine(dir, "boardslist.xml"),
                "<board-list><board><name>Relay</name><ID>1A</ID><ID>7</ID><ID>8001</ID><card-type>Type2</card-type>" +
                "<readable>true</readable><writable>true</writable><channel-address-offset>10</channel-address-offset>" +
                "<channel-address-increment>2</channel-address-increment><num-channels>1</num-channels>" +
                "<writable-bits><total>3</total><bit index=\"1\" name=\"Lamp\"/></writable-bits>" +
                "<readable-bits><total>2</total><bit index=\"0\" name=\"Door\"/></readable-bits>" +
                "<external-module-in>true</external-module-in><external-module-out>true</external-module-out>" +
                "<inverted-input>true</inverted-input></board></board-list>");
            File.WriteAllText(Path.Combine(dir, "vtio-cards.txt"), "card 2 0x1A 0xD000 3 0 4\ncard 2 0x8001 0xD100 5 0 6\n");
            Directory.SetCurrentDirectory(dir);
            try
            {
                var boards = BoardManager.Instance.GetAvailableBoards();
                BoardType bt = boards[0].BoardType;

                Assert.Equal(new[] { (0xD000, 3, 0, 4), (0xD100, 5, 0, 6) }, Locations(boards));
                Assert.Equal(new short[] { 0x1A, 7, unchecked((short)0x8001) }, bt.ID);
                Assert.Equal((0x10, 2), (bt.ChannelAddressOffset, bt.ChannelOffsetIncrement));
                Assert.Equal(new[] { "0", "Lamp", "2" }, bt.WritableBitsName);
                Assert.Equal(new[] { "Door", "1" }, bt.ReadableBitsName);
                Assert.True(bt.ExternalInput && bt.ExternalOutput && bt.InvertedInput);
            }
            finally
            {
                // Restores the directory, so later tests use vtio-cards.txt in the original place.
                Directory.SetCurrentDirectory(home);
            }
        }

        [Fact]
        public void SendReceiveReset_UseBasePlusOffsetPlusChannelTimesIncrement()
        {
            // The boards' channel addresses overlap, so a write through one board is read back
            // through the other.
            File.WriteAllText("vtio-cards.txt", "card 1 0x40 0xE000 5 1 2\ncard 1 0x41 0xE010 6 1 3\n");
            // wide: channels 0..2 at 0xE010, 0xE014, 0xE018; narrow: channels 0..15 at 0xE010 .. 0xE01F.
            Board wide = BoardManager.Instance.GetAvailableBoards(Layout(0x40, 0x10, 4, 3))[0];
            Board narrow = BoardManager.Instance.GetAvailableBoards(Layout(0x41, 0, 1, 16))[0];
            for (int channel = 0; channel < 16; channel++)
            {
                narrow.Send(channel, 0xFF);
            }

            // Reset zeroes only wide's three addresses, which narrow sees as channels 0, 4 and 8.
            // The other thirteen channels keep 0xFF.
            wide.Reset();

            for (int channel = 0; channel < 16; channel++)
            {
                Assert.Equal(channel % 4 == 0 && channel < 12 ? 0 : 0xFF, narrow.Receive(channel));
            }
            // Channel 2 of wide is at 0xE000 + 0x10 + 2*4 = 0xE018, which is narrow's channel 8
            // (0xE010 + 8).
            wide.Send(2, 0xA5);
            Assert.Equal(0xA5, narrow.Receive(8));
            Assert.Equal(0xA5, wide.Receive(2));
        }
    }
}
