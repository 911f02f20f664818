/*
 * Handles data events for item classification forms by copying form contents into a freshly
 * created item classification object and writing results back. Before an add or update, the
 * object's LoadToFormBeforeAdd or LoadToFormBeforeUpdate result decides whether the operation goes
 * ahead; a false result or an exception cancels it through SetBubbleEvent with an error text.
 * Before a delete, the delete is cancelled when the object's CanDelete returns false. After a load
 * or update, the form is refilled from the object. Every handler freezes the form while it works
 * and unfreezes it in a finally block.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemClassification;
using SAPbobsCOM;
using SAPbouiCOM;
using Form = SAPbouiCOM.Form;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemClassification
{
    /// <summary>
    /// Registers this handler for the "DORBEFEN_ItemClass" object.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemClass")]
    internal class ItemClassificationDataEventHandler : ApplicationDataEvent
    {
        public ItemClassificationDataEventHandler()
        {
        }

        /// <summary>
        /// The add is cancelled on a false result, carrying the object's ErrorDescription, or on
        /// any exception, carrying its message; otherwise SetBubbleEvent(true) lets it proceed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Getting the active form happens outside the inner try, so a failure there is
            // rethrown by the outer catch rather than cancelling the event.
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Paired with Freeze(false) in the finally block, so the form is unfrozen even
                    // when loading or checking throws.
                    form.Freeze(true);

                    // A new object with an empty key is created for each event, so nothing carries
                    // over between events.
                    IItemClassification bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification_ObType) as IItemClassification;
                    (bean as UIUDOBean).LoadFromForm(form);

                    if (!(bean as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);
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
            catch
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Clears the "GroupName" user data source after an add; if Item fails, the
                // exception is rethrown to the caller.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch { throw; }
        }

        /// <summary>
        /// Follows the same steps as the before-add handler, using LoadToFormBeforeUpdate for the
        /// decision.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemClassification bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification_ObType) as IItemClassification;
                    (bean as UIUDOBean).LoadFromForm(form);

                    if (!(bean as UIUDOBean).LoadToFormBeforeUpdate(form))
                    {
                        SetBubbleEvent(false, bean.ErrorDescription);
                    }
                    else
                        SetBubbleEvent(true);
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
            catch
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by businessObjectInfo.FormUID
                // instead of taking the active form.
                Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                // There is no catch here, so an exception goes up through the rethrow rather than
                // calling SetBubbleEvent.
                try
                {
                    form.Freeze(true);
                    // Only LoadToForm is called, with no LoadFromForm first, so the form is filled
                    // from the newly created object as it stands.
                    IItemClassification condition = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification_ObType) as IItemClassification;
                    (condition as UIUDOBean).LoadToForm(form); try
                    {
                        // Sets "Load" to "4"; if Item fails because the source is missing, the
                        // catch adds it as a short number of size 5 and sets the value again.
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

                // Created before the inner try, so a failure here escapes the handler instead of
                // cancelling the delete.
                IItemClassification bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification_ObType) as IItemClassification;
                try
                {
                    form.Freeze(true);
                    (bean as UIUDOBean).LoadFromForm(form);
                    // When CanDelete is false, the status bar shows the message for that key and
                    // the delete is cancelled; when it is true, no SetBubbleEvent call is made.
                    if (!bean.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, bean.ErrorDescription);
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
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Round-trips the form through the object with LoadFromForm and then LoadToForm; an
        /// exception calls SetBubbleEvent(false) with its message.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);
                    IItemClassification bean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ItemClassification_ObType) as IItemClassification;
                    (bean as UIUDOBean).LoadFromForm(form);
                    (bean as UIUDOBean).LoadToForm(form);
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
            catch
            {
                throw;
            }
        }

        /// <summary>
        /// Equals makes the match case-sensitive, and a null FormTypeEx would throw and be
        /// rethrown.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose type is "DORBEFEN_ItemClass" are handled. Every other form type is
                // ignored.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_ItemClass") ? true : false;
            }
            catch
            {
                throw;
            }
        }
    }
}
