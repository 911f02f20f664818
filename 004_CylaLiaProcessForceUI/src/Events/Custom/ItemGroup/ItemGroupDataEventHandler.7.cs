/*
 * Validates and syncs SAP Business One form data for the form type "DORBEFEN_OIGroup" around add,
 * update, delete and load events. Each handler takes the application's active form, builds a fresh
 * item group bean from the UDO factory, fills it from the form, and lets the bean decide or write
 * back. Before-events veto the operation through SetBubbleEvent with the bean's error text or the
 * exception message. Forms are frozen during bean work and always unfrozen in a finally block. No
 * state is kept between events; every call starts with a new bean.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemGroup
{
    /// <summary>
    /// The attribute name matches the form type that HandleEvent checks.
    /// </summary>
    [EnableEvent("DORBEFEN_OIGroup")]
    internal class ItemGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before an add is committed; a false bubble result cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Fetched outside the inner try, so a failure here skips the veto path and
                // propagates to the caller unchanged.
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing pauses redraw while the bean reads and writes fields; the finally
                    // block unfreezes even after an exception.
                    form.Freeze(true);
                    // The cast uses "as", so a factory result that is not IItemGroup leaves
                    // itemGroup null; the next line then throws, the inner catch vetoes the add
                    // with that exception's message.
                    CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup itemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OIG) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;
                    (itemGroup as UIUDOBean).LoadFromForm(form, true);

                    // The bean reads the form, including the flag passed as true, then checks or
                    // adjusts it; false means the add is rejected with the bean's
                    // ErrorDescription.
                    if (!(itemGroup as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a successful add and does no validation.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Empties the form's GroupName user data source; the businessObjectInfo argument
                // is not read.
                form.DataSources.UserDataSources.Item("GroupName").Value="";
                

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same flow as the add check, but the bean's update-specific method decides whether the
        /// update goes ahead.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup itemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OIG) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;
                    (itemGroup as UIUDOBean).LoadFromForm(form, true);
                    if (!(itemGroup as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Nothing happens after an update; any exception would just be rethrown.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Vetoes a delete when the bean reports the item group cannot be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // Created before the inner try, so a factory exception propagates instead of
                // vetoing the delete.
                CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup itemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OIG) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;
                try
                {
                    // LoadFromForm is called here without the true flag that the add and update
                    // paths pass.
                    form.Freeze(true);
                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    if (!itemGroup.CanDelete())
                    {
                        // The status bar shows this message key, then the delete is vetoed with
                        // the bean's ErrorDescription; when CanDelete returns true, no bubble
                        // result is set here.
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, itemGroup.ErrorDescription);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the bean reads the form and then writes its after-load values back
        /// into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup itemGroup = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.OIG) as CylaLia.ProcessForce.API.Documents.ItemGroup.IItemGroup;

                    (itemGroup as UIUDOBean).LoadFromForm(form);
                    (itemGroup as UIUDOBean).LoadToFormAfterLoad(form);
                }
                catch (System.Exception ex)
                {
                    // A load has already happened, so this only reports the exception message
                    // through the bubble result.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

      

        /// <summary>
        /// Only events from forms whose FormTypeEx is exactly "DORBEFEN_OIGroup" reach this handler;
        /// the comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIGroup");
        }
    }
}
