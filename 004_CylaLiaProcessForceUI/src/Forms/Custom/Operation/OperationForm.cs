/*
 * Sets up the operation form when it loads. It selects the default folder and applies user-defined
 * fields and distribution-rule columns, using an empty operation document. It shows only the
 * Resources dimension columns whose dimensions are active in ODIM, and switches several combo
 * columns to show descriptions. It then lets the registered item event's resizer update from the
 * loaded form and starts a background resize. The finally block always makes the form visible and
 * unfrozen, even when a setup step throws.
 */
using System.Collections.Generic;
using System.Threading;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Operation;
using CylaLia.ProcessForce.API.UI.Tools;

namespace CylaLia.ProcessForce.UI.Forms.Custom.Operation
{
    [LoadForm("DORBEFEN_Operation", @"UI/Forms/Custom/Operation/DORBEFEN_OperationForm.xml", new[] { "DORBEFEN_14" }, RequiredLicenceType.Routing | RequiredLicenceType.Resource, RequiredLicenceType.Basic)]
    internal class OperationForm : AbstractFormInitializer
    {
        public OperationForm() : base(CylaLia.Core.Connection.ConnectionHolder.Application)
        {

        }
        private void SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            ((SAPbouiCOM.Folder)form.Items.Item(DEFAULT_FOLDER_TO_SELECT).Specific).Select();
        }

        [Timing]
        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            try
            {
                SelectDefaultFolder(form);
                // The empty operation document only feeds the field and column initializers below;
                // nothing here saves it.
                IOperation opObject = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Operation) as IOperation;
                UDFInitializator.InitializeUserFields(opObject, ref form);
                SetDistributionRuleControls(form);
                SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(opObject, ref form);

                SAPbouiCOM.Grid gridRespeople = form.Items.Item("respeopGrd").Specific as SAPbouiCOM.Grid;
                SAPbouiCOM.ComboBoxColumn columnConfTypeResPeople = (object)gridRespeople.Columns.Item("U_PrpConType") as SAPbouiCOM.ComboBoxColumn;
                // The confirmation-type cells and their dropdown show descriptions rather than
                // codes.
                columnConfTypeResPeople.DisplayType = SAPbouiCOM.BoComboDisplayType.cdt_Description;
                columnConfTypeResPeople.ExpandType = SAPbouiCOM.BoExpandType.et_DescriptionOnly;

                SAPbouiCOM.EditTextColumn columnActivityGuideResPeople = (object)gridRespeople.Columns.Item("U_PrpCode") as SAPbouiCOM.EditTextColumn;
                columnActivityGuideResPeople.LinkedObjectType = "4";
                UITools.SetExpandTypeToCombobox(form, "resCbx");
                UITools.SetExpandTypeToCombobox(form, "Resources", new[] { "RunRaCol", "StpRaCol", "StcRaCol", "QueRaCol", "IssTypCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(form, "Parameters", new[] { "conTypCol" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                // Fetches the item event registered under this form's type id so its resizer can
                // take the freshly loaded form into account.
                var fe = (object)UIInitializator.ItemEventRegister.GetProperEvent("DORBEFEN_Operation") as ApplicationItemEvent;
                fe.formresizer.UpdateFromOnLoad(form);
                // After a 10 ms pause on a separate thread, the form is grown to at least its
                // original XML size, so a form that loaded 600 high against an original 800
                // becomes 800, while one already 900 stays 900. Any exception in this thread is
                // swallowed.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        var height = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                        var width = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                        form.Resize(width, height);
                        form.Freeze(false);
                    }
                    catch { }

                }).Start();

            }
            finally
            {
                // Runs whether or not initialization threw, so the form is shown and unfrozen
                // before any exception propagates.
                form.Visible = true;
                form.Freeze(false);
            }
        }

        private void SetDistributionRuleControls(SAPbouiCOM.Form form)
        {
            // Maps each dimension code to the matrix column that shows that dimension; codes
            // outside 1–5 have no column and are ignored.
            var levelsDictionary = new Dictionary<int, string> { { 1, "Dim1" }, { 2, "Dim2" }, { 3, "Dim3" }, { 4, "Dim4" }, { 5, "Dim5" } };
            var items = form.Items;
            var resources = items.Item("Resources");
            var mtx = resources.Specific as SAPbouiCOM.Matrix;
            var columns = mtx.Columns;

            var decLevels = new List<int>();

            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields("DimCode");
            qm.SetSimpleWhereFields("DimActive");
            // Reads every DimCode whose DimActive matches "Y"; the recordset is disposed when the
            // loop ends.
            using (var recordSet = qm.ExecuteSimpleParameters(string.Empty, "Y"))
            {
                for (int i = 0; i < recordSet.RecordCount; i++)
                {
                    int levelId = recordSet.Fields.Item("DimCode").Value;
                    decLevels.Add(levelId);
                    recordSet.MoveNext();
                }
            }
            try
            {
                foreach (var level in levelsDictionary)
                {
                    // With active codes 1 and 3, Dim1 and Dim3 are shown and Dim2, Dim4 and Dim5
                    // are hidden.
                    columns.Item(level.Value).Visible = decLevels.Contains(level.Key);
                }
            }
            finally
            {
                // The COM wrappers are released in reverse order of acquisition, even if setting
                // visibility fails.
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(resources);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
