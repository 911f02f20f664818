/*
 * Handles the add, update, delete and load data events for forms whose type is
 * DORBEFEN_ItemTxtGrp, after HandleEvent confirms the match. Each handler freezes the form, makes
 * a new item text group document from the factory, and moves data between that document and the
 * form. Before add, update and delete, the document checks the form data, and any failure is sent
 * back through SetBubbleEvent with false and a message. Each handler unfreezes the form in a
 * finally block, so it is not left frozen after an exception.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemTextGroup;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemTextGroup
{
    [EnableEvent("DORBEFEN_ItemTxtGrp")]
    internal class ItemTextGroupDataEventHandler : ApplicationDataEvent
    {
        public ItemTextGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into a new document, then lets LoadToFormBeforeAdd decide whether the add
        /// goes ahead.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = (IItemTextGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup);
                    ((UIUDOBean)itemTextGroup).LoadFromForm(form);
                    // A false result sends the document's ErrorDescription with false; true is
                    // sent only when the check passes.
                    if (!((UIUDOBean)itemTextGroup).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent((false), itemTextGroup.ErrorDescription);
                    }
                    else
                    {
                        SetBubbleEvent(true);
                    }
                }
                catch (Exception ex)
                {
                    // An exception raised while loading or checking is reported as false with its
                    // message, not rethrown.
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
        /// The body is empty, so nothing happens after an add.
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

        /// <summary>
        /// Same steps as the add check, but with the update check LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = (IItemTextGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup);
                    ((UIUDOBean)itemTextGroup).LoadFromForm(form);
                    if (!((UIUDOBean)itemTextGroup).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent((false), itemTextGroup.ErrorDescription);
                    }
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

        /// <summary>
        /// Gets the form from the event's FormUID rather than the active form, then reloads it from
        /// a new, unfilled document.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)(IItemTextGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup)).LoadToForm(form);

                    // Item throws if the form has no "Load" user data source, so the catch first
                    // adds it as a short number of length 5 and then sets it to "4".
                    try
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch (Exception)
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
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads the form into the document and asks CanDelete whether it may be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory failure skips
                // SetBubbleEvent and reaches the outer rethrow.
                IItemTextGroup itemTextGroup = (IItemTextGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup);
                try
                {
                    form.Freeze(true);
                    ((UIUDOBean)itemTextGroup).LoadFromForm(form);
                    // Unlike the add and update checks, a passing check makes no
                    // SetBubbleEvent(true) call.
                    if (!((IUDOBean)itemTextGroup).CanDelete())
                    {
                        SetBubbleEvent((false), itemTextGroup.ErrorDescription);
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

        /// <summary>
        /// After a record loads, the form data goes through the document and back, so the document
        /// can reshape what is shown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemTextGroup itemTextGroup = (IItemTextGroup)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemTextGroup);
                    ((UIUDOBean)itemTextGroup).LoadFromForm(form);
                    ((UIUDOBean)itemTextGroup).LoadToForm(form);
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

        /// <summary>
        /// Uses an exact, case-sensitive match on FormTypeEx, so other form types are passed over
        /// by this handler.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx.Equals(@"DORBEFEN_ItemTxtGrp");
        }
    }
}
