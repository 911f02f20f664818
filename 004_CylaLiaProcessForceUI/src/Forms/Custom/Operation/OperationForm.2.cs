/*
 * Prepares the operation form once its layout is loaded. It opens the parameter folder,
 * initializes user-defined fields and distribution-rule columns from an operation document, and
 * shows only the dimension columns whose dimensions are active. It also switches several combo box
 * columns to show descriptions. It then passes the form to the resizer registered under the object
 * code and starts a background thread that enlarges the form to at least its original XML size,
 * while the finally block makes the form visible and unfreezes it whatever happens.
 */
using System;
using System.Threading;

using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.UI;
using CylaLia.ProcessForce.API.Documents.Dimensions;
using CylaLia.Core.DI.Database;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Operation
{
    /// <summary>
    /// Loads the operation form for form type DORBEFEN_14 under either of the two licence types.
    /// </summary>
    [LoadForm("UI/Forms/Custom/Operation/DORBEFEN_OperationForm.xml", new string[] { "DORBEFEN_14" }, RequiredLicenceType.DORBEFEN_UTILITY, RequiredLicenceType.DORBEFEN_UTILITY_ADVANCED)]
    class OperationForm : AbstractFormInitializer

    {
        // Unique ID of the folder item that InitializeForm selects first, so the form opens on
        // that tab.
        private const string DEFAULT_FOLDER_TO_SELECT = "paramTab";
        // Key passed to the item event register to find the event object whose resizer is updated
        // after load.
        private const string OBJECTCODE = "DORBEFEN_Operation";
        // Takes the application from ConnectionHolder instead of from a constructor parameter.
        public OperationForm() : base(ConnectionHolder.Application)
        { }
        // Throws if the form has no item with this ID or its Specific is not a folder, which stops
        // InitializeForm before any other step; its finally still shows the form.
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            ((SAPbouiCOM.Folder)form.Items.Item(DEFAULT_FOLDER_TO_SELECT).Specific).Select();
        }


        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                this.SelectDefaultFolder(form);
                // The same operation document is passed to both the user-field initializer and the
                // distribution-rule column initializer below.
                var _Operation = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OOPR) as IOperation;
                UDFInitializator.InitializeUserFields(_Operation, ref form);
                // Active dimensions are applied to the Resources matrix before the
                // distribution-rule columns are initialized from the document.
                SetDistributionRuleControls(form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(_Operation, ref form);
                var respeopGrd = form.Items.Item("respeopGrd").Specific as SAPbouiCOM.Grid;



                // The property connection type column displays and expands to the description
                // instead of the stored value.
                var U_PrpContypColumn = respeopGrd.Columns.Item("U_PrpConType") as SAPbouiCOM.ComboBoxColumn;
                U_PrpContypColumn.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                U_PrpContypColumn.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                var respeopUPrpCodeColumn = (respeopGrd.Columns.Item("U_PrpCode") as SAPbouiCOM.EditTextColumn);
                respeopUPrpCodeColumn.LinkedObjectType = "4";
                #region setting comboboxes description column
                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "resCbx");
                // Only the listed columns of the Resources matrix and the Parameters item get
                // description-only expansion.
                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "Resources", new string[] { "RunRaCol", "StpRaCol", "StcRaCol", "QueRaCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                CylaLia.Core.UI.Tools.UITools.SetExpandTypeToCombobox(form, "Parameters", new string[] { "conTypCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);



                #endregion
                ((CylaLia.Core.UI.UIInitializator.ItemEventRegister.GetProperEvent(OBJECTCODE) as CylaLia.Core.UI.Events.ApplicationItemEvent)).formresizer.UpdateFromOnLoad(form);
                // Resizing runs on a separate thread, and the 10 ms sleep is only a delay, not a
                // wait for InitializeForm to finish. Exceptions are swallowed because an unhandled
                // exception on a worker thread would end the process.
                Thread workerThread = new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            // Each size is clamped to at least the XML value: a height of 300
                            // against an originalXmlHeight of 450 becomes 450, while 600 stays
                            // 600.
                            var heigth = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            var with = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(with, heigth);
                        }
                        finally
                        {
                            // Runs even when Resize throws, so the form is not left frozen.
                            form.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                });
                workerThread.Start();
            }
            finally
            {
                // There is no catch here, so an exception from any step still propagates, but only
                // after the form has been shown and unfrozen.
                form.Visible = true;
                form.Freeze(false);
            }
        }
        private void SetDistributionRuleControls(SAPbouiCOM.Form form)
        {
            // Maps dimension codes 1 to 5 to the matrix column that shows that dimension.
            Dictionary<int, string> ruleNumberToDimColumnName = new Dictionary<int, string>();
            ruleNumberToDimColumnName.Add(1, "Dim1");
            ruleNumberToDimColumnName.Add(2, "Dim2");
            ruleNumberToDimColumnName.Add(3, "Dim3");
            ruleNumberToDimColumnName.Add(4, "Dim4");
            ruleNumberToDimColumnName.Add(5, "Dim5");
            SAPbouiCOM.Items items = form.Items;
            SAPbouiCOM.Item resourceItem = items.Item("Resources");
            SAPbouiCOM.Matrix resourceMatrix = resourceItem.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns columns = resourceMatrix.Columns;
            List<int> currentRules = new List<int>();
            QueryManager QueryManager = new QueryManager();
            QueryManager.SimpleTableName = "ODIM";
            QueryManager.SetSimpleResultFields(new string[] { "DimCode" });
            QueryManager.SetSimpleWhereFields(new string[] { "DimActive" });
            // Reads DimCode from every ODIM row whose DimActive is Y.
            using (CTRecordset CTRecordset = QueryManager.ExecuteSimpleParameters(string.Empty, new object[] { "Y" }))
            {
                // Advances one row per pass with MoveNext, so RecordCount rows are read in order.
                for (int i = 0; i < CTRecordset.RecordCount; i++)
                {
                    int dimCode = CTRecordset.Fields.Item("DimCode").Value;

                    currentRules.Add(dimCode);

                    CTRecordset.MoveNext();
                }
            }
            try
            {

                // If the active codes are 1 and 3, Dim1 and Dim3 are shown while Dim2, Dim4 and
                // Dim5 are hidden. An empty result hides all five, and codes above 5 are ignored.
                foreach (KeyValuePair<int, string> kvp in ruleNumberToDimColumnName)
                {
                    columns.Item(kvp.Value).Visible = currentRules.Contains(kvp.Key);
                }
            }
            finally
            {
                // COM wrappers are released from the innermost object outward, even if setting
                // visibility throws.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(resourceMatrix);
                Memory.ReleaseComObject(resourceItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
