/*
 * A plain data holder for one rendering test choice, whose Renderer may be null.
 */
namespace openglex
{
    public class RenderingTestOption
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Label { get; set; }
        public int? Renderer { get; set; }
        public bool IsAvailable { get; set; }
        public string UnavailableReason { get; set; }
    }
}
