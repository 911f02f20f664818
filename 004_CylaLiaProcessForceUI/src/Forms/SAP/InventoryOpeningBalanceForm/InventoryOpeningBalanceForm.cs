/*
 * Names, as string constants, the form type and OK button item UID of the inventory opening
 * balance form.
 */
namespace CylaLia.ProcessForce.UI.Forms.SAP.InventoryOpeningBalanceForm
{
    class InventoryOpeningBalanceForm
    {
        public const string FormTypeEx = "1474000005";

        internal class Controls
        {
            public const string OkButton = "1";
        }
    }
}
