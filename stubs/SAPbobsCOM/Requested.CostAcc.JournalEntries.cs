// Stand-in for the DI API: the journal entry's posting date, which cost accounting sets.
namespace SAPbobsCOM
{
    public partial class JournalEntries
    {
        public System.DateTime ReferenceDate { get { return G("RefDate", new System.DateTime(1899, 12, 30)); } set { S("RefDate", value); } }
    }
}
