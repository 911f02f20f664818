/*
 * Sets up the ingredient master data form when it loads. InitializeForm freezes the form, switches
 * it to pane 1, sets linked object type "2" on the certificates grid's U_BPCode column, and adds
 * the user fields of a blank DORBEFEN_IDTIMD document before the form is unfrozen and shown. The
 * static SetFolderAndPaneLevel keeps the pane level, the udsTab user data source and the Settings
 * matrix in step with one another. GetScalingData gives the resizing code the form's item IDs.
 * Setup errors are reported rather than rethrown, and the form is shown either way.
 */
using CylaLia.Core.DependencyInjection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI.Tools;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    /// <summary>
    /// The LoadForm attribute binds form type "DORBEFEN_IgdMasterData" to its XML layout and object
    /// type "DORBEFEN_IDTIMD", and requires ProcessForce and Standard licences.
    /// </summary>
    [LoadForm("DORBEFEN_IgdMasterData", "UI/Forms/Custom/Ingredients/DORBEFEN_IngredientMasterDataForm.xml", new string[] { "DORBEFEN_IDTIMD" }, RequiredLicenceType.ProcessForce, RequiredLicenceType.Standard)]
    class IngredientMasterDataForm : AbstractFormInitializer
    {
        public IngredientMasterDataForm(SAPbouiCOM.Application application) : base(application) { }


        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                // While the form is frozen, SetFolderAndPaneLevel is called with formFreeze false
                // so it neither freezes nor unfreezes the form itself; the finally block releases
                // this freeze.
                form.Freeze(true);
                SetFolderAndPaneLevel(form, 1, false);

                // The as cast gives null if grdCerts is not a Grid, and the column lookup would
                // then throw into the catch below.
                var grdCerts = form.Items.Item("grdCerts").Specific as SAPbouiCOM.Grid;
                var bpCodeColumn = GetGridColumnColumn(grdCerts, "U_BPCode");
                SetColumnLinkedButton(bpCodeColumn, "2");

                UITools.ShowComboBoxDescriptionForGrid(grdCerts);
                // A blank document of object type DORBEFEN_IDTIMD is made here only so its user
                // fields can be added to the form.
                IIngredientMasterData document = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.DORBEFEN_IDTIMD);


                // et_DescriptionOnly makes the colStatus combo box in mtxSpec show only the
                // description of each valid value.
                UITools.SetExpandTypeToCombobox(form, "mtxSpec", new string[] { "colStatus" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);

                // The form is passed by ref, so this call may replace the reference that the
                // finally block later unfreezes and shows.
                UDFInitializator.InitializeUserFields(document, ref form);

            }
            catch (Exception ex)
            {
                // The error goes to the status bar and to the exception handler; it is not
                // rethrown, so the caller carries on as if initialization had finished.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This runs whether or not setup threw, so the form is unfrozen and made visible
                // either way.
                form.Freeze(false);
                form.Visible = true;
            }
        }

        // Lists nine controls by item ID; the capacity of 1 only sizes the list at first, and the
        // list grows to hold all nine.
        public override List<Control> GetScalingData()
        {
            return new List<Control>(1) {   new Control("1",false),
                                            new Control("2",false),
                                            new Control("lblRemarks",false),
                                            new Control("tbxRemarks",false),
                                            new Control("rctTabs",true,true),
                                            new Control("mtxAlg",true,true),
                                            new Control("mtxSpec",true,true),
                                            new Control("mtxClass",false,true),
                                            new Control("grdCerts",true,true),
            
            };
        }

        // Levels 1, 2 and 3 select mtxAlg, mtxClass and mtxSpec as the Settings matrix, and any
        // other level leaves MatrixUID unchanged. For example, a call with level 2 sets PaneLevel
        // to 2, writes "2" to udsTab and selects mtxClass.
        public static void SetFolderAndPaneLevel(SAPbouiCOM.Form frm, int paneLevel = 1, bool formFreeze = true)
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
                // The form is unfrozen only when this method froze it, so a freeze held by the
                // caller stays in place.
                if (formFreeze)
                    frm.Freeze(false);
            }
        }


        // Returns null if the column is not an EditTextColumn, and SetColumnLinkedButton would
        // then throw on that null.
        private SAPbouiCOM.EditTextColumn GetGridColumnColumn(SAPbouiCOM.Grid grid, string columnId)
        {
            return grid.Columns.Item(columnId) as SAPbouiCOM.EditTextColumn;
        }

        private void SetColumnLinkedButton(SAPbouiCOM.EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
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


                /// <summary>
                /// dtCerts and its ColumnNames class hold nothing but empty constructors, like the
                /// other nested classes here.
                /// </summary>
                public class dtCerts
                {
                    public dtCerts() { }
                    public class ColumnNames
                    {
                        public ColumnNames() { }

                    }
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
