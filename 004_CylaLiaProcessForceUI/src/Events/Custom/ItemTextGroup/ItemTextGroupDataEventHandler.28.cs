/*
 * Handles the data events of the item text group form. Before add and update, it reads the form
 * into a new item text group business object and lets that object validate; a failure cancels the
 * event with the object's error text. Before delete, it asks the object whether deletion is
 * allowed. After load and update, it writes object data back into the form. Each handler freezes
 * the form while it works and unfreezes it in a finally block. HandleEvent limits the handler to
 * forms whose extended type is "DORBEFEN_ItemTxtGrp".
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is taken from the active form, not from businessObjectInfo.FormUID, so
                // this relies on the form raising the event being the active one.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup BO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (BO as UIUDOBean).LoadFromForm(form);
                    // A false result from LoadToFormBeforeAdd cancels the add and shows the
                    // object's ErrorDescription. True lets the add continue.
                    if (!(BO as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, BO.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or validating cancels the add and shows its
                    // message, instead of propagating.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen after a failure. An
                    // exception thrown here still reaches the outer catch.
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // The outer catch only rethrows, so failures such as reading the active form reach
                // the caller unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup BO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (BO as UIUDOBean).LoadFromForm(form);
                    if (!(BO as UIUDOBean).LoadToFormBeforeUpdate(form))
                        SetBubbleEvent(false, BO.ErrorDescription);
                    else
                        SetBubbleEvent(true);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID.
                // LoadToForm is called on a fresh object that was not first filled from the form.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    (API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(form);
                    // Sets the "Load" user data source to "4". If reading the item throws, for
                    // example because the source does not exist yet, it is created as a short
                    // number of size 5 and then set.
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
                    // This handler has no inner catch, so any failure above propagates to the
                    // caller after the form is unfrozen.
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;

                // The object is created outside the inner try, so a failure here is rethrown
                // rather than cancelling the delete.
                IItemTextGroup BO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                try
                {
                    form.Freeze(true);
                    (BO as UIUDOBean).LoadFromForm(form);
                    // Only a refusal touches the bubble flag. A permitted delete leaves it as it
                    // was, unlike add and update, which set it to true explicitly.
                    if (!BO.CanDelete())
                        SetBubbleEvent(false, BO.ErrorDescription);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    // The object is filled from the form and then written straight back through
                    // LoadToForm.
                    IItemTextGroup BO = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup) as IItemTextGroup;
                    (BO as UIUDOBean).LoadFromForm(form);
                    (BO as UIUDOBean).LoadToForm(form);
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
            catch (Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is an exact, case-sensitive match. A null FormTypeEx would throw,
                // and the exception is rethrown below.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
