/*
 * Initializes the operation input/output property form, which the LoadForm attribute registers
 * with its XML layout and the planning and one-year free licence types. It creates an operation
 * in/out property document with an empty key through the UDO factory and passes it to
 * UDFInitializator, with the form by reference, to set up the user fields.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.OperationInOutProperty;
using CylaLia.ProcessForce.API.UI.Tools;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    [Log]
    [LoadForm("DORBEFEN_OIOP_CODE", "UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml", new[] { "DORBEFEN_18" }, new[] { RequiredLicenceType.PLANNING, RequiredLicenceType.FREE_1_YEAR })]
    class OperationIOPropertyForm : AbstractFormInitializer
    {
        public OperationIOPropertyForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            UDFInitializator.InitializeUserFields((Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as IOperationInOutProperty), ref form);
        }
    }
}
