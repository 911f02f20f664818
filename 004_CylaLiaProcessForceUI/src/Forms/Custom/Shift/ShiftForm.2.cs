using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using SAPbouiCOM;
using SAPbouiCOM.Framework;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Shift
{
    /// <summary>
    /// Opened for form type DORBEFEN_21 only when both the MRP and base licence types are present; the
    /// form's items come entirely from the XML.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Shift/DORBEFEN_ShiftForm.xml", new string[] { "DORBEFEN_21" }, RequiredLicenceType.ProductionManagementMRP, RequiredLicenceType.BaseProcessForce)]
    internal partial class ShiftForm : AbstractFormInitializer
    {
        public ShiftForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        // No set-up beyond what the XML layout defines.
        public override void InitializeForm(Form form)
        {
        }

        internal partial class Controls
        {
        }
    }
}
