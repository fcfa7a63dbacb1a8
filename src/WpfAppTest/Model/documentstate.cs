/*
 * Carries a status, a URL and a Price, each wrapping a private field. Price is a double and stays
 * 0 when unset.
 */
namespace WpfAppTest.Model
{
    internal class DocumentState
    {
        private string _Status;
        public string Status
        {
            get { return _Status; }
            set { _Status = value; }
        }
        private string _Url;
        public string Url
        {
            get { return _Url; }
            set { _Url = value; }
        }
        private double _Price;
        public double Price
        {
            get { return _Price; }
            set { _Price = value; }
        }
    }
}
