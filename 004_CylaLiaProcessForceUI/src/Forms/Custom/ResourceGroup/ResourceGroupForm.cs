/*
 * Prepares the resource group form by creating a resource group document through the UDO factory
 * and having it add its user fields to the given form; the LoadForm attribute ties the class to
 * its form ID and XML layout.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceGroup
{
    [SafeLogMethodExecution]
    [LoadForm("DORBEFEN_ResourceGroup", "UI/Forms/Custom/ResourceGroup/DORBEFEN_ResourceGroupForm.xml", new[] { "DORBEFEN_11" },
        LicenceAttribute.RequiredLicenceType.LOAD_MACHINE_GROUP,
        LicenceAttribute.RequiredLicenceType.MANAGE_MACHINE_GROUP)]
    internal class ResourceGroupForm : AbstractFormInitializer
    {
        public ResourceGroupForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            // The `as` cast yields null if the factory returns some other type, and the next line
            // would then throw.
            var resourceGroup = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ResourceGroup) as API.Documents.ResourceGroup.IResourceGroup;
            resourceGroup.InitializeUserFields(ref form);
        }
    }
}
