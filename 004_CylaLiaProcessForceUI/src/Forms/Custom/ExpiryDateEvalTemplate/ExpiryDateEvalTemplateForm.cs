/*
 * Registers the expiry-date evaluation template form and prepares it on opening. InitializeForm
 * only makes the form visible between a freeze and an unfreeze, and it sets up no items, data
 * sources or documents. The nested Controls class has only an empty constructor.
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
    /// Registers this initializer for form type "DORBEFEN_EvalTemplate", built from the given XML file
    /// and tied to the "DORBEFEN_ExpExtTempl" object; it needs one of the two licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_EvalTemplate",
        "UI/Forms/Custom/ExpiryDateEvalTemplate/DORBEFEN_ExpiryDateEvalTemplate.xml",
        new string[] { "DORBEFEN_ExpExtTempl" },
        RequiredLicenceType.ProcessForce,
        RequiredLicenceType.ProcForLogistics)]
    class ExpiryDateEvalTemplateForm : AbstractFormInitializer
    {
        public ExpiryDateEvalTemplateForm(SAPbouiCOM.Application application)
            : base(application)
        {
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            // Freezing around the visibility change keeps the form from redrawing part-way.
            form.Freeze(true);

            form.Visible = true;
            form.Freeze(false);


        }

        #region Controls

        // Has no members beyond its empty constructor.
        internal class Controls
        {
            public Controls()
            {
            }
        } // class Controls

        #endregion
    }

}
