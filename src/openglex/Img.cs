/*
 * Groups integer constants into three independent sets: renderer bit flags, consecutive image
 * numbers and database source numbers. Only the renderer set is built for combining. The other two
 * are plain ordinals whose ranges overlap each other.
 */
namespace openglex
{
    public static class Img
    {
        /// <summary>
        /// Each RENDERER value is a distinct single bit, doubling from 1 to 4096, so several
        /// renderers fit in one int. For example, RENDERER_3_3 | RENDERER_4_6 is 32 + 4096 = 4128,
        /// and (mask &amp; RENDERER_4_0) != 0 tests whether one is included.
        /// </summary>
        public const int RENDERER_GDI = 1;
        public const int RENDERER_2_0 = 2;
        public const int RENDERER_3_0 = 4;
        public const int RENDERER_3_1 = 8;
        public const int RENDERER_3_2 = 16;
        public const int RENDERER_3_3 = 32;
        public const int RENDERER_4_0 = 64;
        public const int RENDERER_4_1 = 128;
        public const int RENDERER_4_2 = 256;
        public const int RENDERER_4_3 = 512;
        public const int RENDERER_4_4 = 1024;
        public const int RENDERER_4_5 = 2048;
        public const int RENDERER_4_6 = 4096;

        /// <summary>
        /// The IMG values run from 0 to 47 with no gaps, so OR-ing them gives no useful result.
        /// IMG_APPLE | IMG_ATI is 1 | 2 = 3, which is IMG_TEAPOT.
        /// </summary>
        public const int IMG_3DFX = 0;
        public const int IMG_APPLE = 1;
        public const int IMG_ATI = 2;
        public const int IMG_TEAPOT = 3;
        public const int IMG_HP = 4;
        public const int IMG_IBM = 5;
        public const int IMG_INTEL = 6;
        public const int IMG_I3D = 7;
        public const int IMG_KTX = 8;
        public const int IMG_NV = 9;
        public const int IMG_OGL = 10;
        public const int IMG_S3 = 11;
        public const int IMG_SGI = 12;
        public const int IMG_SUN = 13;
        public const int IMG_WIN = 14;
        public const int IMG_FOLDERCLOSED = 15;
        public const int IMG_FOLDER = 16;
        public const int IMG_COMPLIANCE = 17;
        public const int IMG_VALID = 18;
        public const int IMG_INVALID = 19;
        public const int IMG_INFO = 20;
        public const int IMG_DISPLAY = 21;
        public const int IMG_SYS = 22;
        public const int IMG_MACOS = 23;
        public const int IMG_LINUX = 24;
        public const int IMG_RENDERER = 25;
        public const int IMG_EXTENSION = 26;
        public const int IMG_DISCONTINUED = 27;
        public const int IMG_CORE = 28;
        public const int IMG_AFFECTS = 29;
        public const int IMG_DEPENDS = 30;
        public const int IMG_UNCHECKED = 31;
        public const int IMG_UNUSED = 32;
        public const int IMG_DRV = 33;
        public const int IMG_VENDOR = 34;
        public const int IMG_VERSIONS = 35;
        public const int IMG_GL = 36;
        public const int IMG_SIS = 37;
        public const int IMG_XGI = 38;
        public const int IMG_3DLABS = 39;
        public const int IMG_IMT = 40;
        public const int IMG_IOS = 41;
        public const int IMG_BE = 42;
        public const int IMG_ANDROID = 43;
        public const int IMG_QUALCOMM = 44;
        public const int IMG_ARM = 45;
        public const int IMG_AMD = 46;
        public const int IMG_EMPTY = 47;

        /// <summary>
        /// The GV_DB values count from 0 to 6 on their own, so GV_DB_NVIDIA and IMG_APPLE share the
        /// value 1 without being related.
        /// </summary>
        public const int GV_DB_SGI = 0;
        public const int GV_DB_NVIDIA = 1;
        public const int GV_DB_DELPHI3D = 2;
        public const int GV_DB_GOOGLE = 3;
        public const int GV_DB_APPLE = 4;
        public const int GV_DB_KHRONOS = 5;
        public const int GV_DB_ZALVAREX = 6;
    }
}
