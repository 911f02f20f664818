/*
 * Sets up the operation property form: when a form of this kind is initialized, its user-defined
 * fields are prepared from an empty operation property document made by the factory.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Options;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationProperty
{
    [LoadForm("DORBEFEN_OperationProp", @"UI/Forms/Custom/OperationProperty/DORBEFEN_OperationPropertyForm.xml", new string[] { "DORBEFEN_16" }, RequiredLicenceType.PROCESSFORCE_FOR_SAP_BUSINESS_ONE, RequiredLicenceType.PROCESSFORCE_FOR_SAP_BUSINESS_ONE_TRIAL)]
    internal class OperationPropertyForm : AbstractFormInitializer
    {
        public OperationPropertyForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // An empty key and the Document_OperationProperty type give a blank document, cast to
            // IOperationProperty, which is passed with the form by reference.
            UDFInitializator.InitializeUserFields(Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_OperationProperty) as API.Documents.OperationProperty.IOperationProperty, ref form);
        }
    }
}
