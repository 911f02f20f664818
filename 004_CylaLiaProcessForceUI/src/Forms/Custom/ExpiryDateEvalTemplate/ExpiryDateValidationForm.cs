/*
 * Registers the expiry-date validation form and prepares it on opening. InitializeForm only shows
 * the form between a freeze and an unfreeze. It sets up no items, data sources or documents.
 */
using System.Windows.Forms;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Controls.Forms;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.UserTools;
using CylaLia.Core.UI.MenuManagement;

using CylaLia.Core;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;

using SAPbouiCOM;

using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Collections;
using CylaLia.ProcessForce.Validation;
using CylaLia.Core.UI.Forms.AbstractForms;


namespace CylaLia.ProcessForce.UI.Forms.Custom.ExpiryDateEvalTemplate

{
    /// <summary>
    /// Registers form type "DORBEFEN_ExpDtValid" from its XML file, tied to "DORBEFEN_ExpValidation"; it
    /// needs one of the two licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_ExpDtValid",
        "UI/Forms/Custom/ExpiryDateEvalTemplate/DORBEFEN_ExpValidationForm.xml",
        new string[] { "DORBEFEN_ExpValidation" },
        RequiredLicenceType.ProcForValidation,
        RequiredLicenceType.ProcForLogistics)]
    class ExpiryDateValidationForm : AbstractFormInitializer
    {
        public ExpiryDateValidationForm(SAPbouiCOM.Application app)
            : base(app)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Unlike the down-time form, this method has no try/finally, so an exception here
            // would leave the form frozen and hidden.
            form.Freeze(true);

            form.Visible = true;
            form.Freeze(false);
        }
    }
}
