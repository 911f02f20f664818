/*
 * Registers and sets up the item ingredient data form from its XML layout, bound to
 * DORBEFEN_IDTIID. InitializeForm freezes the form and switches it to pane 1. It then fills the
 * daily intake combo, binds user-defined fields and links the certificate grid's business partner
 * column. SetFolderAndPaneLevel is also public and static, so it can change tabs on any form with
 * these ids. It keeps the pane, the udsTab user data source and the Settings matrix in step.
 * GetScalingData hands the resizing logic the control ids with their flags.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Attributes;
using CylaLia.Core.Common;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.Abstraction;
using CylaLia.Core.UI.Events.Args.Abstraction;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Models.AdditionalFields;
using CylaLia.ProcessForce.UI.Forms.Custom.Ingredients.ItemIngredientData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Ingredients
{
    /// <summary>
    /// Opens form type DORBEFEN_ItmIgdData from its XML layout; the licence arguments decide whether
    /// the form may load at all.
    /// </summary>
    [LoadForm("DORBEFEN_ItmIgdData", "UI/Forms/Custom/Ingredients/ItemIngredientData/DORBEFEN_ItemIngredientDataForm.xml", new[] { "DORBEFEN_IDTIID" }, RequiredLicenceType.CoreModule | RequiredLicenceType.WavePlanning, RequiredLicenceType.IndustryModule)]
    internal class ItemIngredientDataForm : AbstractFormInitializer
    {
        public ItemIngredientDataForm(Application application) : base(application)
        {
        }

        public override void InitializeForm(Form form)
        {
            try
            {
                // Freezing holds back redraws while the pane, combo, fields and grid change. The
                // finally block thaws the form again.
                form.Freeze(true);
                // Passes false because the form is already frozen here. An inner freeze and thaw
                // would unfreeze it before setup ends.
                SetFolderAndPaneLevel(form, 1, false);

                ItemIngredientDataFormHelper.FillDailyIntakeCombo(form);

                // The document object is only needed so that InitializeUserFields can find the
                // ItemIngredientData user-defined fields. It receives the form by ref.
                IItemIngredientData o = UdoFactoryClass.CreateDocument("", ObjectTypes.ItemIngredientData);
                UDFInitializator.InitializeUserFields(o, ref form);

                var grid = (form.Items.Item("grdCerts").Specific as Grid);
                var colBpCode = GetGridColumnColumn(grid, "colBpCode");
                // LinkedObjectType takes a string, so the BoLinkedObject value is turned into its
                // number as text.
                SetColumnLinkedButton(colBpCode, ((int)BoLinkedObject.lf_BusinessPartner).ToString());
                UITools.ShowComboBoxDescriptionForGrid(grid);
            }
            catch (Exception ex)
            {
                // Any failure in setup is shown on the status bar and registered. The form still
                // opens through the finally block.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_FormInitError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Visibility is set here, after thawing, so the form appears even when setup
                // threw.
                form.Visible = true;
            }

        }

        public override List<Control> GetScalingData()
        {
            // The list starts with capacity 1 and grows to hold all twelve entries. The buttons
            // and remarks are marked false, the rectangle, matrices and grid true/true, and
            // mtxClass false/true.
            return new List<Control>(1)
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
                    new Control("grdCerts", true, true),
            };
        }

        public static void SetFolderAndPaneLevel(Form frm, int paneLevel = 1, bool formFreeze = true)
        {
            try
            {
                if (formFreeze)
                    frm.Freeze(true);
                // Example: paneLevel 3 shows pane 3, writes "3" to udsTab and points Settings at
                // mtxAlg. Values outside 1 to 5 set the pane and udsTab but leave MatrixUID as it
                // was.
                frm.PaneLevel = paneLevel;
                frm.Settings.Enabled = true;
                frm.DataSources.UserDataSources.Item("udsTab").Value = paneLevel.ToString();
                if (paneLevel == 1)
                    frm.Settings.MatrixUID = "mtxIgd";
                if (paneLevel == 2)
                    frm.Settings.MatrixUID = "mtxNut";
                if (paneLevel == 3)
                    frm.Settings.MatrixUID = "mtxAlg";
                if (paneLevel == 4)
                    frm.Settings.MatrixUID = "mtxClass";
                if (paneLevel == 5)
                    frm.Settings.MatrixUID = "mtxSpec";

            }
            finally
            {
                // Thaws only if this call did the freezing, and does so even when an item lookup
                // throws.
                if (formFreeze)
                    frm.Freeze(false);
            }
        }
        EditTextColumn GetGridColumnColumn(Grid grid, string columnId)
        {
            // The as cast gives null if the column is not an edit text column.
            // SetColumnLinkedButton would then throw, and the catch in InitializeForm handles it.
            return (grid.Columns.Item(columnId) as EditTextColumn);
        }
        void SetColumnLinkedButton(EditTextColumn column, string linkedObject)
        {
            column.LinkedObjectType = linkedObject;
        }
        // These nested classes are empty and group names for the matrices and the certificate
        // grid.
        public class Controls
        {
            public class IngredientMatrix
            {
                public IngredientMatrix()
                { }
            }
            public class AllergenMatrix
            {
                public AllergenMatrix()
                { }
            }
            public class NutrientMatrix
            {
                public NutrientMatrix()
                { }
            }
            public class ClassificationMatrix
            {
                public ClassificationMatrix()
                { }
            }
            public class CertificatedGrid
            {
                public CertificatedGrid()
                { }
            }
        }
        // dtCerts and its ColumnNames follow the name of the grdCerts data table and hold no
        // members yet.
        public class DataSources
        {
            public class DataTables
            {
                public class dtCerts
                {
                    public class ColumnNames
                    {

                        public ColumnNames()
                        {
                        }
                    }
                    public dtCerts()
                    { }
                }
            }
            public class DbDataSources
            { public DbDataSources() { } }
            public class UserDataSources
            { public UserDataSources() { } }
        }
        public class ChooseFromLists
        { public ChooseFromLists() { } }
        public class ContextMenuItems
        { public ContextMenuItems() { } }
    }
}
