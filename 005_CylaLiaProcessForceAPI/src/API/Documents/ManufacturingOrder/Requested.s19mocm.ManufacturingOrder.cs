using CylaLia.ProcessForce.API.Enumerators;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.API.Documents.ManufacturingOrder
{
    /// <summary>
    /// The order screen's items by the order's status (written from its callers: the screens call it
    /// after an order is loaded, in handler pieces still out of the build, and, built, the details
    /// screen for a finished or closed order after its remarks changed the form's mode). A finished or closed order can no longer be edited: its edit fields, combo
    /// boxes and matrices (the kinds the screen's handlers count as editable) are disabled; the
    /// remarks box (an extended edit) and the buttons stay as they are. Any other status leaves the
    /// items as the screen's handlers set them.
    /// The third argument, which every caller passes as true, is not told by any caller.
    /// </summary>
    public partial class ManufacturingOrder
    {
        public static void UISetFormByStatus(Form form, ManufacturingOrderStatus status, bool setAll = true)
        {
            if (status != ManufacturingOrderStatus.Finished && status != ManufacturingOrderStatus.Closed)
                return;
            UI.Tools.FormTools.DisableEditableItems(form);
        }
    }
}
