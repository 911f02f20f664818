/*
 * Finds out whether a form holds an item with a given unique ID by scanning the form's item
 * collection.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceProperty
{
    using SAPbouiCOM;

    internal partial class ResourcePropertyForm
    {
        private bool IsObjectAlive(Form form, string uniqueId)
        {
            bool res = false;
            var it = form.Items.GetEnumerator();
            // The scan stops at the first match. It returns false when the form has no items or
            // none matches.
            while (it.MoveNext())
            {
                if (((Item)(it.Current)).UniqueID == uniqueId)
                {
                    res = true;
                    break;
                }
            }

            return res;
        }
    }
}
