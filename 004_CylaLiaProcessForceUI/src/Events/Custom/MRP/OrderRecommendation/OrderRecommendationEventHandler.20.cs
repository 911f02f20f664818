/*
 * Handles events of the form that the attribute names. Before close, it saves column settings read
 * from item "3". After close, it clears static state held on the form and data transferer classes.
 * On resize, it sizes item "4" from item "3". Each handler that takes COM objects from the event
 * releases them in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            try
            {
                string typeId = form.TypeEx;

                // The manager is given the column ids from the form's user data field map, and
                // typeId keys both the read and the save.
                var manager = new ColumnConfigurationManager(typeId, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                manager.RetrieveFromForm(typeId, form, "3");
                manager.Save(typeId);
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // Resetting these static values means the next opening of the form does not inherit
            // document numbers, the wizard flag or units of measure from this one.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            Tools.DataTransferers.OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            var items = form.Items;
            var gridItem = items.Item("4");
            var formHeaderFieldItem = items.Item("3");

            try
            {
                // Each dimension of item "4" is item "3" plus 10; e.g. a 300 by 500 item "3" gives
                // 310 by 510.
                gridItem.Height = formHeaderFieldItem.Height + 10;
                gridItem.Width = formHeaderFieldItem.Width + 10;
            }
            finally
            {
                // COM objects are released in reverse order of retrieval, the form last.
                Memory.ReleaseComObject(formHeaderFieldItem);
                Memory.ReleaseComObject(gridItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
