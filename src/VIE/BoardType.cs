/*
 * Describes one board model as read from boardslist.xml: its type, IDs, channel port layout,
 * read/write permission and named bits. BoardManager fills one instance per board element. It then
 * gives every card it finds a copy made by Clone, which Board uses to compute port addresses.
 */
using System;

namespace VIE
{
    /// <summary>
    /// The numeric value of these members is passed to the driver as the card type when searching
    /// for cards.
    /// </summary>
    public enum CardType
    {
        Type1 = 1,
        Type2 = 2
    }
    [Serializable]
    public class BoardType : System.ICloneable
    {
        CardType _cardType;
        int _channelAddressIncrement;
        int _channelAddressOffset;
        bool _externalModuleIn;
        bool _externalModuleOut;
        /// <summary>
        /// Card IDs as parsed from hex text. IDs from 8000 to FFFF are stored as negative shorts,
        /// and the search casts them back to ushort.
        /// </summary>
        short[] _id;
        bool _invertedInput;
        string _name;
        int _numChannels;
        bool _readable;
        int _readableBits;
        string[] _readableBitsName;
        bool _writable;
        int _writableBits;
        string[] _writableBitsName;

        /// <summary>
        /// Copies every field into a new instance. The ID array is duplicated, but both bit-name
        /// arrays are shared, so renaming a bit through one copy shows in every copy. If ID or Name
        /// is null, this throws NullReferenceException.
        /// </summary>
        public object Clone()
        {
            BoardType boardType = new BoardType();
            boardType._readableBitsName = this._readableBitsName;
            boardType._writableBitsName = this._writableBitsName;
            boardType._writableBits  = this._writableBits;
            boardType._readableBits = this._readableBits;
            boardType._readable = this._readable;
            boardType._writable = this._writable;
            boardType._invertedInput = this._invertedInput;
            boardType._externalModuleIn = this._externalModuleIn;
            boardType._externalModuleOut = this._externalModuleOut;
            boardType.ChannelAddressOffset = this.ChannelAddressOffset;
            boardType.ChannelOffsetIncrement = this.ChannelOffsetIncrement;            
            boardType.ID = (short[])this.ID.Clone();
            boardType.Name = (string)this.Name.Clone();
            boardType.TotalChannels = this.TotalChannels;
            boardType.Type = this.Type;                                 
            return boardType; 
        }

        #region Setter/Accessor
        /// <summary>
        /// Added to the card's base address before the channel term, in hex units as read from the
        /// file.
        /// </summary>
        public int ChannelAddressOffset
        {
            get { return _channelAddressOffset; }
            set { _channelAddressOffset = value; }
        }

        /// <summary>
        /// Distance between neighbouring channel ports. Channel n is at ChannelAddressOffset + n
        /// times this value.
        /// </summary>
        public int ChannelOffsetIncrement
        {
            get { return _channelAddressIncrement; }
            set { _channelAddressIncrement = value; }
        }

        public bool ExternalInput
        {
            get { return _externalModuleIn; }
            set { _externalModuleIn = value; }
        }


        public bool ExternalOutput
        {
            get { return _externalModuleOut; }
            set { _externalModuleOut = value; }
        }


        public short[] ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public bool InvertedInput
        {
            get { return _invertedInput; }
            set { _invertedInput = value; }
        }


        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public bool Readable
        {
            get { return _readable; }
            set { _readable = value; }
        }

        /// <summary>
        /// When built by BoardManager, this equals the length of ReadableBitsName, and each name
        /// defaults to its index.
        /// </summary>
        public int ReadableBits
        {
            get { return _readableBits; }
            set { _readableBits = value; }
        }

        public string[] ReadableBitsName
        {
            get { return _readableBitsName; }
            set { _readableBitsName = value; }
        }

        public int TotalChannels
        {
            get { return _numChannels; }
            set { _numChannels = value; }
        }


        public CardType Type
        {
            get { return _cardType; }
            set { _cardType = value; }

        }

        public bool Writable
        {
            get { return _writable; }
            set { _writable = value; }
        }

        /// <summary>
        /// When built by BoardManager, this equals the length of WritableBitsName, and unlabelled
        /// bits keep their index as their name.
        /// </summary>
        public int WritableBits
        {
            get { return _writableBits; }
            set { _writableBits = value; }
        }

        public string[] WritableBitsName
        {
            get { return _writableBitsName; }
            set { _writableBitsName = value; }
        }
        #endregion
    }
}
