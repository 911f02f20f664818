/*
 * Sets up the ingredient master data form loaded from XML under form type DORBEFEN_IDTIMD.
 * InitializeForm freezes the form, opens pane 1, links the certificate grid's U_BPCode column,
 * adjusts combo box display and binds user-defined fields from a new ingredient document. Errors
 * go to the status bar and the error handler, and the form is unfrozen and shown either way.
 * SetFolderAndPaneLevel keeps the pane level, the udsTab user data source and the settings matrix
 * in step.
 */
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.Core.UI.Resizing;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using Microsoft.Win32;
using CylaLia.ProcessForce.UI.Tools;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    [LoadForm("UI/Forms/Custom/Ingredients/DORBEFEN_IngredientMasterDataForm.xml", new[] { "DORBEFEN_IDTIMD" }, RequiredLicenceType.Basic, RequiredLicenceType.Basic)]
    class IngredientMasterDataForm : AbstractFormInitializer
    {
        [LogAttribute]
        public IngredientMasterDataForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                form.Freeze(true);
                // Passes false for formFreeze because the form is already frozen here; otherwise
                // the helper's finally block would unfreeze it before the remaining setup.
                SetFolderAndPaneLevel(form, 1, false);
                var grdCerts = form.Items.Item("grdCerts").Specific as Grid;
                var columnBPCode = GetGridColumnColumn(grdCerts, "U_BPCode");
                // Gives the BP code column linked object type "2"; if GetGridColumnColumn returned
                // null, the exception raised here is caught below.
                this.SetColumnLinkedButton(columnBPCode, "2");
                UITools.ShowComboBoxDescriptionForGrid(grdCerts);
                // The document is used only as an IUDOBean source of user-defined fields for
                // InitializeUserFields.
                IIngredientMasterData obj = Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Ingredients);
                UITools.SetExpandTypeToCombobox(form, "mtxSpec", new string[]{ "colStatus" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UDFInitializator.InitializeUserFields((IUDOBean)obj, ref form);
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                // Runs on success and on failure, so an initialization error never leaves the form
                // frozen or hidden.
                form.Freeze(false);
                form.Visible = true;
            }
        }

        public override List<Control> GetScalingData()
        {
            // Item UIDs handed to the resizing logic, each with its own flag values passed
            // unchanged to Control.
            return new List<Control>() { new Control("1", false),
                                        new Control("2",false),
                                        new Control("lblRemarks", false),
                                        new Control("tbxRemarks", false),
                                        new Control("rctTabs", true, true),
                                        new Control("mtxAlg", true, true),
                                        new Control("mtxSpec", true, true),
                                         new Control("mtxClass", false, true),
                                        new Control("grdCerts", true, true) };
        }

        // Example: paneLevel 2 sets PaneLevel to 2, writes "2" to udsTab and points form settings
        // at mtxClass; a level outside 1 to 3 leaves MatrixUID unchanged.
        public static void SetFolderAndPaneLevel(Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze)
                    frm.Freeze(true);
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();
                if (paneLevel == 1)
                    frm.Settings.MatrixUID = "mtxAlg";
                if (paneLevel == 2)
                    frm.Settings.MatrixUID = "mtxClass";
                if (paneLevel == 3)
                    frm.Settings.MatrixUID = "mtxSpec";
            }
            finally
            {
                // Unfreezes only when this method did the freezing, so a caller that froze the
                // form keeps control of it.
                if (formFreeze)
                    frm.Freeze(false);
            }
        }

        [LogAttribute(AttributeExclude = true)]
        private SAPbouiCOM.EditTextColumn GetGridColumnColumn(SAPbouiCOM.Grid grid, string columnId)
        {
            // The as cast yields null when the column is not an edit text column.
            return grid.Columns.Item(columnId) as SAPbouiCOM.EditTextColumn;
        }
        [LogAttribute(AttributeExclude = true)]
        private void SetColumnLinkedButton(SAPbouiCOM.EditTextColumn column, string linkedObject)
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
