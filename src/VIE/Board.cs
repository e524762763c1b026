/*
 * Reads and writes the byte-wide channels of one I/O card through the VTioDLL.dll port calls. Each
 * channel's port address is BaseAddress + BoardType.ChannelAddressOffset + channel *
 * BoardType.ChannelOffsetIncrement, and Receive, Send and Reset all use this formula. BoardType
 * must be set before any of them runs, or the property access throws NullReferenceException. None
 * of these methods read the Bus, IRQ and SlotNumber values.
 */
using System.Runtime.InteropServices;

namespace VIE
{
    public class Board
    {
        /// <summary>
        /// I/O base address that the driver reported for this card. Every channel's port address is
        /// computed from it.
        /// </summary>
        private int _baseAddr;
        private BoardType _boardType;
        private short _bus;
        private short _irqNo;
        private short _slotNumber;
        
        [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_InpByte@@YAEK@Z", CharSet = CharSet.Auto, ExactSpelling = false,
         CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern byte VTIO_InpByte([In] [MarshalAs(UnmanagedType.U4)] int dwIOAddr);
        [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_InpWord@@YAGK@Z", CharSet = CharSet.Auto, ExactSpelling = false, 
         CallingConvention = CallingConvention.StdCall)]
                [return: MarshalAs(UnmanagedType.U2)]
        private static extern short VTIO_InpWord([In] [MarshalAs(UnmanagedType.U4)] int dwIOAddr);
        [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_OutpByte@@YAXKE@Z", CharSet = CharSet.Auto, ExactSpelling = false, 
         CallingConvention = CallingConvention.StdCall)]
        private static extern void VTIO_OutpByte([In] [MarshalAs(UnmanagedType.U4)] int dwIOAddr, 
                                        [In] [MarshalAs(UnmanagedType.U1)] byte bData);
        [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_OutpWord@@YAXKG@Z", CharSet = CharSet.Auto, ExactSpelling = false,
         CallingConvention = CallingConvention.StdCall)]
        private static extern void VTIO_OutpWord([In] [MarshalAs(UnmanagedType.U4)] int dwIOAddr, 
                                        [In] [MarshalAs(UnmanagedType.U2)] short wData);
        ~Board()
        {
        }        
        public byte Receive(int channel)
        {
            // Example: base 0xE000, offset 0x0, increment 0x4 and channel 2 give port 0xE008. The
            // U1 marshalling returns the port's byte unsigned.
            return VTIO_InpByte(_baseAddr + 
                _boardType.ChannelAddressOffset + (channel * 
                _boardType.ChannelOffsetIncrement));            
        }
        public void Reset()
        {
            // Writes 0 to each channel in order, from 0 to TotalChannels - 1. If TotalChannels is
            // 0 or less, no port is written.
            for (int i = 0; i < _boardType.TotalChannels; i++)
            {
                VTIO_OutpByte(_baseAddr + 
                _boardType.ChannelAddressOffset + 
                (i * _boardType.ChannelOffsetIncrement), 0);
                
            }
        }
        public void Send(int channel, byte byteToSend)
        {
        
            // Uses the same address formula as Receive, so one channel number names the same port
            // for reading and writing.
            VTIO_OutpByte(_baseAddr + 
                _boardType.ChannelAddressOffset + (channel * 
                _boardType.ChannelOffsetIncrement), byteToSend);
        }        
        #region Setter/Accessor

        public int BaseAddress
        {
            get { return _baseAddr; } 
            set { _baseAddr = value; } 
        }       
        /// <summary>
        /// BoardManager gives each Board its own BoardType clone. Changing the offset or increment
        /// here therefore moves only this card's port addresses.
        /// </summary>
        public BoardType BoardType
        {
            get { return _boardType; }
            set{_boardType = value;}
        }
        public short Bus
        {
            set {_bus = value;}
            get {return _bus;}            
        }
        public short IRQ
        {
            set {_irqNo = value;}
            get {return _irqNo;}            
        }        
       public short SlotNumber
        {
            set {_slotNumber = value;}
          get {return _slotNumber;}          
        }
        #endregion
    }
}
