using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    /// <summary>
    /// Registers this form under DORBEFEN_OIOP_CODE with its XML layout and the DORBEFEN_18 entry,
    /// requiring the Production and POST_PROD_OUTPUT_INPUT licence types.
    /// </summary>
    [LoadForm("DORBEFEN_OIOP_CODE", @"UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml", new string[] { "DORBEFEN_18" }, RequiredLicenceType.Production, RequiredLicenceType.POST_PROD_OUTPUT_INPUT)]
    class OperationIOPropertyForm : AbstractFormInitializer
    {
        public OperationIOPropertyForm(SAPbouiCOM.Application application) : base(application) { }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Builds an empty Operation In/Out Property document only so its user-defined fields
            // can be added to the form.
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty, ref form);
        }
    }
}
