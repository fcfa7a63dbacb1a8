/*
 * Data holder for a default key entry: display name, English name, key string and area, plus
 * nullable Target and Platform that stay null when absent. Each property reads and writes a
 * private backing field with no validation or change notification.
 */
namespace WpfAppTest.Model
{
    public class DefaultKeyBean
    {
        private string _Name;
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }
        private string _EnName;
        public string EnName
        {
            get { return _EnName; }
            set { _EnName = value; }
        }
        private string _Key;
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        private int? _Target;
        public int? Target
        {
            get { return _Target; }
            set { _Target = value; }
        }
        private int? _Platform;
        public int? Platform
        {
            get { return _Platform; }
            set { _Platform = value; }
        }
        private string _Area;
        public string Area
        {
            get { return _Area; }
            set { _Area = value; }
        }
    }
}
