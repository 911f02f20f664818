/*
 * Opens the ingredient classification type form, whose layout comes entirely from its XML.
 * InitializeForm only freezes the form, then unfreezes and shows it in the finally block, so the
 * form becomes visible even when freezing fails. A failure is shown in the status bar with the
 * DORBEFEN_ProcessForceForm_FormInitError message and passed to ExceptionHandler. The nested
 * classes declare no members.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.IngredientClassificationType
{
    [LoadForm("UI/Forms/Custom/Ingredients/IngredientClassificationType/DORBEFEN_IngredientClassificationTypeForm.xml", new[] { "DORBEFEN_IDTCTE" },  RequiredLicenceType.Enterprise, RequiredLicenceType.Basic)]
    class IngredientClassificationTypeForm : AbstractFormInitializer
    {
        public IngredientClassificationTypeForm(SAPbouiCOM.Application application) : base(application)
        {
        }
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
            }
            catch (System.Exception ex)
            {
                // The exception message fills the message's placeholder, and RegisterError then
                // receives the message together with the exception object.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
				form.Freeze(false);
                form.Visible = true;
            }
        }

        public class Controls
        {
        }

        public class DataSources
        {
            public class DataTables
            {
            }

            public class DbDataSources
            {
            }

            public class UserDataSources
            {
            }
        }

        public class ChooseFromLists
        {
        }

        public class ContextMenuItems
        {
        }
    }
}
