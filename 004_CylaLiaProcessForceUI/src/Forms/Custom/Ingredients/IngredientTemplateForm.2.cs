/*
 * Sets up the ingredient template form when it opens. InitializeForm freezes the form, calls
 * SetFolderAndPaneLevel for pane 1 with its own freezing turned off, and then unfreezes and shows
 * the form. SetFolderAndPaneLevel keeps the form's PaneLevel, the udsTab user data source and the
 * settings' MatrixUID in step, so pane 1 targets mtxIgd and pane 2 targets mtxNut. The nested
 * Controls, DataSources, ChooseFromLists and ContextMenuItems classes have only empty
 * constructors.
 */
using System;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Nutrient;
namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using SAPbouiCOM;

    using PostSharp.Patterns.Diagnostics;

    /// <summary>
    /// Registers this initializer for form type DORBEFEN_IgdTmpl, built from the listed XML file, and
    /// only when either of the two licence types is held.
    /// </summary>
    [LoadForm("DORBEFEN_IgdTmpl", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml", new string[] { "DORBEFEN_IDTIGT" }, RequiredLicenceType.Formulation, RequiredLicenceType.Standard)]
    class IngredientTemplateForm : AbstractFormInitializer
    {
        public IngredientTemplateForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Passing false leaves freezing to this method, so the helper does not call Freeze
                // itself while the form is already frozen.
                SetFolderAndPaneLevel(form, 1, false);
            }
            catch (Exception ex)
            {
                // Errors go to the status bar and are registered rather than rethrown, so
                // execution still reaches the finally block that opens the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form is unfrozen and made visible whether or not setup failed.
                form.Freeze(false);
                form.Visible = true;
            }
        }
        // With the default formFreeze of true, the helper wraps its changes in a freeze and undoes
        // only the freeze it applied itself.
        public static void SetFolderAndPaneLevel(Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze)
                {
                    frm.Freeze(true);
                }
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                // Stores the pane number as text, for example 2 becomes "2", so udsTab agrees with
                // PaneLevel.
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();
                // Only levels 1 and 2 choose a matrix; any other level leaves MatrixUID at its
                // previous value.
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
                {
                    frm.Freeze(false);
                }
            }
        }
        public class Controls
        {
            public Controls()
            {
            }
        }

        public class DataSources
        {
            public DataSources()
            {
            }

            public class DataTables
            {
                public DataTables()
                {
                }
            }

            public class DbDataSources
            {
                public DbDataSources()
                {
                }
            }

            public class UserDataSources
            {
                public UserDataSources()
                {
                }
            }
        }

        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }

        public class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }
    }
}
