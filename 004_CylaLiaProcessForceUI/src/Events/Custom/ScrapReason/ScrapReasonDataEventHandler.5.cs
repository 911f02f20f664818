/*
 * Handles data events for forms of type DORBEFEN_SCReasonCodes. HandleEvent filters events by form
 * type. After a successful add, the form's user data sources are cleared. After a load, the form
 * is frozen while a scrap-reasons document is filled from it and written back.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var handleEvent = false;

            try
            {
                // Only an exact FormTypeEx match is handled; any other form type returns false.
                handleEvent = businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
            }
            catch
            {
                throw;
            }


            return handleEvent;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A failed add leaves the user data sources as they were.
                if (businessObjectInfo.ActionSuccess)
                {
                    // Clears every user data source by index; if there are none, the loop does
                    // nothing.
                    for (var i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                    {
                        businessObjectInfo.CurrentForm .DataSources .UserDataSources .Item (i ).ValueEx =  string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Stops redrawing while the form is read and rewritten; the finally block
                    // unfreezes it even if loading throws.
                    form.Freeze(true);
                    // The document starts empty, is filled from the form's current data, and
                    // LoadToFormAfterLoad then writes its state back. Both casts use as, so a
                    // factory result of another type becomes null, throws, and is reported below.
                    var scrapReasons = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.ScrapReasons) as IScrapReasons;
                    (scrapReasons as API.Core.UIUDOBean).LoadFromForm(form);
                    (scrapReasons as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (Exception ex)
                {
                    // Load errors are not rethrown; their message goes to SetBubbleEvent with
                    // false.
                    SetBubbleEvent(false,ex.Message );
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
