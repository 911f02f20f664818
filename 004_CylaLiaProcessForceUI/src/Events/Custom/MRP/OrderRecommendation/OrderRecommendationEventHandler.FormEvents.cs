/*
 * Handles events of the order recommendation form. Before it closes, it saves the layout of grid
 * "3" under the form type. After it closes, it resets static state shared with the form and the
 * data transferer. After a resize, it sizes tab item "4" to the grid's dimensions.
 */
using System;
using SAPbouiCOM;
using System.Linq;
using Form = SAPbouiCOM.Form;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.ColumnConfiguration;
using CylaLia.ProcessForce.UI.Forms.Custom.MRP.OrderRecommendation;
using CylaLia.ProcessForce.Tools.DataTransferers;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    /// <summary>
    /// Binds these handlers to the form type "DORBEFEN_OrdRec"; events from other forms never reach
    /// this class.
    /// </summary>
    [EnableEvent("DORBEFEN_OrdRec")]
    partial class OrderRecommendationEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                string objectType;
                // Any error while reading or saving the column layout is swallowed, so the form
                // still closes.
                try
                {
                    objectType = form.TypeEx;
                    // Only the columns listed in OrderRecommendationForm.UserDataFieldColumnIds
                    // are tracked.
                    var columnConfigurationManager =
                       new ColumnConfigurationManager(objectType,
                           OrderRecommendationForm.UserDataFieldColumnIds.Values.ToList(), false);
                    // The layout must be read from grid "3" before Save can store it under the
                    // same object type.
                    columnConfigurationManager.RetrieveFromForm(objectType, form, "3");
                    columnConfigurationManager.Save(objectType);
                }
                catch
                {
                }
                finally
                {
                    // Releases the form's COM reference whether or not the save succeeded.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // These values are static, so they would carry over into the next opening of the
                // form unless reset here.
                OrderRecommendationForm.OrderRecommendationDocNo.Clear();
                OrderRecommendationForm.IsExecutedFromMrpWizard = false;
                OrderRecommendationDataTransferer.ItemsUnitsOfMeasure.Clear();
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                Items items = form.Items;
                Item tabItem = items.Item("4");
                Item gridItem = items.Item("3");

                try
                {
                    // Keeps the tab 10 larger than the grid in each dimension; a 400 by 600 grid
                    // gives a 410 by 610 tab.
                    tabItem.Height = gridItem.Height + 10;
                    tabItem.Width = gridItem.Width + 10;
                }
                finally
                {
                    // COM references are released in the reverse order they were taken, whether or
                    // not the resize succeeds.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(gridItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tabItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
