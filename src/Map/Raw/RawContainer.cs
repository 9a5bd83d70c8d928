using System.Collections.Generic;

namespace Eclipse_Developer.Map.Raw
{
    /// <summary>
    /// Holds the raw chunks of one tag and the map they are read through
    /// </summary>
    public class RawContainer
    {
        private HaloMap _map;
        private List<RawChunk> _chunks = new List<RawChunk>();

        public HaloMap Map
        {
            get { return _map; }
            set { _map = value; }
        }
        public List<RawChunk> Chunks
        {
            get { return _chunks; }
            set { _chunks = value; }
        }
    }
}
