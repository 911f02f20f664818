/*
 * Validates and syncs item text group records on one SAP Business One form during its add, update,
 * delete and load data events. Each handler makes a fresh item text group object through
 * UdoFactoryClass, copies the form's values into it or writes its values back, and freezes the
 * form while doing so. The before-add, before-update and before-delete handlers report the
 * object's verdict through SetBubbleEvent, passing false with the object's error text or an
 * exception message when a check fails. HandleEvent limits these handlers to forms whose
 * FormTypeEx matches the same string given to EnableEvent.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    [Trace(AttributeExclude = false)]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the active form rather than businessObjectInfo.FormUID, so
                // the form being saved is assumed to be the one in focus.
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing suppresses redraws while values move between form and object; the
                    // finally block unfreezes even when loading or validation throws, so the form
                    // is never left frozen.
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.it_ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(form);
                    // The object is filled from the form first, so this check sees the values the
                    // user entered; a false result carries its reason in ErrorDescription.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception exception)
                {
                    // Any exception from the factory, the loads or the check is turned into a
                    // false bubble result with its message instead of escaping the handler.
                    SetBubbleEvent(false, exception.Message);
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

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.it_ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(form);
                    // Same sequence as the add path, but validated with the update-specific check.
                    if (!(itemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one looks the form up by
                // businessObjectInfo.FormUID instead of taking the active form.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.it_ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadToForm(form);
                    // Item throws when the "Load" user data source does not exist yet; the catch
                    // then creates it as a short number of size 5 and sets the same value, so
                    // either path ends with "Load" set to "4".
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
            catch
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The object is created outside the inner try, so a failure here is not turned
                // into a bubble result by the catch below.
                IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.it_ItemTextGroup) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (itemTextGroup as UIUDOBean).LoadFromForm(form);
                    // Only a failed CanDelete sets the bubble result; when deletion is allowed,
                    // the flag is left as it was.
                    if (!itemTextGroup.CanDelete())
                    {
                        SetBubbleEvent(false, itemTextGroup.ErrorDescription);
                    }
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // Reading from the form and then writing back makes the object apply its own
                    // handling to the freshly loaded values before they are shown.
                    IItemTextGroup itemTextGroup = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.it_ItemTextGroup) as IItemTextGroup;
                    (itemTextGroup as UIUDOBean).LoadFromForm(form);
                    (itemTextGroup as UIUDOBean).LoadToForm(form);
                }
                catch (System.Exception exception)
                {
                    SetBubbleEvent(false, exception.Message);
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

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // string.Equals is an ordinal, case-sensitive comparison, so only an exact match of
            // the form type enables the handlers above.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
        }
    }
}
