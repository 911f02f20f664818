/*
 * Validates and synchronises data for SAP Business One forms of type DORBEFEN_ItemGrpGrp through
 * an ItemGroupGroup document object. Each handler with a body, apart from HandleEvent, freezes the
 * form, asks the factory for a new document, and moves data between that document and the form.
 * The before-add, before-update and before-delete handlers can veto the operation by passing false
 * and a message to SetBubbleEvent. The after-update and after-load handlers write document data
 * back into the form. No state is kept between events; each call builds its own document.
 */
using System;

#region
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Connection.BusinessLogic;
using CylaLia.ProcessForce.API.Documents.ItemGroupGroup;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Query;
using PostSharp.Patterns.Diagnostics;
#endregion
namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroupGroup
{
    [LogTrace]
    [EnableEvent("DORBEFEN_ItemGrpGrp")]
    class ItemGroupGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupGroupDataEventHandler()
            : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the active form, not from businessObjectInfo.FormUID, so
                // this relies on the event's form being the one in focus.
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    // The finally block unfreezes the form on every path, so an exception cannot
                    // leave it frozen.
                    form.Freeze(true);
                    // If the factory result is not an IItemGroupGroup, doc is null, and the next
                    // call throws a NullReferenceException that the catch below turns into a veto.
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    // The form content is read into the document first, so LoadToFormBeforeAdd
                    // works on current form values. A false result rejects the add with the
                    // document's ErrorDescription.
                    if (!((UIUDOBean)doc).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure vetoes the add instead of propagating, and the exception message
                    // is shown as the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Only failures outside the inner try, such as looking up the active form, reach
                // here. They are rethrown with their stack trace intact.
                throw;
            }
        }
        /// <summary>
        /// Nothing happens after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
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
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    // This mirrors the add path, with LoadToFormBeforeUpdate deciding whether the
                    // update proceeds.
                    if (!((UIUDOBean)doc).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, doc.ErrorDescription);
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one resolves the form by the event's FormUID.
                var form = base.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {

                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)doc).LoadToForm(form);
                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet. The
                        // catch then creates it as a short number of size 5 and sets the same
                        // value.
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        form.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    // There is no catch here, so an exception propagates to the caller once the
                    // form is unfrozen.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure skips the
                // veto and is rethrown.
                var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                try
                {

                    form.Freeze(true);
                    ((UIUDOBean)doc).LoadFromForm(form);
                    // Success leaves the bubble flag unchanged. Only a false result from CanDelete
                    // blocks the delete.
                    if (!((IUDOBean)doc).CanDelete())
                        SetBubbleEvent(false, ((IUDOBean)doc).ErrorDescription);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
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
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {

                    form.Freeze(true);
                    var doc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemGroupGroup) as IItemGroupGroup;
                    ((UIUDOBean)doc).LoadFromForm(form);
                    ((UIUDOBean)doc).LoadToForm(form);
                }
                catch (Exception ex)
                {
                    // A failure while loading is reported through SetBubbleEvent, not thrown.
                    SetBubbleEvent(false, ex.Message);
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
        /// <summary>
        /// Only forms of type DORBEFEN_ItemGrpGrp are handled; the comparison is exact and
        /// case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemGrpGrp");
        }
    }
}
