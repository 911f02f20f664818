using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using PFUDO = CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    partial class PrinterMasterDataDataEventHandler: ApplicationDataEvent
    {
        #region [ - Ctor - ]
        public PrinterMasterDataDataEventHandler()
        {}
        #endregion

        #region [ - Managment - ]
        /// <summary>
        /// Action performed before adding an Userdefined object
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;

                try
                {
                    // We want to lock the UI until our adding process is finished
                    form.Freeze(true);
                    // A fresh object is built from the current form contents on every event, so
                    // the check always sees what the user has entered and not any earlier state.
                    PFUDO.IPrinterMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NNM1_PrintMstData) as PFUDO.IPrinterMasterData;
                    udo.LoadFromForm(form);

                    // When the check fails, the error description from the object is shown and the
                    // event stops bubbling, so the record is not added.
                    if (!udo.LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_AddError"), new object[] { udo.ErrorDescription });
                        // Stopping the bubble event is what cancels the add; showing the message
                        // alone would let it go ahead.
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during the check also cancels the add, so a record is never
                    // added after a failed check.
                    StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_AddError"), new object[] { ex.Message });
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    // The form is unfrozen whether the check passes, fails or throws, so a
                    // cancelled add never leaves the UI locked.
                    form.Freeze(false);
                }
            
        }

        /// <summary>
        /// Action performed after adding an Userdefined object
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                // we don't need nothing here
        }

        /// <summary>
        /// Action performed before edit Userdefined object
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Only the update pair stores the form and object in fields instead of locals,
                // because OnFormDataUpdateAfter reloads the form from this same instance once the
                // update has gone through.
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.NNM1_PrintMstData) as PFUDO.IPrinterMasterData;
                    tempUdo.LoadFromForm(tempForm);

                    // A failed update check cancels the save by stopping the bubble event, with
                    // the object's error description shown as the reason.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_UpdateError"), new object[] { tempUdo.ErrorDescription });
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception here also stops the bubble event, so the update is cancelled
                    // rather than saved unchecked.
                    StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_UpdateError"), new object[] { ex.Message });
                    SetBubbleEvent(false);
                }

        }

        /// <summary>
        /// Action performed after edit Userdefined object
        /// </summary> 
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
                try
                {
                    // This relies on tempUdo and tempForm having been set by the preceding
                    // OnFormDataUpdateBefore call for the same update.
                    tempUdo.LoadToForm(tempForm);
                }
                catch (Exception ex)
                {
                    // At this point the update has already been saved, so a failure is only
                    // reported and nothing is cancelled.
                    StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_UpdateError"), new object[] { ex.Message });
                }
            }
        

        /// <summary>
        /// Action performed before removing Userdefined object
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // We want to lock the UI until our deleting process is finished
                    form.Freeze(true);
                    PFUDO.IPrinterMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NNM1_PrintMstData) as PFUDO.IPrinterMasterData;
                    udo.LoadFromForm(form);
                    
                    // Deletion goes ahead only when CanDelete confirms it; otherwise the event is
                    // stopped and the reason is shown.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_DeleteError"), new object[] { udo.ErrorDescription });
                        SetBubbleEvent(false);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // An exception during the delete check cancels the deletion instead of letting
                    // it continue unchecked.
                    StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_DeleteError"), new object[] { ex.Message });
                    SetBubbleEvent(false);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }

        /// <summary>
        /// Action performed after load Userdefined object
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            
                try
                {
                    // We want to lock the UI until our FormLoadProcess process is finished
                    form.Freeze(true);
                    PFUDO.IPrinterMasterData udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NNM1_PrintMstData) as PFUDO.IPrinterMasterData;
                    udo.LoadFromForm(form);
                udo.LoadToForm(form);
                // Loading values back into the form can switch it to update mode, so it is
                // returned to OK mode so that a freshly loaded record does not show as having
                // unsaved changes.
                if (form.Mode.Equals(SAPbouiCOM.BoFormMode.fm_UPDATE_MODE))
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
                catch (Exception ex)
                {
                    // A load failure is only reported, because the record has already been loaded
                    // and there is nothing to cancel.
                    StatusBarTools.DisplayErrorMessage(Translation.GetTranslatedWord("DORBEFEN_ProcessForceForm_LoadError"), new object[] { ex.Message });
                }
                finally
                {
                    form.Freeze(false);
                }

        }

        /// <summary>
        /// Determines whether the event belongs to the printer master data form
        /// </summary>
        /// <param name="businessObjectInfo">Business object event info</param>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
                // Only events from the form with this exact FormTypeEx are handled here; events
                // from every other form are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
        #endregion
    }
}
