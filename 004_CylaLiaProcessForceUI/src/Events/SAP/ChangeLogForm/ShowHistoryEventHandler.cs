/*
 * Handles double-clicks on the change-log matrix of form type "285" and opens the logged instance
 * of a DORBEFEN object in its own form, set to archive mode. The double-click reads the selected
 * row's instance number and doc entry into fields, then looks up the form initializers for the
 * logged object type. With one initializer the history form opens at once. With several, each form
 * is loaded briefly to collect its title, and a data selector lists the titles; the chosen row
 * comes back through OnDataSelectionAfter. That callback reads the fields set by the double-click,
 * so a new double-click before a choice is made replaces them.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.UI.BatchTreacebility;
using CylaLia.ProcessForce.UI.Forms;
using CylaLia.ProcessForce.UI.Forms.Custom.DataSelector;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System.Collections.Generic;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.SAP.ChangeLogForm
{
    /// <summary>
    /// The "285" filter value is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent]
    [ApplyFilter(new string[] { "285" })]
    internal class ShowHistoryEventHandler : ApplicationItemEvent
    {
        // Initializers for the object type of the last double-clicked row, kept so the key
        // returned by the data selector can index into it.
        private List<IFormInitializer> initializers;
        // Last-read object type, instance number and doc entry, all set by the double-click and
        // consumed later by OpenHistoryInstanceForm.
        private string objectType;
        private string instanceNumber;
        private string docEntry;

        public override void OnDoubleClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing before any check means a double-click that opens nothing leaves an empty
            // list, so a late selector callback finds no initializer and does nothing.
            if (initializers == null)
                initializers = new List<IFormInitializer>();
            else
                initializers.Clear();
            base.OnDoubleClickAfter(FormUID, ref itemEvent);

            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            SAPbouiCOM.BusinessObject businessObject = form.BusinessObject;
            objectType = businessObject.Type;
            SAPbouiCOM.Items items = form.Items;
            // Matrix item "3" supplies the instance number from column "1" and the doc entry from
            // column "2" of the selected row.
            SAPbouiCOM.Item item = items.Item("3");
            SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
            SAPbouiCOM.Columns columns = matrix.Columns;
            int selectedRecordOffset = matrix.GetNextSelectedRow(0, SAPbouiCOM.BoOrderType.ot_SelectionOrder);
            try
            {
                // GetNextSelectedRow returns -1 when nothing is selected, so nothing opens unless
                // a row is selected and the logged object is one of the DORBEFEN types.
                if (selectedRecordOffset > 0 && objectType.StartsWith("DORBEFEN"))
                {
                    SAPbouiCOM.Cell cell = columns.Item("1").Cells.Item(selectedRecordOffset);
                    EditText editText = cell.Specific as EditText;
                    instanceNumber = editText.Value;
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText, cell);

                    SAPbouiCOM.Cell cell2 = columns.Item("2").Cells.Item(selectedRecordOffset);
                    EditText editText2 = cell2.Specific as EditText;
                    docEntry = editText2.Value;
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText2, cell2);

                    // Replaces the cleared list; when the count is zero neither branch runs and
                    // nothing opens.
                    initializers = FormDispatcher.GetFormInitializers(objectType);
                    if (initializers.Count == 1)
                        OpenHistoryInstanceForm(initializers[0]);
                    else if (initializers.Count > 1)
                    {
                        // The single "Form" key gives one grid column, and titles are added in
                        // initializer order, so a selected row's key maps back to the same index
                        // in initializers.
                        Dictionary<string, List<string>> formNameDictionary = new Dictionary<string, List<string>>();
                        formNameDictionary.Add("Form", new List<string>());
                        foreach (IFormInitializer initializer in initializers)
                        {
                            // Each form is loaded only to read its title and is closed straight
                            // away.
                            Form tmpForm = initializer.LoadFormDisposable();
                            formNameDictionary["Form"].Add(tmpForm.Title);
                            tmpForm.Close();
                        }
                        // The selector is single-choice with one 300-wide visible column; its
                        // result is handled by OnDataSelectionAfter.
                        DataSelectorForm.FormUid = itemEvent.FormUID;
                        DataSelectorForm.dataCollection = formNameDictionary;
                        DataSelectorForm.MultipleSelection = false;
                        DataSelectorForm.Title = Translation.GetTranslatedMessage("DORBEFEN_SelectForm");
                        DataSelectorForm.GridVisibles = new bool[] { true };
                        DataSelectorForm.GridCaptions = new string[] { Translation.GetTranslatedMessage("DORBEFEN_Form") };
                        DataSelectorForm.GridWidths = new int[] { 300 };
                        DataSelectorForm.OpenForm("SelectForm", itemEvent, true);
                    }
                }
            }
            finally
            {
                // The cells read inside the try are released there, right after they are read.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(columns, matrix, item, items, businessObject);
            }
        }

        private void OpenHistoryInstanceForm(IFormInitializer formInitializer)
        {
            // The form stays frozen while its title, mode, data and bindings change, and is thawed
            // at the end.
            Form form = formInitializer.LoadForm();
            form.Freeze(true);

            // For a form titled "Order" and instance "3", the title becomes "Order - " followed by
            // the translated caption and then "3".
            form.Title = $"{form.Title} {"-"} {Translation.GetTranslatedMessage("DORBEFEN_HistoryInstance")}{instanceNumber}";
            form.Mode = BoFormMode.fm_ARCHIVE_MODE;

            var objectTypes = CylaLia.ProcessForce.API.Tools.UdoTools.GetObjectTypeByObjectCode(objectType);
            dynamic document = UdoFactoryClass.CreateDocument(string.Empty, objectTypes);
            // The two paths differ in order: the new mechanism loads by key before it touches the
            // form, and the old one reads the form before loading by key. int.Parse throws if the
            // instance number is not numeric.
            if ((document as API.Core.UDOBean).NewMechanism)
            {
                (document as API.Core.IUDOBean).GetByKey(docEntry, int.Parse(instanceNumber));
                (document as API.Core.UDOBean).InjectUIMode(form);
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            else
            {
                (document as API.Core.UIUDOBean).LoadFromForm(form);
                (document as API.Core.IUDOBean).GetByKey(docEntry, int.Parse(instanceNumber));
                (document as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }

            // For document-type objects, DocNum and Series are fetched by DocEntry from the form's
            // first DB data source table and written into its row 0.
            if ((document as API.Core.UDOBean).DocumentType == API.Core.UDOTypes.Document)
            {
                DBDataSource dataSource = form.DataSources.DBDataSources.Item(0);
                var tableName = dataSource.TableName;

                var docNum = string.Empty;
                var series = string.Empty;

                var qm = new QueryManager();
                qm.SimpleTableName = tableName;
                qm.SetSimpleResultFields("DocNum", "Series");
                qm.SetSimpleWhereFields("DocEntry");
                // docEntry is passed as the single DocEntry where-parameter.
                using (var rs = qm.ExecuteSimpleParameters(string.Empty, docEntry))
                {
                    docNum = rs.Fields.Item("DocNum").Value.ToString();
                    series = rs.Fields.Item("Series").Value.ToString();
                }

                dataSource.SetValue("DocNum", 0, docNum);
                dataSource.SetValue("Series", 0, series);
            }


            // Each batch/serial traceability setting binds its field in one of two ways: to the
            // stored UDF when the inherit flag is yes, and for manual entry otherwise. Every
            // binding points at the same @DORBEFEN_OIDT table.
            if (document is API.Documents.ItemDetails.IItemDetails)
            {
                // document is dynamic, so the U_Inherit* properties are resolved only at run time
                // on item-details objects.
                if (document.U_InheritSerial == API.Enumerators.YesNoType.yes)
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.UDF, "@" + "DORBEFEN_OIDT", form);
                else
                    BatchTreacebilityBindingHelper.BindSerial(BatchTreacebilityBindingHelper.BindingType.Manual, "@" + "DORBEFEN_OIDT", form);


                if (document.U_InheritBatch == API.Enumerators.YesNoType.yes)
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.UDF, "@" + "DORBEFEN_OIDT", form);
                else
                    BatchTreacebilityBindingHelper.BindBatch(BatchTreacebilityBindingHelper.BindingType.Manual, "@" + "DORBEFEN_OIDT", form);

                if (document.U_InheritQueue == API.Enumerators.YesNoType.yes)
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.UDF, "@" + "DORBEFEN_OIDT", form);
                else
                    BatchTreacebilityBindingHelper.BindBatchQueue(BatchTreacebilityBindingHelper.BindingType.Manual, "@" + "DORBEFEN_OIDT", form);


                if (document.U_InheritStatus == API.Enumerators.YesNoType.yes)
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.UDF, "@" + "DORBEFEN_OIDT", form);
                else
                    BatchTreacebilityBindingHelper.BindBatchStatus(BatchTreacebilityBindingHelper.BindingType.Manual, "@" + "DORBEFEN_OIDT", form);


                // This binding takes a bool derived from the item-group inherit flag rather than a
                // binding type.
                BatchTreacebilityBindingHelper.BindBatchCreationByMORStatus(document.U_InheritFromItmGrp == API.Enumerators.YesNoType.yes, "@" + "DORBEFEN_OIDT", form);
            }

            form.Freeze(false);
        }


        // Runs after the data selector closes; it opens a form only when a value came back and
        // initializers still holds entries from the last double-click.
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            if (evargs != null && evargs.Values.Count > 0 && initializers != null && initializers.Count > 0)
            {
                var firstSelectedElement = evargs.Values.First();
                // Only the first value is used, matching the single selection set when the
                // selector was opened; a key outside the list bounds opens nothing.
                var initializerIndex = firstSelectedElement.Key;
                if (initializerIndex >= 0 && initializerIndex < initializers.Count)
                {
                    OpenHistoryInstanceForm(initializers[initializerIndex]);
                }
            }
        }

        // Restricts handling to events whose extended form type is "285".
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "285";
        }
    }
}
