/*
 * Handles data events for the DORBEFEN_SCReasonCodes form. After a successful add, it blanks every
 * user data source so the next entry starts empty. After a record loads, it builds a scrap-reasons
 * UDO, reads the form into it and lets the UDO write its post-load state back, with the form
 * frozen while this runs.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ScrapReason
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_SCReasonCodes")]
    internal class ScrapReasonDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SCReasonCodes";
        }

        /// <summary>
        /// Runs only when the add succeeded, so on failure the entered values stay for correction.
        /// Each user data source, index 0 to Count-1, is set to an empty string.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            if (businessObjectInfo.ActionSuccess)
            {
                for (int i = 0; i < businessObjectInfo.CurrentForm.DataSources.UserDataSources.Count; i++)
                {
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item(i).ValueEx = string.Empty;
                }
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tmpForm = businessObjectInfo.CurrentForm;
            try
            {
                tmpForm.Freeze(true);

                // The UDO is filled from the form first, so LoadToFormAfterLoad works on the
                // values that were just loaded.
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_ScrapReasons) as IScrapReasons;
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tmpForm);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(tmpForm);

            }
            catch (Exception exception)
            {
                // The exception message is passed to the base class with the bubble flag set to
                // false. The finally block still unfreezes the form.
                SetBubbleEvent(false, exception.Message);
            }
            finally
            {
                tmpForm.Freeze(false);
            }
        }
    }
}
