/*
 * Sets up the item ingredient data form, a tabbed form with five matrices and a certificate grid.
 * InitializeForm freezes the form, opens pane 1, fills the daily intake combo through
 * ItemIngredientDataFormHelper and adds the user fields of an empty ItemIngredientData document.
 * It then makes the grid's colBpCode column link to an object type and shows combo descriptions in
 * the grid. Any exception skips the remaining steps and is shown and registered, and the finally
 * block still unfreezes and shows the form. GetScalingData lists the controls for resizing, and
 * SetFolderAndPaneLevel ties each tab to its matrix.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CustomForms;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.Database.Tools;
using CylaLia.Core.Interfaces;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
	/// <summary>
	/// The layout comes from the named XML file and is registered under form type DORBEFEN_IDTIID. The
	/// two licence values are passed to LoadForm as given.
	/// </summary>
	[LoadForm("UI/Forms/Custom/Ingredients/ItemIngredientData/DORBEFEN_ItemIngredientDataForm.xml", new[] { "DORBEFEN_IDTIID" }, RequiredLicenceType.Maximal, RequiredLicenceType.Basic)]
	class ItemIngredientDataForm : AbstractFormInitializer
	{
		public ItemIngredientDataForm(Application application) : base(application)
		{
		}

		public override void InitializeForm(Form form)
		{
			try
			{
				form.Freeze(true);

                // The form is already frozen, so SetFolderAndPaneLevel is told not to freeze or
                // unfreeze it.
                SetFolderAndPaneLevel(form, 1, false);

				// This runs before UDFInitializator and the grid setup, so if it throws, neither
				// of them runs.
				ItemIngredientDataFormHelper.FillDailyIntakeCombo(form);

				IItemIngredientData obj = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData);

				// form is passed by ref, so the reference may be replaced before the grid is
				// looked up below and before the finally block uses it.
				UDFInitializator.InitializeUserFields(obj, ref form);

				// A missing grdCerts item, or a colBpCode column that is not an edit-text column,
				// throws here or in the next calls and lands in the catch below.
				var grid = form.Items.Item("grdCerts").Specific as SAPbouiCOM.Grid;
				// setting for field BpCode, after clicking button show business partner codes instead of ids
				var colBpCode = GetGridColumnColumn(grid, "colBpCode");
				SetColumnLinkedButton(colBpCode, "2");
                CylaLia.Core.UI.Tools.UITools.ShowComboBoxDescriptionForGrid(grid);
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

		public override List<CylaLia.Core.UI.Resizing.Control> GetScalingData()
		{
			// The list follows the master data form's, with btnCalc, rctItmIgd, mtxIgd and mtxNut
			// added. mtxClass again has false as its second argument.
			var controls = new List<CylaLia.Core.UI.Resizing.Control>
			{
				new Control("1", false),
				new Control("2", false),
				new Control("btnCalc", false),
				new Control("lblRemarks", false),
				new Control("tbxRemarks", false),
				new Control("rctItmIgd", true, true),
				new Control("mtxIgd", true, true),
				new Control("mtxNut", true, true),
				new Control("mtxAlg", true, true),
				new Control("mtxSpec", true, true),
				new Control("mtxClass", false, true),
				new Control("grdCerts", true, true)
			};
			return controls;
		}

        #region Tabs Methods
        
        /// <summary>
        /// Method to set a folder and pane level in a form
        /// </summary>
        /// <param name="frm">SAP Form</param>
        /// <param name="paneLevel">Pane Level</param>
        /// <param name="formFreeze">Method should freeze/unfreeze screen?</param>
        public static void SetFolderAndPaneLevel(SAPbouiCOM.Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze) frm.Freeze(true);

                frm.PaneLevel = paneLevel;

                frm.Settings.Enabled = true;
                // Records the level as text in udsTab; e.g. 4 becomes "4".
                frm.DataSources.UserDataSources.Item("udsTab").Value = $"{paneLevel}";

                // Pane to matrix is 1 mtxIgd, 2 mtxNut, 3 mtxAlg, 4 mtxClass and 5 mtxSpec. Any
                // other level leaves MatrixUID unchanged.
                if (paneLevel == 1) frm.Settings.MatrixUID = "mtxIgd";
                if (paneLevel == 2) frm.Settings.MatrixUID = "mtxNut";
                if (paneLevel == 3) frm.Settings.MatrixUID = "mtxAlg";
                if (paneLevel == 4) frm.Settings.MatrixUID = "mtxClass";
                if (paneLevel == 5) frm.Settings.MatrixUID = "mtxSpec";

            }
            finally
            {
                // Unfreezes only when this call froze the form, so a caller's freeze stays in
                // place.
                if (formFreeze) frm.Freeze(false);
            }
        }
		#endregion

		private EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
		{
			// Returns null for a column of another type rather than throwing.
			return grid.Columns.Item(columnId) as EditTextColumn;
		}

		private void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
		{
			// A null column from GetGridColumnColumn throws NullReferenceException here.
			column.LinkedObjectType = linkedObject;
		}

		public class Controls
		{
			/// <summary>
			/// These nested classes declare no members.
			/// </summary>
			public class IngredientMatrix
			{
			}

			public class AllergenMatrix
			{
			}

			public class NutrientMatrix
			{
			}

			public class ClassificationMatrix
			{
			}

			public class CertificatedGrid
			{
			}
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
