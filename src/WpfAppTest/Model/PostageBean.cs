/*
 * A tariff entry whose ToString joins name and point with two spaces, so a list can show it
 * directly.
 */
namespace WpfAppTest.Model
{
    /// <summary>
    /// 资费说明
    /// </summary>
    public class PostageBean
    {
        public string Name { get; set; }
        public string Point { get; set; }

        public override string ToString() => $"{Name}  {Point}";
    }
}
