/*
 * Handles data events for the DORBEFEN_ReasonNcmr form by running each add, update, delete or load
 * through an IReasonNcmr object loaded from the form. Before add and before update the object
 * validates and can cancel the operation with a translated message. After add and before delete,
 * the four reason group user data sources are emptied. Update is split across two calls that share
 * the tempForm and tempUdo fields: the before handler builds the object and the after handler
 * writes it back. After a load, the form is put in OK mode.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

    IReasonNcmr udo =
      (CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr.IReasonNcmr)
      (UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr));
    ((UIUDOBean)udo).LoadFromForm(form, true); ;
    
                // A false result from the object's pre-add step cancels the add, and its
                // ErrorDescription goes into the translated message.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
              SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
             

            }
            catch (System.Exception e)
            {
               // Any exception also cancels the add, so a failed check never lets the record be
               // saved.
               SetBubbleEvent(false,  Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
               return ;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources uds = dataSource.UserDataSources;
            // These four user data sources hold the group code, name, remarks and usage values.
            UserDataSource codeDS = uds.Item("RnGrCodDs");UserDataSource nameDS = uds.Item("RnGrNamDs");UserDataSource rmkDs = uds.Item("RnGrRmkDs");UserDataSource dsUse = uds.Item("RnUseDs");

            try
            {
                form.Freeze(true);
                // All four are emptied after the add, and the releases below run in reverse order
                // of how the objects were taken.
                codeDS.ValueEx = "";
                nameDS.ValueEx = "";
                rmkDs.ValueEx = "";
                dsUse.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUse);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rmkDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nameDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(codeDS);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields so the after-update handler can write the
                // same object back once the save succeeds; a cancelled update releases the form here.
                tempForm = businessObjectInfo.CurrentForm;
                // This object and tempForm stay in fields until OnFormDataUpdateAfter, which
                // writes them back and clears tempForm.
                tempUdo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm,true);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    // A failed pre-update check cancels the update, so the after handler will not
                    // run for this save.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }

               
                
            }
            catch (System.Exception e)
            {
               SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // The form may still be null if the exception happened before it was taken.
                if (tempForm != null)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;

               return ;
            }
        }
        /// <summary>
        /// Writes the object prepared in OnFormDataUpdateBefore back to the same form, and the
        /// finally block releases and clears tempForm on both success and failure.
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
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);

               return ;
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                 IReasonNcmr udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);

                
                ((UIUDOBean)udo).LoadFromForm(form, true);

                // A record that the object reports as not deletable cancels the delete, and the
                // return still runs the outer finally, which unfreezes the form.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

            // The group user data sources are emptied before the delete goes ahead, and they are
            // released in an inner finally.
            DataSource dataSource = form.DataSources;
            UserDataSources uds = dataSource.UserDataSources;
            UserDataSource codeDS = uds.Item("RnGrCodDs");UserDataSource nameDS = uds.Item("RnGrNamDs");UserDataSource rmkDs = uds.Item("RnGrRmkDs");UserDataSource dsUse = uds.Item("RnUseDs");

                try
                {
                    codeDS.ValueEx = "";
                    nameDS.ValueEx = "";
                    rmkDs.ValueEx = "";
                    dsUse.ValueEx = "";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dsUse);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rmkDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(nameDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(codeDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(uds);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSource);
                }

            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message));
               ExceptionHandler.RegisterError(e.Message, true, e);
                return ;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IReasonNcmr udo = (IReasonNcmr)UdoFactoryClass.CreateDocument("", ObjectTypes.ReasonNcmr);


                ((UIUDOBean)udo).LoadFromForm(form, true);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);

                // OK mode marks the freshly loaded record as unchanged after LoadToFormAfterLoad
                // writes to the form; a form in view mode keeps its mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
                return ;
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

       

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Filters events by form type, so only the DORBEFEN_ReasonNcmr form reaches these
            // handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
