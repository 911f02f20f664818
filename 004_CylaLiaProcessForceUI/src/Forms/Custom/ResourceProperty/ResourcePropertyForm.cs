/*
 * Runs when the resource property form loads. It refreshes the form resizer registered for this
 * form type from the freshly loaded layout. It then binds user-defined fields from a new resource
 * property document.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceProperty
{
    [LoadForm("DORBEFEN_ResourceProp", "UI/Forms/Custom/ResourceProperty/DORBEFEN_ResourcePropertyForm.xml", new[] { "DORBEFEN_17" }, licenceType: RequiredLicenceType.PPEnterprise, relativeToAssemblyLocation: true)]

    class ResourcePropertyForm : AbstractFormInitializer
    {
        public ResourcePropertyForm(Application application) : base(application)
        {
        }

        // There is no try, freeze or finally here, so any exception goes straight to the caller.
        public override void InitializeForm(Form form)
        {
            (UIInitializator.ItemEventRegister.GetProperEvent(this.FormTypeEx) as CylaLia.Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as API.Documents.ResourceProperty.IResourceProperty, ref form);
        }

    }
}
