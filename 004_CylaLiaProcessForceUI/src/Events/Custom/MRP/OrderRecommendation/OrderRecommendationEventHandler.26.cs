/*
 * Handles events of the order recommendation form registered through EnableEvent. Before the form
 * closes, it saves the column layout of item "3" for the user data field columns. After it closes,
 * it resets static state shared with the form and the data transferer. On resize, it sizes item
 * "4" from item "3". COM objects taken from the form are released in finally blocks.
 */
using System;
using System.Linq;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;
using Memory = CylaLia.Core.DI.Tools.Memory;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var formOrder = itemEvent.CurrentForm;
            try
            {
                var type = formOrder.TypeEx;
                var columnConfigurationManager =
                    new ColumnConfigurationManager(type, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                // Column settings are read from item "3" before saving. Any exception from reading
                // or saving is discarded, and the close goes ahead.
                columnConfigurationManager.RetrieveFromForm(type, formOrder, "3");
                columnConfigurationManager.Save(type);
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(formOrder);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // These statics outlive the form instance, so the next form opened would otherwise see
            // old document numbers, units and the wizard flag.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            Tools.DataTransferers.OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var itemMatrix = items.Item("4");
            var itemForm = items.Item("3");
            try
            {
                // Item "4" stays 10 units larger than "3" in each dimension. For example, 300 by
                // 200 gives 310 by 210.
                itemMatrix.Height = itemForm.Height + 10;
                itemMatrix.Width = itemForm.Width + 10;
            }
            finally
            {
                Memory.ReleaseComObject(itemForm);
                Memory.ReleaseComObject(itemMatrix);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
