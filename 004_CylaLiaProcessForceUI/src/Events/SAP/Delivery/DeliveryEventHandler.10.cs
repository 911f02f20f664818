/*
 * Reacts to item events for forms whose type is "140": HandleEvent limits the handler to that
 * type, and after such a form loads, the form is passed to a delivery form updater. Errors from
 * the updater appear as a status bar error, built from a localisation key and the exception
 * message, instead of being thrown. The data-selection hook only reads the form's type when a data
 * selector form UID has been set.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Shared.Localisation;
using CylaLia.Core.UI.Localisation;
using CylaLia.Core.UI.Localisation.Keys;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Tools.DataSelector;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    /// <summary>
    /// The attribute and the HandleEvent check both use "140", so changing one without the other
    /// would make them disagree on which form type the handler serves.
    /// </summary>
    [EnableEvent("140")]
    internal class DeliveryEventHandler : ApplicationItemEvent
    { 
        [Trace(IgnoreReturnValue = true, Exclude = true ,Tags ="DORBEFEN")]
        public DeliveryEventHandler()
        {
        }

        [Trace(IgnoreReturnValue = true, Exclude = true ,Tags ="DORBEFEN")]
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // A new updater instance is created for each load event, and it is told the form
                // type "140".
                new CylaLia.ProcessForce.Tools.FormUpdater.DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", ex.Message);
            }
        }
        [Trace(IgnoreReturnValue = true, Exclude = true ,Tags ="DORBEFEN")]
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            try
            {
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    if (ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140")
                    {
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        [Trace(IgnoreReturnValue = true, Exclude = true, Tags = "DORBEFEN")]
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                return itemEvent.FormTypeEx == "140";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
