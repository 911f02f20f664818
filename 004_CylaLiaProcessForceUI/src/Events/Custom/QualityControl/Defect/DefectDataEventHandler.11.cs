/*
 * Handles add, update, delete and load data events for DORBEFEN_Defect forms by creating a fresh
 * defect document for each event, loading it from the form and letting it write results back. The
 * before-add, before-update and before-delete handlers cancel the event through
 * SetBubbleEvent(false, ...) with a translated message. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter uses and then releases them. After an add, and before an allowed delete,
 * four user data sources are emptied.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
	[EnableEvent("DORBEFEN_Defect")]
    partial class DefectDataEventHandler: ApplicationDataEvent
    {

        public DefectDataEventHandler()
        {

        }


        #region IApplicationDataEvent Members

        /// <summary>
        /// The document's LoadToFormBeforeAdd decides whether the add proceeds; a false result
        /// cancels it with the document's ErrorDescription, and an exception cancels it with the
        /// exception message.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {

                // The freeze is lifted in finally, so the form is unfrozen and released whether
                // the check passes, fails or throws.
                oForm.Freeze(true);
                IDefect tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(oForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The error is recorded after the add has already been cancelled, so a failure
                // here never lets the add through.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);

            }
        }

        /// <summary>
        /// Empties the user data sources DfGrCodDs, DfGrNamDs, DfGrRmkDs and DfUseDs once a record
        /// has been added.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
             DataSource dataSource =oForm.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource dsCodeGroup = userDataSources.Item("DfGrCodDs"), dsNameGroup = userDataSources.Item("DfGrNamDs"), dsRemarkGroup = userDataSources.Item("DfGrRmkDs"), dsUse = userDataSources.Item("DfUseDs");
      

       
            try
            {
                oForm.Freeze(true);
                dsCodeGroup.ValueEx = "";
                dsNameGroup.ValueEx = "";
                dsRemarkGroup.ValueEx = "";
                dsUse.ValueEx = "";

            }
            finally
            {
                oForm.Freeze(false);
                // Released in reverse order of acquisition: each data source before its
                // collection, the collections before the form.
                Memory.ReleaseComObject( dsUse);
                Memory.ReleaseComObject(dsRemarkGroup);
                Memory.ReleaseComObject(dsNameGroup);
                Memory.ReleaseComObject( dsCodeGroup);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(oForm);
            }
           
        }

        /// <summary>
        /// The form and document go into the tempForm and tempUdo fields rather than locals because
        /// OnFormDataUpdateAfter reuses them for the same update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo =(IDefect)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is released here only when the update is cancelled; on success it
                    // stays held until OnFormDataUpdateAfter releases it.
                    Memory.ReleaseComObject(tempForm);
                }
                
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having set tempUdo and tempForm for the same
        /// update; the form is released here.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Errors go to the status bar instead of SetBubbleEvent because the update has already
            // taken place by this point.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Unfreezing happens in both the success and catch paths, so the finally block
                // only needs to release the form.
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
            }
        }

        /// <summary>
        /// The document's CanDelete rule gates the delete; a refusal cancels it with a fixed
        /// message, while an allowed delete first empties the same four user data sources as
        /// OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {

                oForm.Freeze(true);

                IDefect tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);

                (tempUdo as UIUDOBean).LoadFromForm(oForm, true);

                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    
                    
                   
                        DataSource dataSource =oForm.DataSources;
                        UserDataSources userDataSources = dataSource.UserDataSources;
                        UserDataSource dsCodeGroup = userDataSources.Item("DfGrCodDs"), dsNameGroup = userDataSources.Item("DfGrNamDs"), dsRemarkGroup = userDataSources.Item("DfGrRmkDs"), dsUse = userDataSources.Item("DfUseDs");
      

       
            try
            {
               
                dsCodeGroup.ValueEx = "";
                dsNameGroup.ValueEx = "";
                dsRemarkGroup.ValueEx = "";
                dsUse.ValueEx = "";

            }
            finally
            {
                
                // The form itself is not released here; the outer finally releases it once, after
                // unfreezing.
                Memory.ReleaseComObject( dsUse);
                Memory.ReleaseComObject(dsRemarkGroup);
                Memory.ReleaseComObject(dsNameGroup);
                Memory.ReleaseComObject( dsCodeGroup);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
               
            }
                   
                }
            }
            catch (Exception ex)
            {
                // Any exception, including one raised while clearing the data sources, cancels the
                // delete.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Loads the defect from the freshly loaded form and lets LoadToFormAfterLoad write its
        /// values back before the mode is settled.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
              
                IDefect tempUdo = (IDefect)UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.Defect);
                (tempUdo as UIUDOBean).LoadFromForm(oForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(oForm);

                // Any mode other than view is reset to OK after the document has written to the
                // form; for example, a form in update mode ends in OK mode, while a view-mode form
                // keeps view mode.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled, so failures are only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
            
        }
        
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx exactly equals "DORBEFEN_Defect", the same string as the
            // EnableEvent attribute, are handled; the string comparison is ordinal and
            // case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
