/*
 * Sets up the resource property form when it loads. It first refreshes the form resizer registered
 * for this form type from the loaded layout, then adds user-defined fields taken from an empty
 * resource property document.
 */
namespace CylaLia.ProcessForce.UI.Forms.Custom.ResourceProperty
{
    using API.Core;
    using API.UI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.UIInitializator;
    using CylaLia.ProcessForce.Packages;
    using SAPbouiCOM;

    [LoadForm("UI/Forms/Custom/ResourceProperty/DORBEFEN_ResourcePropertyForm.xml",
                new string[] { "DORBEFEN_17" }, LicenceDefinitions.ResourcePropertyLicences)]
    internal partial class ResourcePropertyForm : AbstractFormInitializer
    {
        public ResourcePropertyForm(Application application) : base(application)
        {
        }

        // There is no freeze and no exception handling here, so an exception from either step
        // reaches the caller.
        public override void InitializeForm(Form form)
        {
            (ItemEventRegister.GetProperEvent(FormTypeEx) as Core.UI.Events.ApplicationItemEvent).formresizer.UpdateFromOnLoad(form);

            // The empty document is created only to supply field definitions.
            UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ResourceProperty) as API.Documents.ResourceProperty.IResourceProperty), ref form);
        }
    }
}
