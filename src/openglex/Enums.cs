/*
 * Option sets for a graphics test: which framebuffer API and color format to render into, and
 * which scene.
 */
namespace openglex
{
    public enum TEST_FRAMEBUFFER_API
    {
        Default,
        PixelBuffer,
        FrameBufferObject
    }

    public enum TEST_FRAMEBUFFER_FORMAT
    {
        Linear,
        sRGB,
        HDR
    }

    public enum TEST_SCENE
    {
        Cube,
        Multiple_Cubes,
        Iron_Fist_Boxing_King,
        Iron_Fist_Boxing_Kings
    }
}
