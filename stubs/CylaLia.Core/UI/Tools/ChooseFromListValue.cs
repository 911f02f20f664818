// Replacement of the maker's framework (CylaLia.Core), written from its callers in this repo.
// One value chosen in a choose-from-list: its field, its value and the row it goes to.
namespace CylaLia.Core.UI.Tools
{
    public partial class ChooseFromListValue
    {
        public ChooseFromListValue(string field, object value, int row)
        {
            Field = field;
            Value = value;
            Row = row;
        }

        public string Field { get; private set; }

        public object Value { get; private set; }

        public int Row { get; private set; }
    }
}
