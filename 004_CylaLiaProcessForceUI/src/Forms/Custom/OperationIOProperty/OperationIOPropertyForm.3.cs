/*
 * Registers, via LoadForm, the operation input/output property form by UID, XML path and form
 * name, loadable only under the Manufacturing and Base licence types. Initializing it sets up the
 * form's user fields from a factory-made document.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationIOProperty
{
    [LoadForm(FormUID, FormPath, new[] { FormName }, RequiredLicenceType.Manufacturing, RequiredLicenceType.Base)]

    class OperationIOPropertyForm : AbstractFormInitializer
    {
        const string FormUID = "DORBEFEN_OIOP_CODE";
        const string FormPath = "UI/Forms/Custom/OperationIOProperty/DORBEFEN_OperationIOPropertyForm.xml";
        const string FormName = "DORBEFEN_18";
        public OperationIOPropertyForm(Application application) : base(application)
        { }

        public override void InitializeForm(Form form)
        {
            // Form goes by ref, so InitializeUserFields can replace the caller's reference.
            UDFInitializator.InitializeUserFields(UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.OperationInOutProperty) as API.Documents.OperationInOutProperty.IOperationInOutProperty, ref form);
        }
    }
}
