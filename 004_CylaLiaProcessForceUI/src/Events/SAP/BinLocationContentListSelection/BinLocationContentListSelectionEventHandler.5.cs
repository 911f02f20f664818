/*
 * Hides SAP form type 1470000169 when a shared flag asks for it. On form load it adds a
 * one-character user data source "PF". If FormOpener.HideSelection is set, it clears that flag,
 * hides the form, sets DisableBack and stores "Y"; otherwise it stores "N". Before each activation
 * a stored "Y" hides the form again, so load must run before activate.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    [EnableEvent("1470000169")]
    class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // The flag is kept in the form's own data source, so it is still there after the
                // shared static flag is cleared.
                itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", SAPbouiCOM.BoDataType.dt_SHORT_TEXT, 1);
                if (API.UI.FormOpener.HideSelection)
                {
                    // Reset at once so that only this one opening is hidden.
                    CylaLia.ProcessForce.API.UI.FormOpener.HideSelection = false;
                    itemEvent.CurrentForm.Visible = false;//Podczas załadowania formatki, wyłączamy jej widoczność na ekranie
                    DisableBack = true;

                    itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "Y"; //Ustawiamy flagę, żeby podczas activate b4 wiedziec czy jej nie włączać
                    return;
                }
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";

            }
            catch (Exception)
            {
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Activation would show the form again, so it is hidden before each activation.
                if (itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value == "Y")
                {
                    itemEvent.CurrentForm.Visible = false;//Po otworzeniu, wyłączamy jej widoczność na ekranie
                }
            }
            catch (Exception)
            {
            }
        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            try
            {
                // Limits this handler to the same form type named in the attribute.
                return itemEvent.FormType == 1470000169;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
