namespace Eclipse_Developer.Map.Raw.Bitmaps
{
    /// <summary>
    /// This class contains methods used to manipulate images and get information on them
    /// </summary>
    public partial class H2Bitmap
    {
        public partial class BitmapProperties
        {
            /// <summary>
            /// The type of bitmap to be used
            /// </summary>
            public enum BitmapType
            {
                /// <summary>
                /// A8 (BitmpAlpha)
                /// </summary>
                BITM_FORMAT_A8 = 0x0000,
                /// <summary>
                /// Y8 (BitmpLum)
                /// </summary>
                BITM_FORMAT_Y8 = 0x0001,
                /// <summary>
                /// AY8 (BitmpAlphaLum)
                /// </summary>
                BITM_FORMAT_AY8 = 0x0002,
                /// <summary>
                /// A8Y8
                /// </summary>
                BITM_FORMAT_A8Y8 = 0x0003,
                /// <summary>
                /// R5G6B5 (BitmpColor)
                /// </summary>
                BITM_FORMAT_R5G6B5 = 0x0006,
                /// <summary>
                /// A1R5G5B5 (BitmpAlphaColor)
                /// </summary>
                BITM_FORMAT_A1R5G5B5 = 0x0008,
                /// <summary>
                /// A4R4G4B4
                /// </summary>
                BITM_FORMAT_A4R4G4B4 = 0x0009,
                /// <summary>
                /// X8R8G8B8
                /// </summary>
                BITM_FORMAT_X8R8G8B8 = 0x000A,
                /// <summary>
                /// A8R8G8B8 (BitmpColorAlpha)
                /// </summary>
                BITM_FORMAT_A8R8G8B8 = 0x000B,
                /// <summary>
                /// DXT1
                /// </summary>
                BITM_FORMAT_DXT1 = 0x000E,
                /// <summary>
                /// DXT3A (DXT2AND3)
                /// </summary>
                BITM_FORMAT_DXT2AND3 = 0x000F,
                /// <summary>
                /// DXT5A (DXT4AND5)
                /// </summary>
                BITM_FORMAT_DXT4AND5 = 0x0010,
                /// <summary>
                /// P8 (BitmpColorInd)
                /// </summary>
                BITM_FORMAT_P8 = 0x0011,
                /// <summary>
                /// Normal 2D
                /// </summary>
                BITM_TYPE_2D = 0x0,
                /// <summary>
                /// Normal 3D
                /// </summary>
                BITM_TYPE_3D = 0x1,
                /// <summary>
                /// Cubemap
                /// </summary>
                BITM_TYPE_CUBEMAP = 0x2,
                /// <summary>
                /// 2D Lightmap
                /// </summary>
                BITM_TYPE_LIGHTMAP = 0x12,
                /// <summary>
                /// Used primarily for terrain textures
                /// </summary>
                BITM_TYPE_UNK = 0x16,
            }
        }
    }
}
