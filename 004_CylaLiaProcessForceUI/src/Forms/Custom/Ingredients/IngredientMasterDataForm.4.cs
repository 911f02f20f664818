/*
 * Prepares the ingredient master data form, whose tabs each bind a different matrix.
 * InitializeForm freezes the form and opens pane 1 through SetFolderAndPaneLevel. It then sets up
 * the certificate grid and the status combo column, creates an empty IngredientMasterData document
 * and lets UDFInitializator add its user fields. Whatever happens, the form is then unfrozen and
 * shown. GetScalingData lists the controls used for resizing, and SetFolderAndPaneLevel is static,
 * so it can be called without an instance.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CustomForms;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.Core.Interfaces;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.Ingredient;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
	[LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientMasterDataForm.xml", new[] { "DORBEFEN_IDTIMD" }, RequiredLicenceType.Maximal, RequiredLicenceType.Basic)]
	class IngredientMasterDataForm : AbstractFormInitializer
	{
		public IngredientMasterDataForm(Application application) : base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);

				// formFreeze is false because the form is already frozen here, and the finally
				// below does the single unfreeze.
				SetFolderAndPaneLevel(form, 1, false);

				var grid = form.Items.Item("grdCerts").Specific as SAPbouiCOM.Grid;
				// setting for field BpCode, after clicking button show business partner codes instead of ids
				var colBpCode = GetGridColumnColumn(grid, "U_BPCode");
				SetColumnLinkedButton(colBpCode, "2");
                CylaLia.Core.UI.Tools.UITools.ShowComboBoxDescriptionForGrid(grid);

                // This is an empty document of the IngredientMasterData object type, used to give
                // UDFInitializator the user-defined fields.
                IIngredientMasterData obj = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData);

                // colStatus in mtxSpec shows only the description of the chosen combo value.
                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "mtxSpec", new string[] { "colStatus" }, BoExpandType.et_DescriptionOnly);

                // form is passed by ref, so the call may replace the reference the finally block
                // uses.
                UDFInitializator.InitializeUserFields(obj, ref form);
				
			}
			catch (System.Exception ex)
			{
				// Any failure above skips the remaining steps, but the finally block still
				// unfreezes and shows the partly set-up form.
				CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError",new object[] { ex.Message });
				ExceptionHandler.RegisterError(ex.Message, true, ex);
			}
			finally
			{
				form.Freeze(false);
                form.Visible = true;
            }
		}

		public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
		{
			var controls = new List<CylaLia.Core.UI.Resizing.Control>
			{
				new Control("1", false),
				new Control("2", false),
				new Control("lblRemarks", false),
				new Control("tbxRemarks", false),
				new Control("rctTabs", true, true),
				new Control("mtxAlg", true, true),
				new Control("mtxSpec", true, true),
				new Control("mtxClass", false, true),
				new Control("grdCerts", true, true)
			};
			return controls;
		}

        #region Tabs Methods
        
        public static void SetFolderAndPaneLevel(SAPbouiCOM.Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze) frm.Freeze(true);

                // udsTab receives the level as text; e.g. 2 becomes "2".
                frm.PaneLevel = paneLevel;

                frm.Settings.Enabled = true;
                frm.DataSources.UserDataSources.Item("udsTab").Value = $"{paneLevel}";

                // Pane 1 binds Settings to mtxAlg, 2 to mtxClass and 3 to mtxSpec. Any other level
                // leaves the previous MatrixUID in place.
                if (paneLevel == 1) frm.Settings.MatrixUID = "mtxAlg";
                if (paneLevel == 2) frm.Settings.MatrixUID = "mtxClass";
                if (paneLevel == 3) frm.Settings.MatrixUID = "mtxSpec";

            }
            finally
            {
                // Unfreezes only if this call did the freezing, so a caller that froze the form
                // keeps it frozen.
                if (formFreeze) frm.Freeze(false);
            }
        }
        #endregion

        private EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
		{
			// The as cast yields null when the column is not an edit-text column.
			// SetColumnLinkedButton then throws, and InitializeForm's catch reports it.
			return grid.Columns.Item(columnId) as EditTextColumn;
		}

		private void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
		{
			column.LinkedObjectType = linkedObject;
		}

		public class Controls
		{
		}

		public class DataSources
		{
			public class DataTables
			{
				public class dtCerts
				{
					public class ColumnNames
					{
					}
				}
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
