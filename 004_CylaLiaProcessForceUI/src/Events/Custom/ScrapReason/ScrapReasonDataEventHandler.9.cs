  /*
   * Reacts to data events on forms whose FormTypeEx is DORBEFEN_SCReasonCodes. After a successful
   * add it blanks every user data source, and after a load it copies the form into a scrap reasons
   * document object, which then writes back to the form while the form is frozen.
   */
  using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only an exact, case-sensitive match on the extended form type lets the other
            // handlers run.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }
        
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
                {
                    // Runs only when the add succeeded, so a failed add keeps what the user typed;
                    // each user data source from index zero up to Count is set to an empty string.
                    for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                    {
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var openedForm = businessObjectInfo.CurrentForm;

                try
                {
                    // Freezing suppresses redraws while the document object reads and rewrites the
                    // form; the finally block unfreezes even when loading fails.
                    openedForm.Freeze(true);
                    var obj = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        API.Core.ObjectTypes.IScrapReasons) as API.Documents.IScrapReasons;
                    (obj as API.Core.UIUDOBean).LoadFromForm(openedForm);
                    (obj as API.Core.UIUDOBean).LoadToFormAfterLoad(openedForm);
                }
                catch (Exception ex)
                {
                    // Failures are reported through SetBubbleEvent with the exception message
                    // instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    openedForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
