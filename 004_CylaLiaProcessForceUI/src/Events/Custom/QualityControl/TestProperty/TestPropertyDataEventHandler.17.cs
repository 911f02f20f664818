/*
 * Handles data events (add, update, delete, load) for forms of type DORBEFEN_TestPrp by mirroring
 * each event in a test property object. That object is built by UdoFactoryClass and filled from
 * the form with LoadFromForm. A matching LoadToForm... call then checks the data or writes it back
 * to the form. In a before-event, a failed check or any exception calls SetBubbleEvent(false, ...)
 * with a translated message, which cancels the SAP Business One action. Update is split across two
 * events, which share the tempForm and tempUdo fields, so UpdateBefore must run before
 * UpdateAfter.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    internal partial class TestPropertyDataEventHandler:ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, using the object's
        /// ErrorDescription as the message argument. The object is local, so nothing carries over
        /// to OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form repainting while the object reads and writes it. The
                // finally block always unfreezes and releases the form, even when an exception
                // occurs.
                frm.Freeze(true);

                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(frm, true);
                
                
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(frm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                        ((IUDOBean) tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                // An exception cancels the add in the same way as a failed check. It is also
                // passed to ExceptionHandler.RegisterError with the full exception.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                
                frm.Freeze(false);
                Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources are emptied so their values do not
        /// carry over into the next entry on the same form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            
            // Each COM object reached through the form is kept in its own variable so the finally
            // block can release it. The release runs from the innermost data source out to the
            // form.
            var dataSources = frm.DataSources;
            
            var userDataSources = dataSources.UserDataSources;
            var tsGrCodDs = userDataSources.Item("TsGrCodDs");
            
            var tsGrNamDs = userDataSources.Item("TsGrNamDs");
            
            var tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
            
            var tsPrUseDs = userDataSources.Item("TsPrUseDs");
            try
            {
                frm.Freeze(true);
                
                tsGrCodDs.ValueEx = "";
                tsGrNamDs.ValueEx = "";
                tsGrRmkDs.ValueEx = "";
                tsPrUseDs.ValueEx = "";
            }
            finally
            {
                frm.Freeze(false);
                Memory.ReleaseComObject(tsPrUseDs);
                Memory.ReleaseComObject(tsGrRmkDs);
                Memory.ReleaseComObject(tsGrNamDs);
                Memory.ReleaseComObject(tsGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(frm);
            }            
        }

        /// <summary>
        /// Unlike the other handlers, this keeps the form and the object in the fields tempForm and
        /// tempUdo for OnFormDataUpdateAfter to reuse. It also leaves the form frozen on the normal
        /// path; OnFormDataUpdateAfter unfreezes it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                ((UIUDOBean) tempUdo).LoadFromForm(tempForm, true);
             
                // A false result from LoadToFormBeforeUpdate cancels the update, with the object's
                // ErrorDescription in the translated message.
                if (!((UIUDOBean) tempUdo).LoadToFormBeforeUpdate(tempForm)){
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Uses the object stored by OnFormDataUpdateBefore and writes it back to the form with
        /// LoadToForm, then unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                // The update has already been saved, so it cannot be cancelled here. An error is
                // only shown in the status bar and registered, after the form is unfrozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            
        }



        /// <summary>
        /// Asks the object whether deletion is allowed and cancels with a fixed translated message
        /// if not. When deletion is allowed, it clears the same four user data sources that
        /// OnFormDataAddAfter clears.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            var frm =businessObjectInfo.CurrentForm;
            
            try
            {
                frm.Freeze(true);

                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                ((UIUDOBean)tempUdo).LoadFromForm(frm, true);
                
                //Can Delete
                if (!((IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {

                        // These data sources are taken and released inside the inner try, so they
                        // are freed before the outer finally releases the form.
                        var dataSources = frm.DataSources;
                
                        var userDataSources = dataSources.UserDataSources;
                        var tsGrCodDs = userDataSources.Item("TsGrCodDs");
                        
                        var tsGrNamDs = userDataSources.Item("TsGrNamDs");
                        
                        var tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                        
                        var tsPrUseDs = userDataSources.Item("TsPrUseDs");
                        try
                        {
                            
                            tsGrCodDs.ValueEx = "";
                            tsGrNamDs.ValueEx = "";
                            tsGrRmkDs.ValueEx = "";
                            tsPrUseDs.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(tsPrUseDs);
                            Memory.ReleaseComObject(tsGrRmkDs);
                            Memory.ReleaseComObject(tsGrNamDs);
                            Memory.ReleaseComObject(tsGrCodDs);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                }
      
                
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                
                frm.Freeze(false);
                Memory.ReleaseComObject(frm);
            }
        }

        /// <summary>
        /// Builds the object from the freshly loaded form and lets LoadToFormAfterLoad write its
        /// values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otTestProperty);
                ((UIUDOBean) tempUdo).LoadFromForm(frm, true);
                ((UIUDOBean)tempUdo).LoadToFormAfterLoad(frm);
                
                           
                // Puts the form in OK mode after the load. A form in view mode keeps that mode.
                if (frm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    frm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception e)
            {
                // A load cannot be cancelled, so errors are only shown in the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                
                frm.Freeze(false);
                Memory.ReleaseComObject(frm);
            }            
        }

        /// <summary>
        /// Only events from forms of type DORBEFEN_TestPrp are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is an exact, case-sensitive string match.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
