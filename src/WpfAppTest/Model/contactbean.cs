/*
 * Plain data holder for a contact entry: an id, title, code, value, key and image URL, with parent
 * id and platform nullable so they can be absent. Every property is a getter and setter over a
 * private backing field with no checks. The nested Business class bundles a BitmapImage with a
 * name and a description, all supplied through its constructor.
 */
using System.Windows.Media.Imaging;

namespace WpfAppTest.Model
{
    internal class ContactBean
    {
        private long _Id;
        public long Id
        {
            get { return _Id; }
            set { _Id = value; }
        }
        private string _Title;
        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _Code;
        public string Code
        {
            get { return _Code; }
            set { _Code = value; }
        }
        private string _Value;
        public string Value
        {
            get { return _Value; }
            set { _Value = value; }
        }
        /// <summary>
        /// Nullable, so a missing parent stays null instead of becoming 0.
        /// </summary>
        private int? _ParentId;
        public int? ParentId
        {
            get { return _ParentId; }
            set { _ParentId = value; }
        }
        private int? _Platform;
        public int? Platform
        {
            get { return _Platform; }
            set { _Platform = value; }
        }
        private string _Key;
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }
        private string _ImageUrl;
        public string ImageUrl
        {
            get { return _ImageUrl; }
            set { _ImageUrl = value; }
        }

        public class Business
        {
            /// <summary>
            /// The constructor parameters share the backing fields' names, so this. is needed to
            /// assign the fields instead of assigning each parameter to itself.
            /// </summary>
            public Business(BitmapImage _Souce, string _Name, string _Desc)
            {
                this._Souce = _Souce;
                this._Name = _Name;
                this._Desc = _Desc;
            }

            private BitmapImage _Souce;
            public BitmapImage Souce
            {
                get { return _Souce; }
                set { _Souce = value; }
            }

            private string _Name;
            public string Name
            {
                get { return _Name; }
                set { _Name = value; }
            }

            private string _Desc;
            public string Desc
            {
                get { return _Desc; }
                set { _Desc = value; }
            }
        }
    }
}
