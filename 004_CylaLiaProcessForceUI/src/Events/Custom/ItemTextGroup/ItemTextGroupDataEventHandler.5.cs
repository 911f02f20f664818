/*
 * Checks and syncs the item text group user-defined object around SAP Business One form data
 * events for a single form type. Before an add or update, it builds a fresh item text group
 * document through the factory, reads the form into it, and lets the document's before-add or
 * before-update write-back decide whether the event goes ahead. Before a delete, it asks the
 * document whether deletion is allowed. After an update or a load, it writes document state back
 * to the form. Each handler freezes the form while it works and unfreezes it in a finally block.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.Connection;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    /// <summary>
    /// The registered form type is the same string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        { }

        /// <summary>
        /// The form is taken from the application's active form, not from the event's FormUID.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form mForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraw while the bean reads and writes fields, and the
                    // finally block unfreezes the form even when loading throws.
                    mForm.Freeze(true);

                    IItemTextGroup ItemTextGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_ItemTextGroup) as IItemTextGroup;
                    (ItemTextGroup as UIUDOBean).LoadFromForm(mForm);
                    // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                    // ErrorDescription is shown as the message.
                    if (!(ItemTextGroup as UIUDOBean).LoadToFormBeforeAdd(mForm))
                    {
                        SetBubbleEvent(false, ItemTextGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    // Any exception from the factory or the bean cancels the add with the
                    // exception text instead of propagating.
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    mForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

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

        /// <summary>
        /// This follows the same path as the before-add handler but validates through
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form mForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    mForm.Freeze(true);

                    IItemTextGroup ItemTextGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_ItemTextGroup) as IItemTextGroup;
                    (ItemTextGroup as UIUDOBean).LoadFromForm(mForm);
                    if (!(ItemTextGroup as UIUDOBean).LoadToFormBeforeUpdate(mForm))
                    {
                        SetBubbleEvent(false, ItemTextGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    mForm.Freeze(false);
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
                // Here the form is looked up by the event's FormUID, and there is no inner catch,
                // so failures propagate through the outer rethrow instead of cancelling the event.
                Form mForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    mForm.Freeze(true);

                    (Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_ItemTextGroup) as IItemTextGroup as UIUDOBean).LoadToForm(mForm);

                    try
                    {
                        // Item throws when the "Load" user data source does not exist yet, so the
                        // catch adds it as a short number of size 5 and then sets the same value.
                        mForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        mForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        mForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    mForm.Freeze(false);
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
                Form mForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try, so a factory failure here is not
                // turned into a cancelled event but reaches the outer rethrow.
                IItemTextGroup ItemTextGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_ItemTextGroup) as IItemTextGroup;
                try
                {
                    mForm.Freeze(true);

                    (ItemTextGroup as UIUDOBean).LoadFromForm(mForm);
                    // Only a refused deletion calls SetBubbleEvent, and no call is made when
                    // CanDelete returns true.
                    if (!ItemTextGroup.CanDelete())
                    {
                        SetBubbleEvent(false, ItemTextGroup.ErrorDescription);
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    mForm.Freeze(false);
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
                Form mForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    mForm.Freeze(true);

                    // The document is filled from the loaded form values and written straight back
                    // within one freeze.
                    IItemTextGroup ItemTextGroup = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.bo_ItemTextGroup) as IItemTextGroup;
                    (ItemTextGroup as UIUDOBean).LoadFromForm(mForm);
                    (ItemTextGroup as UIUDOBean).LoadToForm(mForm);
                }
                catch (Exception e)
                {
                    // Even in this after-load handler, a failure is reported through
                    // SetBubbleEvent(false, ...).
                    SetBubbleEvent(false, e.Message);
                }
                finally
                {
                    mForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// string.Equals here is ordinal and case-sensitive, and a null FormTypeEx throws, which
        /// the catch rethrows.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                // Only events from forms of type "DORBEFEN_ItemTxtGrp" are handled; this matches the
                // EnableEvent registration above.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemTxtGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
