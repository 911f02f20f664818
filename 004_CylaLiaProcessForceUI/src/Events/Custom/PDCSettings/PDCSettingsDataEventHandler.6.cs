/*
 * Handles data events of the DORBEFEN_PDCSettings form by passing the form's contents through a
 * PDCSettings business object. Each handler gets a fresh object from the factory and fills it from
 * the form with LoadFromForm. The object then writes back to the form, either after a load or
 * before an add. Before an add, its boolean result decides whether the event bubbles on.
 * HandleEvent limits the handlers to forms of that type, and no state is kept between events.
 */
using System;
using CylaLia.ProcessForce.API.Documents.Shifts;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// After document is loaded
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form SAP_Form = businessObjectInfo.CurrentForm;
            // The object starts empty and holds only what LoadFromForm copies from the current
            // form.
            IPDCSettings obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                                                                                     ObjectTypes.PDCSettings) as IPDCSettings;

            (obj as UIUDOBean).LoadFromForm(SAP_Form, true);
            (obj as UIUDOBean).LoadToFormAfterLoad(SAP_Form);
        }

        /// <summary>
        /// Before document will be add to DB
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form SAP_Form = businessObjectInfo.CurrentForm;
                IPDCSettings obj = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty,
                                                                                         ObjectTypes.PDCSettings) as IPDCSettings;
                (obj as UIUDOBean).LoadFromForm(SAP_Form, true);
                try
                {
                    // A false result from LoadToFormBeforeAdd is passed to SetBubbleEvent, so the
                    // object's own checks can stop the add.
                    SetBubbleEvent((obj as UIUDOBean).LoadToFormBeforeAdd(SAP_Form));
                }
                catch (Exception ex)
                {
                    // An exception becomes a false bubble result carrying its message instead of
                    // leaving the handler.
                    SetBubbleEvent(false, ex.Message);
                }


            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Open Form with event filter
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        /// <returns></returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive match on the form type.
            return ((businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings"));
        }

    }
}
