namespace Eclipse_Developer.Map.Raw.Bitmaps
{
    /// <summary>
    /// A raw chunk of a bitmap tag: the level of detail LOD_Number of bitmap block Chunk_Number
    /// </summary>
    public class BitmapRawChunk : RawChunk
    {
        private int _chunknumber;
        private int _lodnumber;

        public int Chunk_Number
        {
            get { return _chunknumber; }
            set { _chunknumber = value; }
        }
        public int LOD_Number
        {
            get { return _lodnumber; }
            set { _lodnumber = value; }
        }
    }
}
