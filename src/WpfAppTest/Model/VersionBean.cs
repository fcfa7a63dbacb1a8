/*
 * Describes one version record: an enabled flag, numeric code, content text, package and a force
 * flag.
 */
namespace WpfAppTest.Model
{
    public class VersionBean
    {
        public bool Enable { get; set; }
        public int Code { get; set; }
        public string Content { get; set; }
        public string Package { get; set; }
        public bool IsForce { get; set; }
    }
}
