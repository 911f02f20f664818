/*
 * Applies pending matrix data to a form when an item event arrives for that form. OnEveryEvent
 * checks whether the event's form matches FormUIDToUpdate while UpdateNeeded is set. If so, it
 * takes the pending cfltoUpdate values and passes them with the form's UID to SetMatrixData. The
 * other four overrides wrap empty bodies and rethrow anything caught.
 */
using CylaLia.Core.UI.Attributes;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Exceptions;
using CylaLia.ProcessForce.UI.Tools.FormTools.Logistics.PlanWizard;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.FormTools;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Models.PaymentCalculation;
using CylaLia.ProcessForce.Linq.DbDatasources;
using CylaLia.ProcessForce.UIMasterData.PaymentCalculation.Rates;
using CylaLia.ProcessForce.API.Core.ProcessForce;
using CylaLia.ProcessForce.UI.Utilities;
using CylaLia.ProcessForce.UIMasterData.PaymentCalculation.RateGroup;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.UI.UDFControls.Logistics.Operations;
using CylaLia.Core.UI.MasterData.Controls.CylaLia.Core.UI.MasterData.FieldSlots;
using CylaLia.Core.UI.MasterData.Events;
using CylaLia.Core.UI.MasterData.Requests;
using CylaLia.ProcessForce.UI.MasterData.Logistics.Operations;
using CylaLia.Core.UI.MasterData.UserControls;
using CylaLia.Core.UI.Events.EventArgs.SAP;
using CylaLia.ProcessForce.Services.MasterData;
using CylaLia.ProcessForce.Models.Logistics;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    [EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Both conditions must hold. An event from another form, or one with no update
                // flagged, leaves the pending values in place for a later event.
                if (FormUID.Equals(FormUIDToUpdate) && UpdateNeeded)
                {
                    // The flag and fields are cleared before SetMatrixData runs, so each pending
                    // update is used only once. Events that SetMatrixData raises on this form will
                    // not re-enter this branch, and if it throws, the pending values are already
                    // gone.
                    UpdateNeeded = false;
                    // The values are kept in a local before cfltoUpdate is nulled, so
                    // SetMatrixData still receives them.
                    var values = cfltoUpdate;
                    FormUIDToUpdate = "";
                    cfltoUpdate = null;
                    SetMatrixData(values, FormUID);
                }
            }
            catch (Exception ex)
            {
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see it unchanged.
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
