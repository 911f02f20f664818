/*
 * Sets up the ingredient template form. InitializeForm freezes the form, opens its first tab
 * through SetFolderAndPaneLevel, and always unfreezes and shows it, reporting any error in the
 * status bar and to ExceptionHandler. SetFolderAndPaneLevel selects a pane, records it in the
 * udsTab user data source and points the form settings at that tab's matrix. The nested classes
 * are empty.
 */
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CustomForms;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.Core.Interfaces;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
	[LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientTemplateForm.xml", new[] { "DORBEFEN_IDTIGT" }, RequiredLicenceType.Maximal, RequiredLicenceType.Basic)]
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

                // formFreeze is false because the freeze above already covers this call, and this
                // method's finally releases it.
                SetFolderAndPaneLevel(form, 1, false);
			}
			catch (System.Exception ex)
			{
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
                form.Visible = true;
            }
		}

        #region Tabs Methods

        public static void SetFolderAndPaneLevel(SAPbouiCOM.Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze) frm.Freeze(true);

                frm.PaneLevel = paneLevel;

                frm.Settings.Enabled = true;
                // Stores the level as text; e.g. 1 becomes "1".
                frm.DataSources.UserDataSources.Item("udsTab").Value = $"{paneLevel}";

                // Only panes 1 (mtxIgd) and 2 (mtxNut) are mapped to a matrix. Any other level
                // keeps the previous MatrixUID.
                if (paneLevel == 1) frm.Settings.MatrixUID = "mtxIgd";
                if (paneLevel == 2) frm.Settings.MatrixUID = "mtxNut";

            }
            finally
            {
                // Releases only a freeze this call took itself.
                if (formFreeze) frm.Freeze(false);
            }
        }
        #endregion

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
