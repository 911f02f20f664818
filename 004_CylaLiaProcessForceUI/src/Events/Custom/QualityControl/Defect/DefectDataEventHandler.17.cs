/*
 * Handles data events of forms whose type is DORBEFEN_Defect. For add, update, delete and load, a
 * fresh defect object is built through UdoFactoryClass and filled from the form with LoadFromForm,
 * then it checks or rewrites the form. A failed check or an exception in a before-handler calls
 * SetBubbleEvent(false) with a translated message, which stops the add, update or delete. Update
 * is split across two calls: the before-handler keeps the form and object in tempForm and tempUdo,
 * and the after-handler writes the object back and releases the form, so the two must run in that
 * order.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.Defect;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Defect
{
    [EnableEvent("DORBEFEN_Defect")]
    class DefectDataEventHandler : ApplicationDataEvent
    {

        public DefectDataEventHandler() { }

        /// <summary>
        /// Runs before an add. The object reads the form, then LoadToFormBeforeAdd may adjust it
        /// and returns false when the record can't be added; the add is then refused with the
        /// object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while values are read and written; the
                // finally unfreezes it even when an exception is thrown.
                oForm.Freeze(true);

                IDefect udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_Defects) as IDefect; ;
                ((udo as UIUDOBean)).LoadFromForm(oForm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // Besides refusing the add, the exception is logged with its message and the
                // exception itself.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                // Releases the COM reference to the form taken from businessObjectInfo at the
                // start of this handler.
                Memory.ReleaseComObject(oForm);
            }

        }

        /// <summary>
        /// After a successful add, the four user data sources DfGrCodDs, DfGrNamDs, DfGrRmkDs and
        /// DfUseDs are emptied on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            DataSource dataSource = oForm.DataSources;
            SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
            SAPbouiCOM.UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
            SAPbouiCOM.UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
            SAPbouiCOM.UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
            SAPbouiCOM.UserDataSource DfUseDs = userDataSources.Item("DfUseDs");

            try
            {
                oForm.Freeze(true);
                DfGrCodDs.ValueEx = "";
                DfGrNamDs.ValueEx = "";
                DfGrRmkDs.ValueEx = "";
                DfUseDs.ValueEx = "";
            }
            finally
            {
                oForm.Freeze(false);
                // References are released in reverse order of how they were obtained, each data
                // source before the collection and form that produced it.
                Memory.ReleaseComObject(DfUseDs);
                Memory.ReleaseComObject(DfGrRmkDs);
                Memory.ReleaseComObject(DfGrNamDs);
                Memory.ReleaseComObject(DfGrCodDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Runs before an update and, unlike the add path, keeps the form and the defect object in
        /// tempForm and tempUdo for OnFormDataUpdateAfter instead of releasing them.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is released here only on refusal; otherwise the after-handler needs it.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_Defects) as IDefect;
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);
                // LoadToFormBeforeUpdate returns false to reject the update, and the message shown
                // is the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                // Any exception also refuses the update and is logged.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Finishes the update with the object stored by the before-handler: LoadToForm writes its
        /// values back to the form, which depends on OnFormDataUpdateBefore having filled tempUdo
        /// and tempForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen here and released in the finally.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The catch unfreezes too, since the Freeze call in the try is skipped when
                // LoadToForm throws. This runs after the update, so the error goes to the status
                // bar rather than through SetBubbleEvent.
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
        /// Runs before a delete. The object filled from the form decides with CanDelete. If it
        /// refuses, the delete is cancelled with a fixed message; otherwise the four defect group
        /// user data sources are emptied and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IDefect udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_Defects) as IDefect;
                ((udo as UIUDOBean)).LoadFromForm(oForm, true);
                if (!((IUDOBean)udo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These references are taken only on the allowed path, so their release sits
                    // in an inner finally rather than in the outer one.
                    DataSource dataSource = oForm.DataSources;
                    SAPbouiCOM.UserDataSources userDataSources = dataSource.UserDataSources;
                    SAPbouiCOM.UserDataSource DfGrCodDs = userDataSources.Item("DfGrCodDs");
                    SAPbouiCOM.UserDataSource DfGrNamDs = userDataSources.Item("DfGrNamDs");
                    SAPbouiCOM.UserDataSource DfGrRmkDs = userDataSources.Item("DfGrRmkDs");
                    SAPbouiCOM.UserDataSource DfUseDs = userDataSources.Item("DfUseDs");
                    try
                    {
                        DfGrCodDs.ValueEx = "";
                        DfGrNamDs.ValueEx = "";
                        DfGrRmkDs.ValueEx = "";
                        DfUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(DfUseDs);
                        Memory.ReleaseComObject(DfGrRmkDs);
                        Memory.ReleaseComObject(DfGrNamDs);
                        Memory.ReleaseComObject(DfGrCodDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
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
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// After a record is loaded into the form, the object reads it and LoadToFormAfterLoad
        /// fills the rest of the form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);

                IDefect udo = UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.BO_Defects) as IDefect;
                ((udo as UIUDOBean)).LoadFromForm(oForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(oForm);
                // Writing values during the load may leave the form marked as changed. Setting OK
                // mode marks the loaded record as unchanged, while view mode is left alone.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    oForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load can't be refused, so errors are only shown on the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is exactly DORBEFEN_Defect, the same type
        /// named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Defect";
        }
    }
}
