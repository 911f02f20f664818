/*
 * Handles data events for the scrap reason codes form. After a successful add, it blanks every
 * user data source on the form. After a record loads, it creates a scrap reason document through
 * the factory, fills it from the form and then writes it back to the form. The form stays frozen
 * during that load work.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.General;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.UI.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    [EnableEvent(UIConstants.FormTypeID.ScrapReasonCodes)]
    class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Returns true only when the event comes from the scrap reason codes form.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == UIConstants.FormTypeID.ScrapReasonCodes;
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // User data sources are cleared only after a successful add, so a failed add keeps
                // what the user typed.
                if (businessObjectInfo.ActionSuccess)
                {
                    for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                    {
                        businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                    }
                }
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing holds off redraws while values are written, and the finally block
                // unfreezes the form even if loading throws.
                form.Freeze(true);

                IScrapReasons ScrapReason = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.ScrapReasonObject) as IScrapReasons;
                (ScrapReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (ScrapReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (System.Exception e)
            {
                // A load failure is not rethrown; its message is passed on through SetBubbleEvent.
                this.SetBubbleEvent(false, e.Message);
              
            }
            finally
            {
                form.Freeze(false);
            }
        }
    }


}
