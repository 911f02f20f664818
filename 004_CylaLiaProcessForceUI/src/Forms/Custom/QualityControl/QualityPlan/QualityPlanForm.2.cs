/*
 * Prepares the quality-plan screen after its XML layout has loaded. With the form frozen, it
 * creates an empty quality-plan document through the UDO factory so that the object's user-defined
 * fields can be added to the form. It then sets two header combo boxes and two columns of the
 * lines matrix to show descriptions only. Any failure is registered and displayed, and the form is
 * then shown and unfrozen regardless. Each COM object fetched along the way is released in a
 * finally block, and the nested classes are empty holders with only constructors.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menus;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.LicenseManagement;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.UI.DataTables;
using CylaLia.Core.UI.Editors;
using CylaLia.Core.UI.Tools;
using SAPbobsCOM;
using CylaLia.ProcessForce.API.Documents.Common;
using l = CylaLia.ProcessForce.Localization;
using SAPbouiCOM;
using BoMatrixLoadBehavior = CylaLia.Core.UI.BoMatrixLoadBehavior;
using CylaLia.Core.UI.Menus.EventArgs;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI.DataSources;
using CylaLia.Core.UI.Tools.Matrix;
using CylaLia.Core.DI.Database.Manipulations;
using CylaLia.Core.UI.Attributes.Controls;
using CylaLia.Core.UI.Attributes.Controls.ActionEvent;
using CylaLia.Core.UI.Attributes.Controls.ItemEvents;
using SAPbouiCOM.Framework;
using CylaLia.Core.UI.Attributes.Controls.ChooseFromList;
using CylaLia.Core.UI.Attributes.Controls.DataSource;
using CylaLia.Core.UI.Attributes.Controls.Menu;
using CylaLia.Core.UI.Attributes.Controls.ValidateEvents;
using CylaLia.ProcessForce.API.Documents.QualityControl.QualityPlan;
using PostSharp.Patterns.Diagnostics;


namespace CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.QualityPlan
{
    /// <summary>
    /// Registered as form type DORBEFEN_QualityPlan over the DORBEFEN_OQPL object under the
    /// quality-control licence; unlike the other quality screens it adds user fields and
    /// description-only combo boxes in code.
    /// </summary>
    [Log]
    [LoadForm("DORBEFEN_QualityPlan", "UI/Forms/Custom/QualityControl/QualityPlan/DORBEFEN_QualityPlanForm.xml", new string[] { "DORBEFEN_OQPL" }, licType: RequiredLicenceType.QualityControl)]
    internal class QualityPlanForm : AbstractFormInitializer
    {
        // Only hands the running UI application to the base initializer.
        public QualityPlanForm(SAPbouiCOM.Application application) : base(application) { }

        // Freezing first keeps the form from redrawing after each field or combo change. User
        // fields are added before the combo boxes are set.
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                form.Freeze(true);

                // The document is created with an empty key. It serves only as a typed object from
                // which UDFInitializator reads the quality-plan user fields, and the form is
                // passed by ref so the helper may replace the reference.
                IQualityPlan oUsrDef = API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QUALITY_PLAN);
                UDFInitializator.InitializeUserFields(oUsrDef, ref form);

                // A throw in any step skips the remaining steps. For example, a missing TypeCmb
                // item leaves the matrix columns unchanged, but the form is still shown below.
                SetComboBoxes(form);
                SetMatrixComboBoxes(form);
            }
            catch (Exception ex)
            {
                // RegisterErrorAndDisplay both records and displays the error in one call, with
                // the exception passed along.
                ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex);
            }
            finally
            {
                // Runs on success and on failure, so the form is never left hidden. Freeze(false)
                // balances the Freeze(true) above.
                form.VisibleEx = true;
                form.Freeze(false);
            }
        }        
        // Switches the CodeLetter and Sample columns of QPLinesMtx to show each entry's
        // description rather than its stored value.
        private void SetMatrixComboBoxes(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item item = items.Item("QPLinesMtx");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns columns = matrix.Columns;
            SAPbouiCOM.Column column = columns.Item("CodeLetter");
            SAPbouiCOM.Column column2 = columns.Item("Sample");

            // The lookups sit outside the try, so the release list is built only after all six
            // objects were fetched.
            try
            {
                column.ExpandType = BoExpandType.et_DescriptionOnly;
                column2.ExpandType = BoExpandType.et_DescriptionOnly;
            }
            finally
            {
                // Releases the objects in reverse order of fetching, children before their
                // parents.
                Core.DI.Tools.Memory.ReleaseComObject(new object[] { column2, column, columns, matrix, item, items });
            }
        }
        // Switches the TypeCmb and InsSevCmb combo boxes to description-only display. The item IDs
        // are held in a list so that both go through the same fetch-set-release steps.
        private void SetComboBoxes(SAPbouiCOM.Form form)
        {
            System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>(1);
            list.Add("TypeCmb");
            list.Add("InsSevCmb");
            SAPbouiCOM.Items items = form.Items;

            try
            {
                // Each item and its ComboBox are released in the inner finally on every pass. A
                // combo box that fails still frees its objects before the error leaves the loop,
                // while Items is released once, after the loop.
                foreach (string text in list)
                {
                    SAPbouiCOM.Item item = items.Item(text);
                    SAPbouiCOM.ComboBox comboBox = item.Specific as SAPbouiCOM.ComboBox;

                    try
                    {
                        comboBox.ExpandType = BoExpandType.et_DescriptionOnly;
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(comboBox);
                        Core.DI.Tools.Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(items);
            }
        }


        // Like the other nested classes below, this holds no members and has only a public
        // constructor.
        internal class Controls
        {
            public Controls()
            {
            }            

            internal class QualityPlanLines
            {
                public QualityPlanLines()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {
                    }
                }
            }
        }

        internal class ContextMenuItems
        {
            public ContextMenuItems()
            {
            }
        }

        internal class DataSources
        {
            public DataSources()
            {
            }

            internal class UserDataSources
            {
                public UserDataSources()
                {
                }

                internal class Header
                {
                    public Header()
                    {
                    }
                }

                internal class QualityPlanLines
                {
                    public QualityPlanLines()
                    {
                    }
                }
            }
        }

        internal class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }
        }
    }
}
