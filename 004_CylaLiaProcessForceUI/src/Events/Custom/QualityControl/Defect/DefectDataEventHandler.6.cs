/*
 * Handles data events of the defect form. Before add, update and delete, it builds a defect bean
 * from the form's current contents and lets the bean check or adjust the form. When the bean
 * refuses or an exception occurs, the event is cancelled through SetBubbleEvent with a translated
 * message. After an add, and before a delete the bean allows, it empties four user data sources.
 * An update is split across two calls: the before handler keeps the form and bean in fields, and
 * the after handler writes the bean back into that form and releases it, so both must run in that
 * order for one update. HandleEvent limits all of this to forms of type "DORBEFEN_Defect", and
 * each handler releases the COM objects it obtains.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using CylaLia.ProcessForce.UI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Models;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler : ApplicationDataEvent
    {
        public DefectDataEventHandler() : base() { }

        #region AddBefore
        /// <summary>
        /// Event called on activating Add data button before data is actually added
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            // The form is taken before the try so the finally block can unfreeze and release it
            // whatever happens inside.
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the bean reads and writes form items, and the
                // finally unfreezes the form even if loading throws.
                form.Freeze(true);
                // A new defect bean created with an empty key is filled from the form, so the
                // check works on what the user entered rather than on stored data.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoDefect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);                               

                // A false result from LoadToFormBeforeAdd cancels the add, and the bean's
                // ErrorDescription is placed inside the translated add-error message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is passed to ExceptionHandler after
                // the bubble event is set to false.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion

        #region AddAfter

        /// <summary>
        /// Event called on activating Add data button after data is actually added
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form and its data sources are obtained before the try so the finally can release
            // every one of them, innermost objects first.
            Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource data = form.DataSources;
            UserDataSources udss = data.UserDataSources;
            UserDataSource ccDs = udss.Item("DfGrCodDs");
            UserDataSource cnDs = udss.Item("DfGrNamDs");
            UserDataSource crDs = udss.Item("DfGrRmkDs");
            UserDataSource uDs = udss.Item("DfUseDs");
            // This method has no catch, so an exception from setting ValueEx goes to the caller
            // after the finally unfreezes the form and releases the objects.
            try
            {
                form.Freeze(true);
                // Once the record is added, these four user data sources are set to empty strings
                // so their values do not stay on the form.
                ccDs.ValueEx = "";
                cnDs.ValueEx = "";
                crDs.ValueEx = "";
                uDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(uDs);
                Memory.ReleaseComObject(crDs);
                Memory.ReleaseComObject(cnDs);
                Memory.ReleaseComObject(ccDs);
                Memory.ReleaseComObject(udss);
                Memory.ReleaseComObject(data);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion
        #region UpdateBefore
        /// <summary>
        /// Event triggered before update button is actually pressed
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals because OnFormDataUpdateAfter reuses this
                // form and bean; for that reason the form is released here only when the update
                // is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                
                // The bean is kept in the tempUdo field so OnFormDataUpdateAfter can write the
                // same validated values back into the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoDefect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);                                      

                // If the bean rejects the update, the form is released here, because a cancelled
                // update gives OnFormDataUpdateAfter no chance to release it.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The exception path cancels the update and releases the stored form for the same
                // reason as a rejection.
                Memory.ReleaseComObject(tempForm);
            }
        }
        #endregion
        #region UpdateAfter
        /// <summary>
        /// Event triggered after data was updated
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This relies on tempUdo and tempForm set by OnFormDataUpdateBefore for the same
            // update. LoadToForm writes the bean's values into that form.
            try
            {
                ((tempUdo as UIUDOBean)).LoadToForm(tempForm);
                // The form is unfrozen on both paths, here and in the catch, before the finally
                // releases it.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                // Setting the field to null after release keeps a later event from reusing the
                // released COM object.
                tempForm = null;
            }
        }
        #endregion

        #region DeleteBefore
        /// <summary>
        /// Event called on activating Delete data button
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoDefect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);                             

                // CanDelete decides on the values just loaded from the form. A refusal cancels the
                // delete with a translated message and leaves the data sources unchanged.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // The four user data sources cleared after an add are emptied only when
                    // deletion is allowed. Their own try/finally releases them even if an
                    // assignment fails, and that exception still reaches the outer catch, which
                    // cancels the delete.
                    SAPbouiCOM.DataSource data = form.DataSources;
                    UserDataSources udss = data.UserDataSources;
                    UserDataSource ccDs = udss.Item("DfGrCodDs");
                    UserDataSource cnDs = udss.Item("DfGrNamDs");
                    UserDataSource crDs = udss.Item("DfGrRmkDs");
                    UserDataSource uDs = udss.Item("DfUseDs");
                    try
                    {
                        ccDs.ValueEx = "";
                        cnDs.ValueEx = "";
                        crDs.ValueEx = "";
                        uDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(uDs);
                        Memory.ReleaseComObject(crDs);
                        Memory.ReleaseComObject(cnDs);
                        Memory.ReleaseComObject(ccDs);
                        Memory.ReleaseComObject(udss);
                        Memory.ReleaseComObject(data);
                    }
                }                
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion

        #region LoadAfter
        /// <summary>
        /// Event called on after data is loaded into form
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The bean is filled from the freshly loaded form, and LoadToFormAfterLoad lets it
                // write its values back into the form.
                IDefect tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.udoDefect);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Writing values can change the form's mode, so every mode except view mode is
                // reset to OK mode. For example, a form left in update mode ends in OK mode, while
                // a form in view mode stays in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // The data is already loaded, so a failure here cancels nothing. It is only shown
                // on the status bar and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        #endregion
        #region HandleEvent
        /// <summary>
        /// Checks if concrete event info should be handled by this handler
        /// </summary>
        /// <param name="businessObjectInfo">BusinessObjectInfo containing all information about raised event</param>
        /// <returns>True if given ItemEvent should be handled by this handler</returns>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is ordinal and case-sensitive, and it matches the form type named in
            // the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
        #endregion
    }
}
