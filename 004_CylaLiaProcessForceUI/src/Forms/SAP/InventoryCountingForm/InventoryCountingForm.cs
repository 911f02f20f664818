/*
 * Names, as string constants, the form type and OK button item UID of the inventory counting form.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.InventoryCountingForm
{
    class InventoryCountingForm
    {
        public const string FormTypeEx = "1474000001";

        internal class Controls
        {
            public const string OkButton = "1";
        }
    }
}
