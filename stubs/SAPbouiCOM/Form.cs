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

// Stand-in for the ERP client's UI API (SAPbouiCOM), written from its callers (004
// src/Events/Custom/ManufacturingOrder/ManufacturingOrderContextMenuEventHandler.OnMenuClickBefore.cs): a form's menus back to
// their standard state (every menu the add-on turned off with EnableMenu is on again).
namespace SAPbouiCOM
{
    public partial class Form
    {
        public void ResetMenuStatus()
        {
            disabledMenus.Clear();
        }
    }
}
