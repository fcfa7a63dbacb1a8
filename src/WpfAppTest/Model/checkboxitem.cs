/*
 * Name and value string pair, both set by the constructor and still settable afterwards.
 */
namespace WpfAppTest.Model
{
    internal class CheckBoxItem
    {
        public CheckBoxItem(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; set; }

        public string Value { get; set; }
    }
}
