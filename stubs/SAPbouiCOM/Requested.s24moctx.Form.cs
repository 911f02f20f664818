// Stand-in for the ERP client's UI API (SAPbouiCOM), written from its callers (004
// src/Events/Custom/ManufacturingOrder/ManufacturingOrderContextMenuEventHandler.2.cs): a form's menus back to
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
