using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;


namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationAttributes
{
    /// <summary>
    /// Registers the operation attributes form for form type DORBEFEN_OpAttr under either of the two
    /// licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/OperationAttributes/DORBEFEN_OperationAttributesForm.xml", new string[] { "DORBEFEN_OpAttr" }, RequiredLicenceType.DORBEFEN_PLANNING_ADVANCED, RequiredLicenceType.DORBEFEN_UTILITY_ADVANCED)]
    class OperationAttributesForm : AbstractFormInitializer
    {
        public OperationAttributesForm() : base(ConnectionHolder.Application)
        { }



        // Needs no setup beyond loading the form layout.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
        }
    }
}
