/*
 * Handles SAP Business One data events for forms of type DORBEFEN_PDCSettings, and HandleEvent
 * limits handling to that form type. After a load, it creates a PDCSettings document, reads the
 * form into it and lets the document update the form. Before an add, the same read happens, and
 * the document's before-add check decides whether the add goes ahead.
 */
using System;

using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PDCSettings;
using CylaLia.ProcessForce.API.Core.Factory;

using SAPbouiCOM;

using CylaLia.Core;
using CylaLia.Core.Connection;

using CylaLia.Core.UI.Attributes;

using CylaLia.Core.Service;
using CylaLia.Core.DI.Database;

using CylaLia.Core.DI.Database.UserTables;

using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.Application.Service;

using System.Runtime.CompilerServices;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.Custom.PDCSettings
{
    [EnableEvent("DORBEFEN_PDCSettings")]
    class PDCSettingsDataEventHandler : ApplicationDataEvent
    {
        public PDCSettingsDataEventHandler()
        {
        }


        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                // Each event builds a fresh document, so nothing carries over between events; the
                // form's contents must be read into it before it writes anything back.
                IPDCSettings udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                IPDCSettings udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PDCSettings) as IPDCSettings;
                (udo as UIUDOBean).LoadFromForm(form, true);
                try
                {
                    // The returned flag becomes the bubble result, so false stops the add from
                    // reaching the database.
                    SetBubbleEvent((udo as UIUDOBean).LoadToFormBeforeAdd(form));
                }
                catch (Exception ex)
                {
                    // An exception thrown by the check also cancels the add and passes the
                    // exception's message along instead of letting it escape.
                    SetBubbleEvent(false, ex.Message);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override Boolean HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The string == comparison is exact and case-sensitive, so any other form type is
                // ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PDCSettings";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
