/*
 * Keeps one process-wide driver session for the VTioDLL.dll cards and finds the cards that are
 * installed. The first read of Instance builds the singleton, and its constructor opens the driver
 * through Start; the finalizer closes it through Stop. GetAvailableBoards reads boardslist.xml and
 * builds one BoardType from each /board-list/board element. For each ID of that type, it asks the
 * driver how many matching cards exist and where each one sits. It returns one Board per card
 * found, and each Board carries its own clone of the type.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using VIE;
using System.Xml;


namespace VIE
{
  public sealed class BoardManager
  {
    /// <summary>
    /// True between a successful driver open and the next Stop. Start checks it so the driver is
    /// not opened twice.
    /// </summary>
    private bool _isInit;
    /// <summary>
    /// Volatile so that, in the double-checked lock in Instance, a thread sees the reference only
    /// after the constructor has finished.
    /// </summary>
    private static volatile BoardManager instance;
    private static object syncRoot = new Object();

    /// <summary>
    /// Status values returned by the driver calls. Start and the per-card search compare results
    /// against Success and Error.
    /// </summary>
    private enum ReturnCodes
    {
      Success = 0,
      CloseError = 100,
      Error = -1,
      InitErrpr = 1,
      NoBoard = 9
    }
    [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_DriverOpen@@YAGXZ", CharSet = CharSet.Auto, ExactSpelling = false,
     CallingConvention = CallingConvention.StdCall)]
    private static extern short VTIO_DriverOpen();

    [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_DriverClose@@YAGXZ", CharSet = CharSet.Auto, ExactSpelling = false,
     CallingConvention = CallingConvention.StdCall)]
    private static extern short VTIO_DriverClose();

    [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_FindTotalCard@@YAGPEAGKK@Z", CharSet = CharSet.Auto, ExactSpelling = false,
     CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U2)]
    private static extern short VTIO_FindTotalCard(
                                     [In, Out, MarshalAs(UnmanagedType.U2)] 
                                     ref short wDevice, 
                                     [In, MarshalAs(UnmanagedType.U4)] int dwType, 
                                     [In, MarshalAs(UnmanagedType.U4)] int dwVTDeviceID);

    [DllImport("VTioDLL.dll", EntryPoint = "?VTIO_GetDeviceAddress@@YAGGPEAKPEAG11@Z", CharSet = CharSet.Auto, ExactSpelling = false, 
     CallingConvention = CallingConvention.StdCall)]
    [return: MarshalAs(UnmanagedType.U2)]
    private static extern short VTIO_GetDeviceAddress(
                                        [In, MarshalAs(UnmanagedType.U2)] 
                                        short wDeviceNo, 
                                        [In, Out, MarshalAs(UnmanagedType.U4)] 
                                        ref int dwBaseAddr, 
                                        [In, Out, MarshalAs(UnmanagedType.U2)] 
                                        ref short wIrqNo, 
                                        [In, Out, MarshalAs(UnmanagedType.U2)] 
                                        ref short wBus, 
                                        [In, Out, MarshalAs(UnmanagedType.U2)] 
                                        ref short wSlot);                                           

   
    private BoardManager()
    {
      // Init the Syvilix DLL
      Start();
    }
    ~BoardManager()
    {
      // Release the Syvilix DLL
      Stop();
    }
    #region Get available boards
    /// <summary>
    /// Parses every board element in order and concatenates the cards found for each. A missing
    /// required child element makes SelectSingleNode return null and throws. Text that does not
    /// parse throws FormatException. If the file has no board elements, the result is an empty
    /// list.
    /// </summary>
    public List<Board> GetAvailableBoards() 
    {
      List<Board> availableBoards = new List<Board>(); 
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.Load("boardslist.xml");
      // Result in a node list
      XmlNodeList nodeList = xmlDocument.SelectNodes("/board-list/board");      
      
      for (int index = 0; index < nodeList.Count; index++)
      {                                                    
        // Try to add all card type into available board
        BoardType bt = new BoardType();
        // Set up the name
        bt.Name = nodeList[index].FirstChild.InnerText;
        XmlNodeList cardIdNodeList = nodeList[index].SelectNodes("ID");
        bt.ID = new short[cardIdNodeList.Count];
        for(int xmlNodeListIndex = 0; xmlNodeListIndex < cardIdNodeList.Count; 
          xmlNodeListIndex++)
        {                                    
          // IDs are hex text, so "1A" becomes 26. 8000 to FFFF are held as negative shorts, and a
          // value above FFFF fails to convert to Int16.
          bt.ID[xmlNodeListIndex] = Convert.ToInt16(cardIdNodeList[xmlNodeListIndex].InnerText, 16); 
        }
        string cardType = nodeList[index].SelectSingleNode("card-type").InnerText;
        // The text must match the enum name exactly, such as "Type1". Any other text leaves Type
        // at its default of 0.
        if(cardType.Equals(CardType.Type1.ToString()))
        {
          bt.Type = CardType.Type1;
        }else if (cardType.Equals(CardType.Type2.ToString()))
        {
          bt.Type = CardType.Type2;
        }
        // Set up the permission for read/write
        bt.Readable = Convert.ToBoolean(nodeList[index].
                                            SelectSingleNode("readable").InnerText);
        bt.Writable = Convert.ToBoolean(nodeList[index].
                                            SelectSingleNode("writable").InnerText);           
        // Set up port address offset
        bt.ChannelAddressOffset = Convert.ToInt32(nodeList[index].
                                        SelectSingleNode("channel-address-offset").InnerText, 16);  
        // Set up port address increment value
        bt.ChannelOffsetIncrement = Convert.ToInt32(nodeList[index].
                                        SelectSingleNode("channel-address-increment").InnerText, 16);        
        // Total channel available
        bt.TotalChannels = Convert.ToInt32(nodeList[index].
                                                SelectSingleNode("num-channels").InnerText);

        // This one is to find out which pin can be controlled ~!
        // Set up the default pin label's name
        // Retrieve write pin
        XmlNode node = nodeList[index].SelectSingleNode("writable-bits");
        
        bt.WritableBits = Convert.ToInt32(node.SelectSingleNode("total").InnerText);      

        // Every bit first gets its index as a name, so with a total of 4 the names start as "0" to
        // "3".
        bt.WritableBitsName = new string[bt.WritableBits];
        for(int idx = 0; idx < bt.WritableBits ; idx++)
        {
          bt.WritableBitsName[idx] = idx.ToString();          
        }
        // Get those "pin" that have a label
        XmlNodeList bitNodeList = node.SelectNodes("bit");
        for (int idx = 0; idx < bitNodeList.Count; 
              idx++)
        {
          // A labelled bit overwrites its default name. An index outside 0..total-1 throws
          // IndexOutOfRangeException, and if an index repeats, the last label wins.
          bt.WritableBitsName[Convert.ToInt32(bitNodeList[idx].Attributes["index"].Value)] = 
            bitNodeList[idx].Attributes["name"].Value;                    
        }
        // Retrieve read pin
        node = nodeList[index].SelectSingleNode("readable-bits");
        bt.ReadableBits = Convert.ToInt32(node.SelectSingleNode("total").InnerText);      
        
        bt.ReadableBitsName = new string[bt.ReadableBits];        
        for(int idx = 0; idx < bt.ReadableBits ; idx++)
        {
          bt.ReadableBitsName[idx] = idx.ToString();                    
        }

        // Get those "pin" that have a label
        bitNodeList = node.SelectNodes("bit");
        for(int idx = 0; idx < bitNodeList.Count; 
              idx++)
        {
          bt.ReadableBitsName[Convert.ToInt32(bitNodeList[idx].Attributes["index"].Value)] = 
            bitNodeList[idx].Attributes["name"].Value;                    
        }
        // Check if it's an buffered (inverted) input
        bt.ExternalInput = Convert.ToBoolean(nodeList[index].
          SelectSingleNode("external-module-in").InnerText);               

        // Check if there's an buffered (inverted) output
        bt.ExternalOutput = Convert.ToBoolean(nodeList[index].
          SelectSingleNode("external-module-out").InnerText);

        // Check if there's an inverted input
        bt.InvertedInput = Convert.ToBoolean(nodeList[index].
          SelectSingleNode("inverted-input").InnerText);   
                  
        // Each ID of this type is searched separately, so one type can add cards found under
        // several IDs.
        availableBoards.AddRange(GetAvailableBoards(bt));        
      }

      return availableBoards ;
    }
    /// <summary>
    /// Returns an empty list for a null type. Otherwise it searches each ID in bt.ID in order,
    /// using bt.Type as the card type.
    /// </summary>
    public List<Board> GetAvailableBoards(BoardType bt)
    {
      List<Board> retList = new List<Board>();
      if(bt != null)
      {
        foreach(short cardId in bt.ID)
        {
          // The ushort cast turns a negative short back into its 16-bit value before widening:
          // -32768 becomes 32768, not -32768.
          retList.AddRange(GetAvailableBoards(bt, bt.Type, (ushort)cardId));                
        }
      }
      return retList;      
    }

    private List<Board> GetAvailableBoards(BoardType bt, CardType type, int cardId)
    {
      short maxSearch = 0;
      // The driver writes the number of matching cards into maxSearch. The CardType value, 1 or 2,
      // goes in as the type argument.
      int st = VTIO_FindTotalCard(ref maxSearch, Convert.ToInt32(type), cardId);
      int lOutIoBaseAddr = 0;
      short wOutIrqNo = 0;
      short wOutBus = 0;
      short wOutSlot = 0;       

      List<Board> bList = new List<Board>();       
      
      // Any status other than Success returns an empty list for this ID, with no exception.
      if(st == Convert.ToInt32(ReturnCodes.Success))
      {
        // Device numbers start at 0 for each search, so the results of the preceding
        // VTIO_FindTotalCard call decide what each number refers to.
        for (short loop = 0; loop < maxSearch; loop++)
        {
          short val = VTIO_GetDeviceAddress(loop, ref lOutIoBaseAddr, ref wOutIrqNo, 
            ref wOutBus, ref wOutSlot);
          
          // Only -1 throws. Any other status is accepted, and the ref variables are reused across
          // iterations, so a Board can carry values left from an earlier card.
          if (val == Convert.ToInt32(ReturnCodes.Error))
          {
            throw new Exception("Failed to get  base address of the board~!");                                                
          }
          // Each card gets its own BoardType clone, so later changes to one card's offsets do not
          // affect the others.
          Board b = new Board() { 
                      BoardType = (BoardType)bt.Clone(),
                      BaseAddress = lOutIoBaseAddr,
                      IRQ = wOutIrqNo,
                      Bus = wOutBus,
                      SlotNumber = wOutSlot};
            
          bList.Add(b);
        }
      }
      return bList;
    }

    #endregion

    /// <summary>
    /// Double-checked locking: the lock is taken only while no instance exists. If the constructor
    /// throws from Start, instance stays null, and the next read tries to create it again.
    /// </summary>
    public static BoardManager Instance
    {
      get
      {
        if (instance == null)
        {
          lock (syncRoot)
          {
            if (instance == null)
              instance = new BoardManager();
          }
        }

        return instance;
      }
    }

    public bool Start()
    {
      // The driver is opened once, and again after Stop. After a failure _isInit stays false, so
      // a later call tries again.
      if (!_isInit)
      {
        // Success marks the driver open. Error (-1) throws IOException. Any other code, such as 1
        // or 9, returns false without throwing.
        int output = VTIO_DriverOpen();
        switch ((ReturnCodes)output)
        {
          case ReturnCodes.Success:
            break;
          case ReturnCodes.Error:
            throw new System.IO.IOException("Unable to init");            
          default:
            return _isInit;
        }
        _isInit = true;
      }
      return _isInit;
    }

    /// <summary>
    /// Closes the driver whatever the current state is and ignores the returned status. The next
    /// Start then opens it again.
    /// </summary>
    public void Stop()
    {
      VTIO_DriverClose();
      _isInit = false;
    }    
  }
}
