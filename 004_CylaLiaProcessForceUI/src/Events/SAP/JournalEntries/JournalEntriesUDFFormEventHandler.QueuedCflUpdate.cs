/*
 * Applies a queued choose-from-list result to a form on the next item event that form raises. When
 * the event's form UID equals FormUIDToUpdate and UpdateNeeded is set, the stored list of
 * ChooseFromListValue items goes to SetMatrixData. The flag, UID and list must be set beforehand
 * for the update to fire. The choose-from-list and click overrides have empty bodies that only
 * rethrow.
 */
using System;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core2.DI.Database;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.ProcessForce.Model;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Exceptions.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Services.OperationExecutionSpecial;
using CylaLia.Core.UI.Extensions.Forms;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    partial class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public JournalEntriesUDFFormEventHandler() : base() { }
        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {          
            try
            {
                // The UID is compared first, so events from other forms leave the pending update
                // untouched until the target form raises one.
                if (FormUID.Equals(FormUIDToUpdate))
                {
                    if (UpdateNeeded)
                    {
                        // All pending state is cleared before SetMatrixData runs, so the update
                        // fires once, and events raised while the matrix is filled cannot start it
                        // again. If SetMatrixData throws, the queued list is already gone and is
                        // not retried.
                        UpdateNeeded = false;
                        // A local copy is kept because cfltoUpdate is set to null before the list
                        // is used.
                        List<ChooseFromListValue> cfl = cfltoUpdate;
                        FormUIDToUpdate = "";
                        cfltoUpdate = null;
                        SetMatrixData(cfl, FormUID);
                    }
                }
            }
            catch (Exception ex)
            {
          
                // A bare throw passes the exception on with its original stack trace.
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
