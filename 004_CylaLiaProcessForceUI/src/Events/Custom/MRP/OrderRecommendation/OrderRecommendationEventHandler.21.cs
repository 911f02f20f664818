/*
 * Responds to item events of the form type named in the attribute. Before close, it saves the
 * configuration of the user-defined field columns read from item "3", keyed by the form's type.
 * After close, it resets static state that the form and the data transferer keep between openings.
 * On resize, item "4" is sized from item "3".
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using SAPbouiCOM;
using System.Linq;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    internal class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Any error while saving is swallowed, so the form still closes.
        /// </summary>
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            string f = form.TypeEx;
            try
            {
                var columnConfigurationManager = new ColumnConfigurationManager(f, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                columnConfigurationManager.RetrieveFromForm(f, form, "3");
                columnConfigurationManager.Save(f);
            }
            catch { }
            finally
            {
                // Runs whether or not saving failed, releasing the COM reference to the form.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // These static members outlive the form, so clearing them keeps the next opening from
            // inheriting them.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;

            Item item4 = items.Item("4");
            Item item3 = items.Item("3");
            try
            {
                // Item "4" stays 10 larger than "3" in each dimension, so 300 by 500 gives 310 by
                // 510.
                item4.Height = item3.Height + 10;
                item4.Width = item3.Width + 10;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item3);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item4);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
    }
}
