/*
 * Runs the add, update, delete and load checks of a test property group form inside the SAP
 * Business One UI event flow. Each handler builds a test property group object from the factory
 * and fills it from the form. The object then decides whether the action goes ahead: a false
 * result or an exception cancels the action through SetBubbleEvent with a translated message. The
 * update handlers share the object and form across the before and after events, so the before
 * event must run first.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;
using CylaLia.ProcessForce.API.Utils;
using CylaLia.ProcessForce.Data.Queries.QualityControl.TestPropertyGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.Translations;

    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
          
        }

        /// <summary>
        /// Validates a new record before it is saved. The form stays frozen while the object reads
        /// and writes it, and the COM reference is released once the work is done.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                   ITestPropertyGroup oObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QC_TestPrpGrp_UDO);
                    oObject.LoadFromForm(form, true);
                    // A false result cancels the add and passes the object's ErrorDescription into
                    // the translated message.
                    if (!oObject.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", oObject.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    // Any exception also cancels the add and is registered with the exception
                    // handler.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);

                    // Runs after the form is unfrozen, since the freeze call needs the live
                    // reference.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }

                
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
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
        /// Set by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter. If the after event runs
        /// with no earlier before event, tempUdo is null and the call there throws; that error is
        /// only shown on the status bar.
        /// </summary>
        private ITestPropertyGroup tempUdo;
        private Form tempForm;
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    // Unlike the add, delete and load paths, the update path does not freeze the
                    // form.
                    tempUdo= UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QC_TestPrpGrp_UDO);
                    tempUdo.LoadFromForm(tempForm, true);
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Writes the object built in the before event back into the same form once the
                    // update has gone through.
                    tempUdo.LoadToForm(tempForm);
                    
                }
                catch (System.Exception ex)
                {
                    // Errors here are only shown on the status bar and do not call SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestPropertyGroup oObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QC_TestPrpGrp_UDO);
                    oObject.LoadFromForm(form, true);
                    // When CanDelete returns false, the deletion is cancelled with a fixed message
                    // that carries no ErrorDescription.
                    if (!oObject.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // This path unfreezes the form but does not release its COM reference.
                    form.Freeze(false);
                }

                
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestPropertyGroup oObject = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.QC_TestPrpGrp_UDO);
                    oObject.LoadFromForm(form, true);
                    // Lets the object write its values back into the freshly loaded form.
                    oObject.LoadToFormAfterLoad(form);

                    // Puts the form in OK mode after LoadToFormAfterLoad has written its values,
                    // unless it is in view mode, which is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // Load errors are only reported and do not stop the load.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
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

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx exactly matches this string are handled. The
                // comparison is ordinal and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp";
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
