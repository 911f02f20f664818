/*
 * Checks and refreshes the item-text form around SAP Business One data events: before adding,
 * updating or deleting, and after adding, updating or loading. Each handler except the after-add
 * one builds a fresh item-text document object through the UDO factory. It fills that object from
 * the form, writes it back to the form, or asks it whether deletion is allowed. Failures in the
 * before-events and the after-load event are passed to SetBubbleEvent as false with a message.
 * Most handlers freeze the form while they work and unfreeze it in a finally block.
 */
using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.ConsoleMessages;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Storage.Base;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemText;
using CylaLia.ProcessForce.UI.Providers;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.BatchManagedItems;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.ItemDetail;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemText
{
    /// <summary>
    /// HandleEvent tests the same form type string, so the two must be changed together.
    /// </summary>
    [EnableEvent("DORBEFEN_IText")]
    class ItemTextDataEventHandler : ApplicationDataEvent
    {
        #region Constructors
        public ItemTextDataEventHandler()
        {
        }
        #endregion

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The active form is taken as the form that raised the event.
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    // Freezing stops redraws while the form is read and rewritten; the finally
                    // block always unfreezes it, even when an exception is caught.
                    form.Freeze(true);

                    // The "as" casts give null if the factory returns another type; the following
                    // call would then throw, and the catch below reports that message.
                    IItemText documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                    (documentBean as UIUDOBean).LoadFromForm(form);

                    // When the check fails, the document's own ErrorDescription is passed with
                    // false; otherwise true is passed explicitly so the add goes on.
                    if (!(documentBean as UIUDOBean).LoadToFormBeforeAdd(form))
                        this.SetBubbleEvent(false, documentBean.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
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
                // Clears the GroupName user data source after a successful add; if the form has no
                // such source, Item throws and the exception is rethrown.
                ConnectionHolder.Application.Forms.ActiveForm.DataSources.UserDataSources.Item("GroupName").Value = "";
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
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    IItemText documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;                    
                    (documentBean as UIUDOBean).LoadFromForm(form);

                    // Mirrors the add path but calls the update-specific check.
                    if (!(documentBean as UIUDOBean).LoadToFormBeforeUpdate(form))
                        this.SetBubbleEvent(false, documentBean.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);

                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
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
                // Unlike the other handlers, this one looks up the form by the event's FormUID
                // rather than taking the active form.
                SAPbouiCOM.Form form = GetApplication().Forms.Item(businessObjectInfo.FormUID);
                try
                {
                    form.Freeze(true);
                    // No catch here, so an exception from the factory or LoadToForm goes straight
                    // to the outer rethrow and no bubble result is set.
                    IItemText documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                    (documentBean as UIUDOBean).LoadToForm(form);
                    try
                    {
                        // Writing to the "Load" source throws if it does not exist yet; the catch
                        // then creates it as a short number of size 5 and writes "4" again.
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
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                // The document is created outside the inner try, so a factory exception skips the
                // freeze and is rethrown instead of being reported through SetBubbleEvent.
                IItemText documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                try
                {
                    form.Freeze(true);

                    (documentBean as UIUDOBean).LoadFromForm(form);
                    // Only a refusal sets the bubble result; when deletion is allowed nothing is
                    // set here.
                    if (!documentBean.CanDelete())
                    {
                        // The status bar message is shown before the bubble result is set to false
                        // with the document's ErrorDescription.
                        StatusBarTools.DisplayMessage("DORBEFEN_ItemDetails_ItIsNotPossibleToRemoveChildObjectWhenItIsUsedInItemDetailsError");
                        SetBubbleEvent(false,documentBean.ErrorDescription);
                    }
                        
                }
                catch (Exception e)
                {
                    this.SetBubbleEvent(false, e.Message);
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
                SAPbouiCOM.Form form = ConnectionHolder.Application.Forms.ActiveForm;
                try
                {
                    form.Freeze(true);

                    // The document is read from the form and then written straight back, so values
                    // it derives are shown after load.
                    IItemText documentBean = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoItemText) as IItemText;
                    (documentBean as UIUDOBean).LoadFromForm(form);
                    (documentBean as UIUDOBean).LoadToForm(form);
                }
                catch (Exception e)
                {
                    // Because this is an after-event, passing false here only carries the error
                    // text back.
                    this.SetBubbleEvent(false, e.Message);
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
            try
            {
                // Only forms of type "DORBEFEN_IText" are handled; data events from every other form
                // are passed over.
                return businessObjectInfo.FormTypeEx.Equals("DORBEFEN_IText");
            }
            catch
            {
                throw;
            }
        }
  
    }
}
