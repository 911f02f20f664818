/*
 * Handles item events for forms of type "140". After such a form loads, a DeliveryFormUpdater
 * changes it, and any exception is reported on the status bar instead of being thrown. HandleEvent
 * returns true only for events whose form type is "140", the same value given in the EnableEvent
 * attribute.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Queries.Delivery;
using CylaLia.ProcessForce.Queries.ItemPP;
using CylaLia.ProcessForce.Queries.ItemPPService;
using CylaLia.ProcessForce.Tools.FormUpdater;
using SAPbouiCOM;
using System;
using System.Linq.Expressions;
using System.Windows.Media.Animation;

namespace CylaLia.ProcessForce.UI.Events.SAP.Delivery
{
    [EnableEvent("140")]
    class DeliveryEventHandler : ApplicationItemEvent
    {
        #region Constructor
        public DeliveryEventHandler() : base()
        {
        }
        #endregion

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
            try
            {
                // The form type string here matches the attribute and the HandleEvent check, so
                // all three must change together.
                new DeliveryFormUpdater().UpdateForm(itemEvent.CurrentForm, "140");
            }
            catch (Exception e)
            {
                // The error is shown rather than rethrown, so the load event still completes.
                // Changes the updater made before the exception are not undone here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_Delivery_FormUpdateError", e.Message);
            }


        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
           
            try
            {
                // The body runs only while DataSelectorHolder.FormUid holds a non-empty value.
                if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid))
                {
                    _ = ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "140";
                }
            }
            catch (Exception e)
            {
                throw;
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
           
            try
            {
                var result = itemEvent.FormTypeEx == "140";


                return result;
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
