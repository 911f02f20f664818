/*
 * Handles close and resize events for the form named in the attribute. Before close, it reads the
 * column layout of item "3" and saves it under the form's TypeEx. After close, it resets static
 * state held by OrderRecommendationForm and OrderRecommendationDataTransferer. After resize, it
 * sizes item "4" from item "3". COM objects taken from the form are passed to
 * Memory.ReleaseComObject.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.Tools.DataTransferers;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using System;
using System.Linq;
using SAPbouiCOM;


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
            try
            {
                var form = itemEvent.CurrentForm;
                // Any failure while saving the layout is swallowed here, so the close goes ahead
                // and the form is still released below.
                try
                {
                    var type = form.TypeEx;
                    var columnConfigurationManager = new ColumnConfigurationManager(type, OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                    // RetrieveFromForm must run before Save so that the layout read from item "3"
                    // is what gets stored for this TypeEx.
                    columnConfigurationManager.RetrieveFromForm(type, form, "3");
                    columnConfigurationManager.Save(type);
                }
                catch
                {
                }

                Memory.ReleaseComObject(form);
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // These are static, so they outlive the form; clearing them stops document
                // numbers, the wizard flag and cached units of measure from carrying into the next
                // opening.
                OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                OrderRecommendationForm.IsExecutedFromMrpWizard = false;
                OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var itemAlertButton = items.Item("4");
                var itemImageBox = items.Item("3");
                try
                {
                    // Item "4" is the frame around grid "3", kept 10 pixels taller and wider,
                    // e.g. a 580×150 grid gives a 590×160 frame.
                    itemAlertButton.Height = itemImageBox.Height + 10;
                    itemAlertButton.Width = itemImageBox.Width + 10;
                }
                finally
                {
                    // Released in the reverse order they were taken, inside finally, so they are
                    // freed even if setting a size throws.
                    Memory.ReleaseComObject(itemImageBox);
                    Memory.ReleaseComObject(itemAlertButton);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
