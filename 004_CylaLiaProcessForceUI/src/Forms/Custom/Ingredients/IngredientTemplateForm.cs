/*
 * Sets up the ingredient-template form when it loads by freezing it, switching it to its first
 * pane, then unfreezing and showing it. SetFolderAndPaneLevel is the shared pane switch: it
 * records the chosen pane in the "udsTab" user data source and points the form settings at that
 * pane's matrix. InitializeForm handles the freeze itself, so it tells the switch not to freeze
 * again.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Actions.Forms;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using static CylaLia.ProcessForce.UI.Actions.Forms.ActionBase;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("DORBEFEN_IgdTmpl", @"UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml", new[] { "DORBEFEN_IDTIGT" }, RequiredLicenceType.CustomFormsTrial, RequiredLicenceType.CustomForms)]
    internal class IngredientTemplateForm : AbstractFormInitializer
    {
        public IngredientTemplateForm(Application application) : base(application)
        {
        }

        [Log(AttributeExclude = true)]
        public class Controls
        {
        }

        [Log(AttributeExclude = true)]
        public class ContextMenuItems
        {
        }

        [Log(AttributeExclude = true)]
        public class DataSources
        {
            [Log(AttributeExclude = true)]
            public class DataTables
            {
            }

            [Log(AttributeExclude = true)]
            public class DbDataSources
            {
            }

            [Log(AttributeExclude = true)]
            public class UserDataSources
            {
            }
        }

        [Log(AttributeExclude = true)]
        public class ChooseFromLists
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Passes false because the form is already frozen here; if the helper froze and
                // unfroze it too, the form would thaw before this method's finally block.
                SetFolderAndPaneLevel(form, 1, false);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The finally block still runs after this return, so a failed setup still leaves
                // the form unfrozen and visible.
                return;
            }
            finally
            {
                form.Freeze(false);
                form.Visible = true;
            }
        }

        public static void SetFolderAndPaneLevel(Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze)
                    frm.Freeze(true);
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                // Throws if the form has no "udsTab" user data source; the finally below still
                // undoes any freeze, and the exception reaches the caller uncaught.
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();

                // Only panes 1 and 2 have a matrix; any other pane level keeps whatever MatrixUID
                // was set before.
                if (paneLevel == 1)
                {
                    frm.Settings.MatrixUID = "mtxIgd";
                }

                if (paneLevel == 2)
                {
                    frm.Settings.MatrixUID = "mtxNut";
                }
            }
            finally
            {
                if (formFreeze)
                    frm.Freeze(false);
            }
        }
    }
}
