/*
 * Handles SAP Business One form data events for forms of type DORBEFEN_ItemTxtGrp, building a new
 * item text group document from the factory for each event. Before add and update, the form's
 * values are read into the document, which then decides whether the operation may continue; on
 * failure the event is cancelled with the document's error or the exception message. Before
 * delete, the document's CanDelete result decides. After load and after update, the document
 * writes its state back into the form. Each handler that does work freezes the form and unfreezes
 * it in finally.
 */
using CylaLia.Core.UI.Events;

using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;
using CylaLia.ProcessForce.UI.ExceptionHandling;
using CylaLia.Core.UI.Helpers;
using CylaLia.Core.UI.ExceptionHandler;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.Helpers;
using PostSharp.Patterns.Model;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// The form type string here matches the one HandleEvent compares against, so change both
    /// together.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// The data comes from the application's active form, not from a form looked up by
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                // LoadFromForm must run before LoadToFormBeforeAdd so the check sees the form's
                // current values.
                IItemTextGroup dc = Factory.CreateDocument(string.Empty, ObjectTypes.ntItemTextGroup) as IItemTextGroup;
                (dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // A false result cancels the add and shows the document's ErrorDescription; true
                // lets the add go ahead.
                if (!(dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, dc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                // Any exception during loading or checking also cancels the add, showing the
                // exception message.
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen after an exception.
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Same flow as the add handler, with LoadToFormBeforeUpdate deciding whether the update
        /// continues.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup dc = Factory.CreateDocument(string.Empty, ObjectTypes.ntItemTextGroup) as IItemTextGroup;
                (dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!(dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(form))
                    base.SetBubbleEvent(false, dc.ErrorDescription);
                else
                    SetBubbleEvent(true);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike the before handlers, the form is found by businessObjectInfo.FormUID.
            Form form = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
            try
            {
                // With no catch here, an exception from LoadToForm or the data source is passed on
                // to the caller after the form is unfrozen.
                form.Freeze(true);
                (Factory.CreateDocument(string.Empty, ObjectTypes.ntItemTextGroup) as IItemTextGroup as

          CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // If setting the "Load" user data source fails, the catch adds it as a short
                // number with length 5 and sets the same value.
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "4";
                }
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The document is created before the try, so an exception from the factory is not turned
        /// into a cancelled event.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
            IItemTextGroup dc = Factory.CreateDocument(string.Empty, ObjectTypes.ntItemTextGroup) as IItemTextGroup;
            try
            {
                form.Freeze(true);
                (dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                // The delete is cancelled only when CanDelete returns false; otherwise the bubble
                // state is not touched.
                if (!dc.CanDelete())
                    base.SetBubbleEvent(false, dc.ErrorDescription);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Copies the displayed record into the document and then writes the document back into the
        /// form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = ConnectionHolder.Application.Forms.ActiveForm;
            try
            {
                form.Freeze(true);
                IItemTextGroup dc = Factory.CreateDocument(string.Empty, ObjectTypes.ntItemTextGroup) as IItemTextGroup;
                (dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (dc as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
            }
            catch (Exception ex)
            {
                base.SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_ItemTxtGrp are handled; every other form type is skipped.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
