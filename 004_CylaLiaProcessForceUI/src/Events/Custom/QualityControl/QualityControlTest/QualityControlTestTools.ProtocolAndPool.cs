/*
 * Builds choose-from-list conditions that limit test protocol templates to the codes a query
 * returns for a date, writes an edited matrix cell's value back without validation, and asks
 * whether to create a QC test pool or a single test. Both condition builders read the first column
 * of their query row by row and OR-combine the codes on the "Code" field.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        internal static Conditions GetTestProtocolConditions(DateTime createdDate)
        {
            List<string> codes = new List<string>();
            // A date of DateTime.MinValue or MaxValue is treated as unset and replaced by the
            // company date before querying.
            using (var rs = CylaLia.ProcessForce.API.Queries.Query.QualityControlQueries.GetTestProtocolTemplatesCodes(createdDate: createdDate == DateTime.MinValue || createdDate == DateTime.MaxValue ? ConnectionHolder.GetCompanyDate() : createdDate))

                for (int i = 0; i < rs.RecordCount; i++)
                {
                    var code = rs.Fields.Item(0).Value;
                    codes.Add(code);
                    // Without MoveNext the loop would read the same first row RecordCount times.
                    rs.MoveNext();
                }
            return ChooseFromListConditionTools.AddOrConditions(codes.ToArray(), "Code");
        }
        internal static Conditions GetTestProtocolConditionsForPool(DateTime createdDate)
        {
            List<string> codes = new List<string>();
            // Same unset-date rule as the non-pool builder, but with the pool query.
            using (var rs = CylaLia.ProcessForce.API.Queries.Query.QualityControlQueries.GetTestProtocolTemplatesCodesForPool(createdDate: createdDate == DateTime.MinValue || createdDate == DateTime.MaxValue ? ConnectionHolder.GetCompanyDate() : createdDate))

                for (int i = 0; i < rs.RecordCount; i++)
                {
                    var code = rs.Fields.Item(0).Value;
                    codes.Add(code);
                    rs.MoveNext();
                }
            return ChooseFromListConditionTools.AddOrConditions(codes.ToArray(), "Code");
        }

        /// <summary>
        /// Reads the text currently in the event's cell and stores it again through
        /// SetCellWithoutValidation, so the matrix holds the typed value without running
        /// validation.
        /// </summary>
        internal static void RefreshDataForm(PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            var item = items.Item(itemEvent.ItemUID);
            var matrix = item.Specific as Matrix;
            var columns = matrix.Columns;
            var column = columns.Item(itemEvent.ColUID);
            var cells = column.Cells;
            var cell = cells.Item(itemEvent.Row);
            var editText = cell.Specific as EditText;

            try
            {
                // Freezing stops redraws during the write; the finally block unfreezes the form
                // even when the write throws.
                form.Freeze(true);
                matrix.SetCellWithoutValidation(itemEvent.Row, itemEvent.ColUID, editText.Value);
            }
            catch (Exception exc)
            {
                // Errors are registered, not rethrown, so the event handler continues.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                // The form itself is not released here.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(editText, cell, cells, column, columns, matrix, item, items);
                form.Freeze(false);
            }
        }

        internal static QCTestTypeAnswer CanGeneratePool()
        {
            // Unless the config flag U_AskInQCPoolCreation equals "Y" (any case), a pool is chosen
            // without asking.
            if (QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_CONFIG", "U_AskInQCPoolCreation").Equals("Y", StringComparison.CurrentCultureIgnoreCase) == false)
                return QCTestTypeAnswer.Pool;

            // The text puts a blank line between the two translated messages; button 1 is the
            // default.
            int result = ((IApplication)ConnectionHolder.Application).MessageBox(string.Format("{0}{1}{1}{2}",
                Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestPool_TestProtocolEnablesQCPool"),
                Environment.NewLine,
                Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestPool_Create"))
                , 1,
                Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestPool_QCTestPool"),
                Translation.GetTranslatedMessage("DORBEFEN_QualityControlTestPool_QCTest"),
                Translation.GetTranslatedMessage("Cancel")
                );
            // Button 1 gives Pool, button 2 gives Test, and any other result, such as 3, gives
            // Cancel.
            return result == 1 ? QCTestTypeAnswer.Pool : result == 2 ? QCTestTypeAnswer.Test : QCTestTypeAnswer.Cancel;
        }
    }
}
