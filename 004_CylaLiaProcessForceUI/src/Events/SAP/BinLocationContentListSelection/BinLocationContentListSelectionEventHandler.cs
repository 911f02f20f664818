/*
 * Handles events for the bin location content list form. On load, it adds a one-character user
 * data source "PF" that records whether FormOpener asked for a hidden selection. On every later
 * activation, it hides the form again while that flag is "Y". FormOpener.HideSelection works as a
 * one-shot shared flag that is cleared here once read.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.BinLocationContentListSelection
{
    /// <summary>
    /// sap event handler for the bin location content list form.
    /// </summary>
    [EnableEvent("1470000169")]
    internal class BinLocationContentListSelectionEventhandler : ApplicationItemEvent
    {

        /// <summary>
        /// after form is loaded.
        /// </summary>

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            // The source must be added before either branch sets Item("PF").
            itemEvent.CurrentForm.DataSources.UserDataSources.Add("PF", BoDataType.dt_SHORT_TEXT, 1);

            if (FormOpener.HideSelection) 
            {
                // Resetting the flag lets the next opening of this form show normally.
                FormOpener.HideSelection = false;
                itemEvent.CurrentForm.Visible = false;
                itemEvent.CurrentForm.DataSources
                        .UserDataSources.Item("PF").Value = "Y";
                DisableBack = true;
            }
            else
            {
                itemEvent.CurrentForm.DataSources.UserDataSources.Item("PF").Value = "N";
            }
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try {
                // Any error while reading "PF" is ignored, so the form's visibility stays
                // unchanged.
                if (itemEvent.CurrentForm.DataSources
                            .UserDataSources.Item("PF").Value == "Y")
                    itemEvent.CurrentForm.Visible = false;
            } catch { }
        }

        /// <summary>
        /// hanlde event.
        /// </summary>
        /// <param name="itemEvent">form event</param>
        /// <returns>true to pass event | false do not pass</returns>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // This numeric form type matches the id given in the EnableEvent attribute.
            return itemEvent.FormType == 1470000169;
        }
    }
}
