/*
 * Registers the operation attributes form with its XML definition and required licence types.
 * Initialization adds nothing, so the form comes entirely from its XML and the base class.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Forms.Custom.OperationAttributes
{
    [LoadForm("DORBEFEN_OpAttr", @"UI/Forms/Custom/OperationAttributes/DORBEFEN_OperationAttributesForm.xml", new[] { "DORBEFEN_OpAttr" }, RequiredLicenceType.OperationAttributes, RequiredLicenceType.Basic)]
    class OperationAttributesForm : AbstractFormInitializer
    {
        public OperationAttributesForm() : base(ConnectionHolder.Application)
        {

        }

        [Timing]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {

        }
    }
}
