/*
 * Checks and reloads Work Registration documents around the data events of forms of type
 * DORBEFEN_WorkReg, the only type HandleEvent accepts. Each handler gets a document from the
 * factory and fills it from the form with LoadFromForm. The document then checks or rewrites the
 * form before add, update or delete, or refills it after a load or update. A failed check or an
 * exception shows a localized status-bar error, and the before handlers refuse the event through
 * SetBubbleEvent(false). OnFormDataUpdateAfter reuses the form and document stored by
 * OnFormDataUpdateBefore, so it depends on that handler running first.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.WorkRegistration;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.WorkRegistration
{
    using PostSharp.Patterns.Diagnostics;

    [EnableEvent("DORBEFEN_WorkReg")]
    internal partial class WorkRegistrationDataEventHandler : ApplicationDataEvent
    {

        #region Add / Update / Delete
        
        /// <summary>
        /// Freezes the form while the document reads it and LoadToFormBeforeAdd writes back. A
        /// false result refuses the add and shows the document's ErrorDescription, and the finally
        /// block unfreezes the form whether or not the check passed.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // If the factory object is not an IWorkRegistration or UIUDOBean, the 'as'
                    // casts give null. The call below then throws, and the catch reports that as
                    // an add error.
                    IWorkRegistration tempUdo = Factory.UdoFactoryClass.CreateDocument() as IWorkRegistration;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (new object[] { tempUdo.ErrorDescription }));
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", (new object[] { e.Message }));
                    base.SetBubbleEvent(false);
                }
                finally { tempForm.Freeze(false); }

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
                try
                {
                    // The form and document go into instance fields, not locals, because
                    // OnFormDataUpdateAfter refills the form from this same document.
                    this.tempForm = businessObjectInfo.CurrentForm;
                    // There is no finally here, unlike the add and delete handlers. On success the
                    // form stays frozen until OnFormDataUpdateAfter unfreezes it, and each failure
                    // path below unfreezes it itself.
                    tempForm.Freeze(true);
                    this.tempUdo = Factory.UdoFactoryClass.CreateDocument() as IWorkRegistration;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        tempForm.Freeze(false);
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (new object[] { tempUdo.ErrorDescription }));
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (new object[] { e.Message }));
                    base.SetBubbleEvent(false);
                }

            }
            catch (Exception e)
            {
                throw;
            }
           
            
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Errors from adding the 'Load' user data source are swallowed, so the reload
                    // below still runs if the source cannot be added.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch(Exception e1){}
                // Refills the form from the document kept by OnFormDataUpdateBefore, then ends the
                // freeze that handler started. On error the form is unfrozen and the message
                // shown, but nothing is refused at this point.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch(Exception e)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", (new object[] { e.Message }));
                }
                 
                try{
                    // Sets 'Load' to "2" once the reload has been tried; a failure here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2" ;
                }
                catch(Exception e2)
                {
                }

            }
            catch (Exception e)
            {
                throw;
            }


        }

        /// <summary>
        /// Works like the add handler, but CanDelete decides whether the delete goes on, and
        /// ErrorDescription explains a refusal.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IWorkRegistration tempUdo = Factory.UdoFactoryClass.CreateDocument() as IWorkRegistration;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (new object[] { tempUdo.ErrorDescription }));
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", (new object[] { e.Message }));
                    base.SetBubbleEvent(false);
                }
                finally { tempForm.Freeze(false); }

            }
            catch (Exception e)
            {
                throw;
            }
        }

        #endregion

        #region Load


        /// <summary>
        /// Reads the loaded record from the form into a new document and writes it straight back
        /// with LoadToForm. Errors are shown in the status bar, but nothing is refused.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IWorkRegistration tempUdo = Factory.UdoFactoryClass.CreateDocument() as IWorkRegistration;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);

                    // View mode is kept, so a read-only form stays read-only. Any other mode is
                    // set to OK mode after the refill.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                 }
                catch (Exception e)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", (new object[] { e.Message }));
                }
                finally { tempForm.Freeze(false); }

            }
            catch (Exception e)
            {
                throw;
            }
        }
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type "DORBEFEN_WorkReg" are handled. Every other form type is
            // ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_WorkReg";
        }        
    }
}
