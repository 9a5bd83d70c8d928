using System;

namespace Eclipse_Developer.Map.Raw
{
    public class RawChunk
    {
        private RawContainer _rawcontainer;
        private RawType _rawtype;
        private RawLocation _rawlocation;
        private int _offsetofpointer;
        private int _offset;
        private int _size;

        /// <summary>
        /// ReadRawData opens and reads through Raw_Container.Map, so this must be set first or
        /// reading throws.
        /// </summary>
        public RawContainer Raw_Container
        {
            get
            {
                return _rawcontainer;
            }
            set
            {
                _rawcontainer = value;
            }
        }

        // type of this
        public RawType Raw_Type
        {
            get
            {
                return _rawtype;
            }
            set
            {
                _rawtype = value;
            }
        }

        // location of this data
        public RawLocation Raw_Location
        {
            get
            {
                return _rawlocation;
            }
            set
            {
                _rawlocation = value;
            }
        }

        // offset of the pointer
        public Int32 Offset_Of_Pointer
        {
            get
            {
                return _offsetofpointer;
            }
            set
            {
                _offsetofpointer = value;
            }
        }

        /// <summary>
        /// Byte position within the file picked by Raw_Location. A value of -1 here or in Size
        /// makes ReadRawData return null instead of reading.
        /// </summary>
        public Int32 Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        // size of this
        public Int32 Size
        {
            get
            {
                return _size;
            }
            set
            {
                _size = value;
            }
        }

        /// <summary>
        /// ReadRawData passes this to Map.OpenIO to choose which file to open.
        /// </summary>
        public enum RawLocation
        {
            Internal = 0, // inside cache file
            MainMenu = 1, // inside mainmenu.map
            Shared = 2,
            SinglePlayerShared = 3,
        }

        public enum RawType
        {
            bitm = 0,
            bsp1 = 1,
            bsp2 = 2,
            bsp3 = 3,
            bsp4 = 4,
            DECR = 5,
            jmad = 6,
            ltmp = 7,
            mode1 = 8,
            mode2 = 9,
            PRTM = 10,
            snd1 = 11,
            snd2 = 12,
            weat = 13
        }

        // get the raw location and set the offset to whatever needs to be added
        public void GetRawLocation()
        {
            // Both fields are passed by ref, so this call can rewrite Offset and Raw_Location in
            // place; ReadRawData seeks to Offset inside the file Raw_Location selects, so both
            // must hold this call's result before reading.
            RawFunctions.GetRawLocation(ref _offset, ref _rawlocation);
        }

        // get data
        public byte[] ReadRawData()
        {
            // if no size or offset, return nothing
            if (Offset == -1 | Size == -1)
                return null;

            // open io
            Raw_Container.Map.OpenIO(Raw_Location);
            byte[] data;
            try
            {
                // seek to offset
                Raw_Container.Map.IO.In.BaseStream.Position = Offset;
                // read data
                data = Raw_Container.Map.IO.In.ReadBytes(Size);
            }
            finally
            {
                // close io, also when the seek or read throws
                Raw_Container.Map.CloseIO();
            }
            // return data
            return data;
        }
    }
}
