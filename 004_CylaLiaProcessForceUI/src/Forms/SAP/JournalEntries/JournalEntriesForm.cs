/*
 * Names the journal entries form type "392" and its user-defined-fields form, whose type is the
 * same number negated.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.JournalEntries
{
    class JournalEntriesForm
    {
        public const string JOURNAL_ENTRIES_FORM_TYPE = "392";
        public const string JOURNAL_ENTRIES_UDFFORM_TYPE = "-392";

        public JournalEntriesForm()
        {

        }
    }
}
