/*
 * Four-string country record holding name, number, Regular and first letters, all set by the
 * constructor but still settable afterwards.
 */
namespace WpfAppTest.Model
{
    internal class CountryItem
    {
        public CountryItem(string name, string number, string regular, string firstLetters)
        {
            Name = name;
            Number = number;
            Regular = regular;
            FirstLetters = firstLetters;
        }

        public string Name { get; set; }

        public string Number { get; set; }

        public string Regular { get; set; }

        public string FirstLetters { get; set; }
    }
}
