// Stand-in for the ERP client's UI API (SAPbouiCOM), written from its callers (004
// src/Events/SAP/JournalEntries/JournalEntriesEventHandler.2.cs): the UID of the side form that
// shows a form's user-defined fields. The stand-in client opens no such side form, so it stays empty.
namespace SAPbouiCOM
{
    public partial class Form
    {
        public string UDFFormUID { get; internal set; } = string.Empty;
    }
}
