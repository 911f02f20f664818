/*
 * Handles SAP Business One data events for forms of type "DORBEFEN_OIPhra", creating a bean for
 * that object type through UdoFactoryClass each time. Before add and update, the bean is filled
 * from the form and its own check decides whether the event goes on, with the bean's
 * ErrorDescription as the reason when it does not. Before delete, the bean's CanDelete result can
 * cancel the removal; after load and update, the bean writes its data back to the form. Handlers
 * that use the bean freeze the form and unfreeze it in a finally block, so a thrown error does not
 * leave it frozen.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
       public ItemPhrasesDataEventHandler() { }
        #region On Form Data Add
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form comes from the application's active form, not from
                // businessObjectInfo.FormUID as in OnFormDataUpdateAfter.
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // A new bean with an empty key is built for each event and then filled from
                    // the form's current values before validation.
                    IItemPhrase oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_OIPhra) as IItemPhrase;
                    ((UIUDOBean)oBean).LoadFromForm(oForm);
                    // A false result from LoadToFormBeforeAdd passes false as the bubble flag,
                    // which cancels the add and reports the bean's ErrorDescription.
                    if (!((UIUDOBean)oBean).LoadToFormBeforeAdd(oForm))
                        SetBubbleEvent(false, oBean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    // Any exception while loading or validating also cancels the add, using the
                    // exception message as the reason.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                // Rethrows unchanged, so an error getting the active form reaches the caller
                // instead of cancelling the event.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // After the add, the GroupName user data source is reset to an empty string.
                form.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region On Form Data Update
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    IItemPhrase oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_OIPhra) as IItemPhrase;
                    ((UIUDOBean)oBean).LoadFromForm(oForm);
                    // Same flow as the add check, but LoadToFormBeforeUpdate decides whether the
                    // update proceeds.
                    if (!((UIUDOBean)oBean).LoadToFormBeforeUpdate(oForm))
                        SetBubbleEvent(false, oBean.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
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
                // This handler looks the form up by businessObjectInfo.FormUID rather than taking
                // the active form.
                Form oForm = GetApplication().Forms.Item(businessObjectInfo.FormUID);

                try
                {
                    oForm.Freeze(true);
                    IItemPhrase oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_OIPhra) as IItemPhrase;
                    ((UIUDOBean)oBean).LoadToForm(oForm);

                    try
                    {
                        // Item throws when the "Load" data source is missing; the catch then adds
                        // it as a short number of size 5 and sets "4" again, so later events find
                        // it present.
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        oForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        oForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region On Form Data Delete
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                // The bean is created outside the inner try, so a factory exception here is
                // rethrown rather than cancelling the delete.
                IItemPhrase oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_OIPhra) as IItemPhrase;
                try
                {
                    oForm.Freeze(true);
                    ((UIUDOBean)oBean).LoadFromForm(oForm);

                    // When CanDelete is false, a status bar message is shown for that key and the
                    // delete is cancelled; when true, no bubble flag is set here.
                    if (!oBean.CanDelete())
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, oBean.ErrorDescription);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region On Form Data Load
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form oForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    oForm.Freeze(true);
                    // The loaded record is read from the form into the bean, then the bean writes
                    // back to the form.
                    IItemPhrase oBean = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_UDO_OIPhra) as IItemPhrase;
                    ((UIUDOBean)oBean).LoadFromForm(oForm);
                    ((UIUDOBean)oBean).LoadToForm(oForm);
                }
                catch (Exception ex)
                {
                    // A failure here passes false as the bubble flag with the exception message.
                    SetBubbleEvent(false, ex.Message);
                }
                finally
                {
                    oForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region On Form Should Load
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_OIPhra" are routed to this handler.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
        #endregion
    }
}
