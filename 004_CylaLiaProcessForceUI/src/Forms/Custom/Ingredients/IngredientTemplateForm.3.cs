/*
 * Sets up the ingredient template form when it loads. InitializeForm freezes the form and opens
 * pane 1 through SetFolderAndPaneLevel. Any failure is shown on the status bar and registered with
 * ExceptionHandler. Whatever happens, the form ends up unfrozen and visible. SetFolderAndPaneLevel
 * keeps the form's pane level, the user data source udsTab and the matrix used by the form
 * settings in step with each other.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using System;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("DORBEFEN_IgdTmpl", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml",
    new[] { "DORBEFEN_IDTIGT" }, RequiredLicenceType.BaseLicence, RequiredLicenceType.CylaLiaAdditionalModule)]
    class IngredientTemplateForm : AbstractFormInitializer
    {
        public IngredientTemplateForm(SAPbouiCOM.Application application) : base(application)
        { }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);
                SetFolderAndPaneLevel(form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs whether or not initialization threw, so the form is never left frozen
                // or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }

        // Example: paneLevel 2 sets PaneLevel to 2, writes "2" to udsTab and selects mtxNut. A
        // level other than 1 or 2 leaves Settings.MatrixUID unchanged. Pass formFreeze false when
        // the caller already manages freezing.
        public static void SetFolderAndPaneLevel(SAPbouiCOM.Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze) frm.Freeze(true);
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                // The item "udsTab" must exist on the form, or Item throws; the finally still
                // unfreezes the form before the exception reaches the caller.
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();
                if (paneLevel == 1) { frm.Settings.MatrixUID = "mtxIgd"; }
                if (paneLevel == 2) { frm.Settings.MatrixUID = "mtxNut"; }
            }
            finally
            {
                if (formFreeze) frm.Freeze(false);
            }
        }

        public class Controls
        {
            public Controls() { }
        }

        public class DataSources
        {
            public DataSources() { }
            public class DataTables
            {
                public DataTables() { }
            }

            public class DbDataSources
            {
                public DbDataSources() { }
            }

            public class UserDataSources
            {
                public UserDataSources() { }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists() { }
        }
        public class ContextMenuItems
        {
            public ContextMenuItems() { }
        }
    }
}
