/*
 * Handles events for the form registered under "DORBEFEN_OrdRec". Before the form closes, it saves
 * the column layout of grid item "3" under the form's type. After the form closes, it resets
 * static state on the form class and the data transferer. On resize, it keeps item "4" slightly
 * larger than grid "3".
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.SystemData;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.Localization;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.MethodInvoker;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.Tools.DataTransferers;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
      
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;
            try
            {
                var typeEx = form.TypeEx;
                // The layout is keyed by the form type rather than the form UID, so every instance
                // of this form shares one stored layout.
                var configurationManager = new ColumnConfigurationManager(typeEx, OrderRecommendationForm.UserDataFieldColumnIds, false);
                configurationManager.RetrieveFromForm(typeEx, form, "3");
                configurationManager.Save(typeEx);
            }
            catch
            {
                //empty by intent
            }
            finally
            {
                // The finally block releases the COM form reference whether or not the save
                // succeeded.
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // These members are static, so without this reset a later opening would inherit
            // document numbers, the wizard flag and cached units.
            OrderRecommendationForm.OrderRecommendationDocNo.Clear();
            OrderRecommendationForm.IsExecutedFromMrpWizard = false;
            OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            Items items = form.Items;
            Item line = items.Item("4");
            Item grid2 = items.Item("3");
            try
            {
                // For example, a 300 by 200 grid gives item "4" a size of 310 by 210.
                line.Height = grid2.Height + 10;
                line.Width = grid2.Width + 10;
            }
            finally
            {
                // Every COM object fetched above is released, even if setting a size throws.
                Memory.ReleaseComObject(grid2);
                Memory.ReleaseComObject(line);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
