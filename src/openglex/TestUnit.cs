/*
 * Holds a single public static flag, FastBoot, which starts as false.
 */
namespace openglex
{
    public static class TestUnit
    {
        public static bool FastBoot = false;
    }
}
