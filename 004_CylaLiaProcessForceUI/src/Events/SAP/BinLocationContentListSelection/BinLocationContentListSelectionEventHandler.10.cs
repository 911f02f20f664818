/*
 * Keeps this form hidden when a caller has requested it through the shared
 * FormOpener.HideSelection flag. On load the flag is consumed, and the decision is stored on the
 * form itself in a one-character user data source. Each later activation then re-hides that same
 * form without needing the static flag.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArguments;

using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.Models;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    [Log(AttributePriority = 3)]
    internal class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The data source has to exist before either branch writes to it. Activation also
                // reads it later.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                if (FormOpener.HideSelection)
                {
                    // The flag is reset at once so the request applies only to this one load, and
                    // the next opened form shows normally.
                    FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y";
                    DisableBack = true;
                }
                else
                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                try
                {
                    // If reading the marker fails, the error is swallowed and activation goes on
                    // with the form left as it is.
                    if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                        itemEvent.CurrentForm.Visible=false;
                }
                catch
                {
                }
            }
           

            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool  HandleEvent(ref PItemEvent itemEvent)
        { 
            try
            { 
                // Filters by the numeric form type, which matches the string given to EnableEvent.
                return itemEvent.FormType == 1470000169;
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
