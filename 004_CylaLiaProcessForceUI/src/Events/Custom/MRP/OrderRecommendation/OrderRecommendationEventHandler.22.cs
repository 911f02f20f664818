/*
 * Handles form events for the order recommendation form. Before close it saves the column layout
 * of grid item "3"; after close it resets static state held by OrderRecommendationForm and
 * OrderRecommendationDataTransferer; after a resize it fits frame item "4" around the grid.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using System.Linq;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_OrdRec")]
    class OrderRecommendationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) { }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var currentForm = itemEvent.CurrentForm;
            // Any exception while reading or saving the layout is caught and ignored, so closing
            // goes on, and the finally block still releases the form.
            try
            {
                var formType = currentForm.TypeEx;
                ColumnConfigurationManager columnConfigurationManager = new ColumnConfigurationManager(formType, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                // Reads the current column settings from grid item "3" of the closing form.
                columnConfigurationManager.RetrieveFromForm(formType, currentForm, "3");
                columnConfigurationManager.Save(formType);
            }
            catch
            {
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Clearing these shared statics lets the next opening start without leftover document
            // numbers, wizard flag or units of measure.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var frame = items.Item("4");
            var grid = items.Item("3");
            try
            {
                // The frame stays 10 units larger than the grid each way, so a 300 by 200 grid
                // gives a 310 by 210 frame.
                frame.Height = grid.Height + 10;
                frame.Width = grid.Width + 10;
            }
            finally
            {
                // Releases the COM objects in the reverse order of how they were obtained.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(grid);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(frame);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
