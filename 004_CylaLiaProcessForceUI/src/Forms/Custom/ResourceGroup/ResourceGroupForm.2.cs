/*
 * Initializes user-defined fields on the resource group form from a resource group document, and
 * provides a check for whether an item with a given unique ID exists on a form.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ResourceGroup;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceGroup
{
    /// <summary>
    /// Loads the resource group form for form type DORBEFEN_11 under either of the two licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/ResourceGroup/DORBEFEN_ResourceGroupForm.xml", new string[] { "DORBEFEN_11" }, RequiredLicenceType.DORBEFEN_PLANNING_STANDARD, RequiredLicenceType.DORBEFEN_UTILITY_ADVANCED)]
    class ResourceGroupForm : AbstractFormInitializer
    {
        public ResourceGroupForm(SAPbouiCOM.Application application) : base(application)
        { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // The document is used only to drive user-field initialization.
            var _ResourceGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OROG) as IResourceGroup;
            UDFInitializator.InitializeUserFields(_ResourceGroup, ref form);
        }
        // Walks the form's items in order and stops at the first one whose UniqueID equals
        // uniqueId. With no match, or no items at all, it returns false.
        private bool IsObjectAlive(SAPbouiCOM.Form form, string uniqueId)
        {
            bool found = false;
            var enumerator = form.Items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (((SAPbouiCOM.Item)enumerator.Current).UniqueID == uniqueId)
                {
                    found = true;
                    break;
                }
            }
            return found;
        }
    }
}
