/*
 * Names, as string constants, the form type and OK button item UID of the inventory posting form.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.InventoryPostingForm
{
    class InventoryPostingForm
    {
        public const string FormTypeEx = "1474000006";

        internal class Controls
        {
            public const string OkButton = "1";
        }
    }
}
