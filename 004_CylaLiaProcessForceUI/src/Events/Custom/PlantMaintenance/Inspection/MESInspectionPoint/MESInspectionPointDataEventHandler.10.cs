/*
 * Handles the data events of forms whose type is DORBEFEN_MESInspPoint: before add, before delete,
 * after load and before update. Each handler gets a new MES inspection point document from the
 * factory and fills it from the current form. It then calls the document's hook for that stage. A
 * false result or an exception cancels the action through SetBubbleEvent with a message. Every
 * handler freezes the form while it works and, in its finally block, unfreezes it and releases the
 * form's COM object.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Inspection.MESInspectionPoint;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.MESInspectionPoint
{
    [EnableEvent("DORBEFEN_MESInspPoint")]
    internal class MESInspectionPointDataEventHandler : ApplicationDataEvent
    {
        public MESInspectionPointDataEventHandler() { }

        /// <summary>
        /// The add is cancelled when LoadToFormBeforeAdd returns false, and the document's
        /// ErrorDescription fills in the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // If the factory returns another type, the as cast yields null, the next line
                // throws, and the catch cancels the add.
                var obj = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MESInspectionPoint) as IMESInspectionPoint);
                (obj as UIUDOBean).LoadFromForm(form, true);
                if (!(obj as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        /// <summary>
        /// The delete goes ahead only if CanDelete returns true. Before it does, three user data
        /// sources on the form are blanked.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MESInspectionPoint);
                (obj as UIUDOBean).LoadFromForm(form, true);
                if (!obj.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    // CLEAR MANUAL INSPECTION CODE FOR DELETION!
                    var dataSource = form.DataSources;
                    // The DataSources and UserDataSources objects are kept in variables so the
                    // finally block below can release each of them by hand.
                    var userDataSources = dataSource.UserDataSources;
                    UserDataSource MICode = userDataSources.Item("MICodeDS");
                    UserDataSource PointId = userDataSources.Item("PointIdDS");
                    UserDataSource AspPntId = userDataSources.Item("AspPntIdDS");

                    // Any failure while blanking the fields is swallowed, so it cannot cancel a
                    // delete that CanDelete has allowed.
                    try
                    {
                        MICode.ValueEx = "";
                        PointId.ValueEx = "";
                        AspPntId.ValueEx = "";

                    }
                    catch { }
                    finally
                    {
                        // These are released in reverse order of how they were fetched. The form
                        // itself is released by the outer finally.
                        Memory.ReleaseComObject(AspPntId);
                        Memory.ReleaseComObject(PointId);
                        Memory.ReleaseComObject(MICode);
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
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IMESInspectionPoint obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MESInspectionPoint);
                (obj as UIUDOBean).LoadFromForm(form, true);
                (obj as UIUDOBean).LoadToFormAfterLoad(form);
                // If writing to the form after the load left it in update mode, it is set back to
                // OK mode so the record that was just loaded does not show as changed.
                if (form.Mode == BoFormMode.fm_UPDATE_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // This handler sets no bubble event. The error is only shown on the status bar and
                // registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose FormTypeEx exactly equals this string are handled, and the match
            // is case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_MESInspPoint";
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            // The document is created outside the try, so an exception from the factory is not
            // caught here and the form is neither frozen nor released.
            object obj = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.MESInspectionPoint);
            try
            {
                form.Freeze(true);
                (obj as UIUDOBean).LoadFromForm(form, true);
                (obj as UIUDOBean).LoadToFormBeforeUpdate(form);
            }
            catch (Exception ex)
            {
                // The update is cancelled with the exception's raw message, which is not
                // translated.
                SetBubbleEvent(false, ex.Message);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
    }
}
