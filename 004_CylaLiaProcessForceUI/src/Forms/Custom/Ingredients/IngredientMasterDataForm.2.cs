/*
 * Prepares the ingredient master data form while the form is frozen. It opens pane 1, links the
 * certificate grid's U_BPCode column, shows combo descriptions in the grid and in the spec matrix,
 * and adds user fields from a new ingredient master data object. Setup errors go to the status bar
 * and the error handler. SetFolderAndPaneLevel switches panes and records the tab in udsTab.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.Globals;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("DORBEFEN_IgdMasterData", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientMasterDataForm.xml", new string[] { "DORBEFEN_IDTIMD" },
        RequiredLicenceType.Free, RequiredLicenceType.Pro)]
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
                // Passing false stops the helper from freezing and unfreezing again while this
                // setup has already frozen the form.
                SetFolderAndPaneLevel(form, 1, false);
                Grid gvCerts = form.Items.Item("grdCerts").Specific as Grid;
                var editUsers = GetGridColumnColumn(gvCerts, "U_BPCode");
                // Setting LinkedObjectType gives the column's cells a link button to objects of
                // that type.
                SetColumnLinkedButton(editUsers, "2");

                UITools.ShowComboBoxDescriptionForGrid(gvCerts);
                // The new document is created with an empty code and is only passed to
                // InitializeUserFields below.
                var ingredientMasterData = (IIngredientMasterData)Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientMasterData);

                UITools.SetExpandTypeToCombobox(form, "mtxSpec", new string[] { "colStatus" }, BoExpandType.et_DescriptionOnly);
                UDFInitializator.InitializeUserFields((IUDOBean)ingredientMasterData, ref form);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // These lines run even after an error, so the form is always unfrozen and shown,
                // possibly only partly initialized.
                form.Visible = true;
            }
        }

        public static void SetFolderAndPaneLevel(Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze)
                    frm.Freeze(true);
                // For example, paneLevel 3 shows pane 3, writes "3" to udsTab and makes mtxSpec
                // the settings matrix. Any value outside 1 to 3 leaves MatrixUID unchanged.
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();

                if (paneLevel == 1)
                {
                    frm.Settings.MatrixUID = "mtxAlg";
                }
                if (paneLevel == 2)
                {
                    frm.Settings.MatrixUID = "mtxClass";
                }
                if (paneLevel == 3)
                {
                    frm.Settings.MatrixUID = "mtxSpec";
                }
            }
            finally
            {
                // There is no catch block, so errors such as a missing udsTab data source reach
                // the caller after the form is unfrozen.
                if (formFreeze)
                    frm.Freeze(false);
            }
        }

        EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
        {
            // The cast uses as, so a non-edit-text column yields null, and SetColumnLinkedButton
            // would then throw.
            return grid.Columns.Item(columnId) as EditTextColumn;
        }

        void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
        }

        public override List<Control> GetScalingData()
        {
            // Only the tab rectangle, the matrices and the certificate grid get a third argument
            // of true. Among them, only mtxClass has false as its second argument.
            var controls = new List<Control>
            {
                new Control("1", false),
                new Control("2", false),
                new Control("lblRemarks", false),
                new Control("tbxRemarks", false),
                new Control("rctTabs", true, true),
                new Control("mtxAlg", true, true),
                new Control("mtxSpec", true, true),
                new Control("mtxClass", false, true),
                new Control("grdCerts", true, true),
            };
            return controls;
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
                    { }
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
