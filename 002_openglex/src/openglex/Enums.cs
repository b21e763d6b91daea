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
}
