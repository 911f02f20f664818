/*
 * Fills name columns in the form's "PerRes" data table from code columns, using Technology lookups
 * for resource properties and words, and handles the form's after-resize event by letting the
 * restore helper adjust the form before resizing it. Both fill methods are static and take the
 * form directly.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.DbInformation;
using CylaLia.ProcessForce.API.Tools;
using Operation=CylaLia.ProcessForce.API.Items.Operation;
using CylaLia.ProcessForce.API.Items.UDO;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Operation
{
    /// <summary>
    /// The handler receives events only for the "DORBEFEN_Operation" form type given in this
    /// attribute.
    /// </summary>
    [EnableEvent("DORBEFEN_Operation")]
    public class OperationEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Passes GetResourcePropertyName as the callback that FillDynamicValuesForDataTable uses
        /// to derive "PrpName" from "U_PrpCode" in "PerRes".
        /// </summary>
        public static void FillResPropname(Form frm)
        {
            try
            {
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(
                    frm.DataSources.DataTables.Item("PerRes"),
                    "U_PrpCode", "PrpName",
                    GetResourcePropertyName);
            }
            catch (Exception ex)
            {
              
                // A bare throw rethrows the same exception with its original stack trace, so
                // callers see the failure unchanged.
                throw;
            }
        }          
        public static string GetResourcePropertyName(string propertiesCode)
        {
            // Passes an empty first argument and returns the lookup result as is.
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetResourcePropertyName("", propertiesCode);            
        }    
        /// <summary>
        /// Same pattern as FillResPropname, filling "U_WordName" from "U_WordCode" through
        /// GetResourceWordName.
        /// </summary>
        public static void FillResWordName(Form frm)
        {
            try
            {
                DataTableDbDataSourceTools.FillDynamicValuesForDataTable(
                    frm.DataSources.DataTables.Item("PerRes"),
                    "U_WordCode", "U_WordName",
                    GetResourceWordName);
            }
            catch (Exception)
            {
               
                throw;
            }
        }       
        public static string GetResourceWordName(string wordCode)
        {
            return CylaLia.ProcessForce.API.Tools.ItemUtils.Technology.GetWordName("", wordCode);            
        }               
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {            
            try
            {
                // When the restore helper sets this flag, both the helper step and the resize are
                // skipped.
                if (formRestoreAdjHelper.DisableEventAfterResize)
                    return;
                Form currentForm = itemEvent.CurrentForm;
                formRestoreAdjHelper.OnFormResize(currentForm, ref itemEvent);
                // The resizer runs only for a visible form, after the restore helper has processed
                // the event.
                if (currentForm.Visible)
                {
                    formresizer.Resize(ref currentForm);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
