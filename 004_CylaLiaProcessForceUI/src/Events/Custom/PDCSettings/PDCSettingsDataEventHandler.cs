/*
 * Handles data events for the PDC settings form. After a record loads, and before a new one is
 * added, it creates a PDC settings document through the factory and fills it from the form. After
 * load it writes values back to the form. Before add, the result of the object's before-add step
 * decides whether the add goes ahead.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    /// <summary>
    /// Uses the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        public PDCSettingsDataEventHandler()
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
              // If the factory result is not an IPDCSettings, manager is null and the next call
              // throws.
              IPDCSettings manager = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PDCSettings) as IPDCSettings;
                 ((CylaLia.ProcessForce.API.Core.UIUDOBean)manager).LoadFromForm(form, true);
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)manager).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                // A bare throw keeps the original stack trace.
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var manager = UdoFactoryClass.CreateDocument(string.Empty,ObjectTypes.PDCSettings) as IPDCSettings;
                ((CylaLia.ProcessForce.API.Core.UIUDOBean)manager).LoadFromForm(form, true);
                try
                {
                // The boolean returned here becomes the bubble flag, so false stops the add.
                SetBubbleEvent(((CylaLia.ProcessForce.API.Core.UIUDOBean)manager).LoadToFormBeforeAdd(form));
                }
                catch (Exception e)
                {
                // An exception in the before-add step also cancels the add and passes on its
                // message.
                SetBubbleEvent(false,e.Message);
                }


            }
            catch (Exception ex)
            {
                throw;
            }
        }


        /// <summary>
        /// Only events from the DORBEFEN_PDCSettings form type reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
        }
    }



}
