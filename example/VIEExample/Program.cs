using System;
using System.Globalization;
using VIE;

namespace VIEExample
{
    /// <summary>
    /// Starts the libraries as a caller does: prints the default board list, then finds the
    /// installed boards, writes a byte to every channel, reads the channels back and resets them.
    /// The first argument is the byte to write, in hex.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            byte byteToSend = args.Length > 0 ? byte.Parse(args[0], NumberStyles.HexNumber) : (byte)0x5A;

            Console.WriteLine("Default board list:");
            foreach (string board in VIEIOLib.Settings1.Default.BoardList)
            {
                Console.WriteLine("  " + board);
            }

            BoardManager manager = BoardManager.Instance;
            var boards = manager.GetAvailableBoards();
            if (boards.Count == 0)
            {
                Console.WriteLine("No board found.");
            }
            foreach (Board board in boards)
            {
                Console.WriteLine("{0} ({1}) at 0x{2:X4}, IRQ {3}, bus {4}, slot {5}", board.BoardType.Name,
                    board.BoardType.Type, board.BaseAddress, board.IRQ, board.Bus, board.SlotNumber);
                if (board.BoardType.Writable)
                {
                    for (int channel = 0; channel < board.BoardType.TotalChannels; channel++)
                    {
                        board.Send(channel, byteToSend);
                    }
                    Console.WriteLine("  sent 0x{0:X2} to {1} channels", byteToSend, board.BoardType.TotalChannels);
                }
                PrintChannels(board, "read");
                board.Reset();
                PrintChannels(board, "after reset");
            }
            manager.Stop();
        }

        static void PrintChannels(Board board, string what)
        {
            if (board.BoardType.Readable)
            {
                Console.Write("  " + what + ":");
                for (int channel = 0; channel < board.BoardType.TotalChannels; channel++)
                {
                    Console.Write(" 0x{0:X2}", board.Receive(channel));
                }
                Console.WriteLine();
            }
        }
    }
}
