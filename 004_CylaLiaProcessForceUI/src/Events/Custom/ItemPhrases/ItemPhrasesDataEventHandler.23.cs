/*
 * Handles the add, update, delete and load data events of item phrase forms by moving values
 * between the form and an item phrase document created through the UDO factory. The before-add,
 * before-update and before-delete handlers load the document from the active form and call
 * SetBubbleEvent(false, message) to cancel the action when a check fails or an exception is
 * caught. The after-handlers write values back into the form or reset fields on it. Most handlers
 * freeze the form while working and unfreeze it in a finally block. HandleEvent limits processing
 * to forms of type DORBEFEN_OIPhra.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DataBridge;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemPhrase;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPhrases
{
    [EnableEvent("DORBEFEN_OIPhra")]
    internal class ItemPhrasesDataEventHandler : ApplicationDataEvent
    {
        public ItemPhrasesDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Fills a new item phrase from the active form, then lets LoadToFormBeforeAdd decide:
        /// false cancels the add with the document's ErrorDescription, true lets it proceed. Any
        /// exception inside the inner try also cancels, using the exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form _applicationForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing pauses form redraws while values move. The finally block unfreezes
                    // the form even after an exception, so the form is not left frozen.
                    _applicationForm.Freeze(true);
                    // The factory result is cast with "as", so a different type gives null. The
                    // next call on it then throws, and the catch turns that into a cancelled add.
                    IItemPhrase lItemPhrase = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemPhrase) as IItemPhrase;
                    (lItemPhrase as UIUDOBean).LoadFromForm(_applicationForm);
                    if (!(lItemPhrase as UIUDOBean).LoadToFormBeforeAdd(_applicationForm))
                        SetBubbleEvent(false, lItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exp)
                {
                    SetBubbleEvent(false, exp.Message);
                }
                finally
                {
                    _applicationForm.Freeze(false);
                }
            }
            catch (Exception exp)
            {
                // Only failures outside the inner try reach this rethrow, such as reading
                // ActiveForm or unfreezing the form.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Runs after a successful add and blanks the GroupName user data source on the
                // active form. If that data source is missing, the exception is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Follows the same steps as the before-add handler, but validates with
        /// LoadToFormBeforeUpdate.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form _applicationForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    _applicationForm.Freeze(true);
                    IItemPhrase lItemPhrase = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemPhrase) as IItemPhrase;
                    (lItemPhrase as UIUDOBean).LoadFromForm(_applicationForm);
                    if (!(lItemPhrase as UIUDOBean).LoadToFormBeforeUpdate(_applicationForm))
                        SetBubbleEvent(false, lItemPhrase.ErrorDescription);
                    else
                        SetBubbleEvent(true);
                }
                catch (Exception exp)
                {
                    SetBubbleEvent(false, exp.Message);
                }
                finally
                {
                    _applicationForm.Freeze(false);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the other handlers, this one finds the form by the event's FormUID
                // instead of taking the active form.
                SAPbouiCOM.Form _applicationForm = this.GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    // The document written into the form here is freshly created and is not first
                    // loaded from the form.
                    _applicationForm.Freeze(true);
                    (Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemPhrase) as IItemPhrase as UIUDOBean).LoadToForm(_applicationForm);
                    try
                    {
                        // If setting "Load" fails, for example because the data source does not
                        // exist yet, the catch adds it as a short number of size 5 and sets it
                        // again.
                        _applicationForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                    catch
                    {
                        _applicationForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        _applicationForm.DataSources.UserDataSources.Item("Load").Value = "4";
                    }
                }
                finally
                {
                    _applicationForm.Freeze(false);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }


        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form _applicationForm = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created before the inner try. A factory exception therefore
                // reaches the outer rethrow instead of cancelling the delete.
                IItemPhrase lItemPhrase = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemPhrase) as IItemPhrase;
                try
                {
                    _applicationForm.Freeze(true);
                    (lItemPhrase as UIUDOBean).LoadFromForm(_applicationForm);

                    // The delete is cancelled only when CanDelete returns false, after a status
                    // bar message is shown by its key. Otherwise SetBubbleEvent is not called
                    // here.
                    if ((lItemPhrase as IItemPhrase).CanDelete() == false)
                    {
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false, lItemPhrase.ErrorDescription);
                    }
                }
                catch (Exception exp)
                {
                    SetBubbleEvent(false, exp.Message);
                }
                finally
                {
                    _applicationForm.Freeze(false);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// Reads the loaded form into a document and writes it straight back. An exception sets the
        /// bubble event to false.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form _applicationForm = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    _applicationForm.Freeze(true);
                    IItemPhrase lItemPhrase = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.DORBEFEN_OItemPhrase) as IItemPhrase;
                    (lItemPhrase as UIUDOBean).LoadFromForm(_applicationForm);

                    (lItemPhrase as UIUDOBean).LoadToForm(_applicationForm);
                }
                catch (Exception exp)
                {
                    SetBubbleEvent(false, exp.Message);
                }
                finally
                {
                    _applicationForm.Freeze(false);
                }
            }
            catch (Exception exp)
            {
                throw;
            }
        }

        /// <summary>
        /// The comparison is case-sensitive, and a null FormTypeEx would throw.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_OIPhra are handled; all other forms are
            // ignored.
            return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_OIPhra");
        }
    }
}
