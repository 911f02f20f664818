/*
 * Handles business-object data events for forms whose FormTypeEx is "DORBEFEN_OlProd", since
 * HandleEvent returns true only for that form type. After a record loads, a new orderless
 * production document object is created through the factory, filled from the form and written back
 * to the same form while the form is frozen. Before an update, the event is stopped with a
 * translated message, so a loaded document of this type can't be updated through the form.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UserForm;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.Core.UI.Attributes;
using CYLALIA.Lib.ErrorManager.UI;
using SAPCommon.Wrappers;
using CylaLia.Core.Application;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Service;
using CylaLia.ProcessForce.Application;
using System.Windows.Forms;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.UI.Forms;
using System.Data.SqlClient;
using CylaLia.Core;
using CylaLia.Core.UI;
using CylaLia.Core.DI;
using CylaLia.ProcessForce.API.Documents.OrderlessProductionDocument;
using CylaLia.Core.Wrappers;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.OrderlessProductionDocument
{
    [EnableEvent("DORBEFEN_OlProd")]
    internal class OrderlessProductionDocumentDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while its fields are rewritten; the
                    // finally block unfreezes it even when creating or loading the document
                    // throws.
                    form.Freeze(true);
                    API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument OrderlessProductionDocument = API.Core.Factory.UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.otOrderlessProductionDocument) as API.Documents.OrderlessProductionDocument.IOrderlessProductionDocument;
                    // Clean is called first, then the object reads the loaded form and writes its
                    // state back to that same form, in this order.
                    OrderlessProductionDocument.Clean();
                    (OrderlessProductionDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                    (OrderlessProductionDocument as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Passing false cancels the update and shows the message found under this
                // translation key, so every update attempt on this form type is refused.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_CannotUpdateDocument"));
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive match, so a form type that differs only
            // in letter case is not handled.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OlProd");
        }
    }
}
