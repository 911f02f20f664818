/*
 * Keeps state in step with the order recommendation form across its lifecycle. Before the form
 * closes, it saves the column layout of grid "3" under the form's type string. After closing, it
 * clears static state held by the form and data transferer classes. On resize, it keeps frame "4"
 * 10 larger than the grid in each dimension.
 */
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.DataTransferers;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Binds this handler to forms of type "DORBEFEN_OrdRec"; the same type string is reused as the
    /// table name for the saved column layout.
    /// </summary>
    [EnableEvent("DORBEFEN_OrdRec")]
    internal class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var frm = itemEvent.CurrentForm;
            try
            {
                string tableName = frm.TypeEx;
                // Reads the layout from grid "3" using the form's user data field column ids. Any
                // error while reading or saving is swallowed so the close goes ahead, and the form
                // COM object is released either way.
                ColumnConfigurationManager configuration = new ColumnConfigurationManager(tableName, Forms.Custom.MRP.OrderRecommendation.OrderRecommendationForm.UserDataFieldColumnIds, false);
                configuration.RetrieveFromForm(tableName, frm, "3");
                configuration.Save(tableName);
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(frm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // This static state outlives the form instance, so it is reset here; the next opening
            // then starts with no document numbers, no wizard flag and no cached units of measure.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var gridFrame = items.Item("4");
            var grid = items.Item("3");

            try
            {
                // Example: a 400 by 300 grid gives a 410 by 310 frame.
                gridFrame.Height = grid.Height + 10;
                gridFrame.Width = grid.Width + 10;
            }
            finally
            {
                Memory.ReleaseComObject(grid);
                Memory.ReleaseComObject(gridFrame);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
