/*
 * Handles the SAPbouiCOM data events of the DORBEFEN_Inspector form by loading the form's values
 * into a new inspector document and letting that document check or rewrite the form. Before an add
 * or update, a failed check sets the bubble event to false with a translated message. After an
 * add, and before an allowed delete, seven user data sources are cleared. An update is split
 * across two calls that share the tempForm and tempUdo fields, so OnFormDataUpdateBefore must run
 * before OnFormDataUpdateAfter. Each handler frees the COM objects it took.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.MenuManagement.EventArgs;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;
using System;

using PostSharp.Extensibility;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector

{
    [EnableEvent("DORBEFEN_Inspector")]
    [Log(
     AttributeTargetMemberAttributes = MulticastAttributes.UserCode | MulticastAttributes.NonAbstract,
     ApplyToStateMachineMoveNext = true,
     ApplyToAnonymousMethods = true)
    ]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new inspector record before it is added. If LoadToFormBeforeAdd returns
        /// false, the document's ErrorDescription goes into the translated add error and the add is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formObject = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document writes back into it.
                // The finally block unfreezes and releases the form on every path, including
                // errors.
                formObject.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctInspector) as IInspector;
                (tempUdo as UIUDOBean).LoadFromForm(formObject, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(formObject))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a failure can't let an unchecked record
                // through. The message is also registered with the exception handler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                formObject.Freeze(false);
                Tools.Memory.ReleaseComObject(formObject);
            }
        }

        /// <summary>
        /// Runs after a successful add. It empties the user data sources, so values from the saved
        /// record are not carried into the next one.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            var dataSourcesCollection = currentForm.DataSources;
            var userDataSourcesCollection = dataSourcesCollection.UserDataSources;
            try
            {
                // Each Item lookup is by name. If one throws, the rest are skipped, the error is
                // shown on the status bar, and the COM objects are still released.
                userDataSourcesCollection.Item("InEmpFrDs").ValueEx = "";
                userDataSourcesCollection.Item("InEmpScDs").ValueEx = "";
                userDataSourcesCollection.Item("InEmpLsDs").ValueEx = "";
                userDataSourcesCollection.Item("InGrCodDs").ValueEx = "";
                userDataSourcesCollection.Item("InGrNamDs").ValueEx = "";
                userDataSourcesCollection.Item("InGrRmkDs").ValueEx = "";
                userDataSourcesCollection.Item("InWhsCdDs").ValueEx = "";
            }
            catch (Exception ex)
            {

                Tools.StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                // Release order is inner to outer: the user data sources, then their collection,
                // then the form.
                Tools.Memory.ReleaseComObject(userDataSourcesCollection);
                Tools.Memory.ReleaseComObject(dataSourcesCollection);
                Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Checks an update. If it passes, the form and the loaded document stay in the fields for
        /// OnFormDataUpdateAfter. If it fails, the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and the inspector object are kept in tempForm and tempUdo because
                // OnFormDataUpdateAfter reads both. That is why this handler releases the form only
                // when the update is cancelled, unlike the add, delete and load handlers.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctInspector) as IInspector;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // The form is not needed after a rejected update. It is released here, and the
                    // field is nulled so a later call can't use a released object.
                    Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
                // The null check avoids releasing twice when the form was already released and
                // cleared before the exception.
                if (tempForm != null)
                {
                    Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Writes the document kept by OnFormDataUpdateBefore back into the same form after the
        /// update. It depends on both fields set there.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm.Freeze(true);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                Tools.StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                // Releasing and nulling the field on every path means each update pair starts with
                // its own form reference.
                Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// A delete goes ahead only if the document built from the form says CanDelete. Otherwise
        /// it is cancelled with a translated message.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var formObject = businessObjectInfo.CurrentForm;
            try
            {
                formObject.Freeze(true);
                var iQualityControlUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctInspector) as IInspector;
                (iQualityControlUdo as UIUDOBean).LoadFromForm(formObject, true);

                if (!iQualityControlUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // These data sources are fetched only on the delete path and are released in
                    // the inner finally block, before the outer block releases the form.
                    var dataSourcesCollection = formObject.DataSources;
                    var userDataSourcesCollection = dataSourcesCollection.UserDataSources;
                    try
                    {
                        // Errors while clearing are caught and ignored here, so they never cancel
                        // a delete that CanDelete allowed.
                        userDataSourcesCollection.Item("InEmpFrDs").ValueEx = "";
                        userDataSourcesCollection.Item("InEmpScDs").ValueEx = "";
                        userDataSourcesCollection.Item("InEmpLsDs").ValueEx = "";
                        userDataSourcesCollection.Item("InGrCodDs").ValueEx = "";
                        userDataSourcesCollection.Item("InGrNamDs").ValueEx = "";
                        userDataSourcesCollection.Item("InGrRmkDs").ValueEx = "";
                        userDataSourcesCollection.Item("InWhsCdDs").ValueEx = "";
                    }
                    catch (Exception)
                    {

                    }
                    finally
                    {
                        Tools.Memory.ReleaseComObject(userDataSourcesCollection);
                        Tools.Memory.ReleaseComObject(dataSourcesCollection);
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception from loading or checking the document cancels the delete and
                // reports the translated delete error.
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                formObject.Freeze(false);
                Tools.Memory.ReleaseComObject(formObject);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and LoadToFormAfterLoad writes its
        /// derived values back.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            var formObject = businessObjectInfo.CurrentForm;
            try
            {
                formObject.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ctInspector) as IInspector;
                (tempUdo as UIUDOBean).LoadFromForm(formObject, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(formObject);
                // View mode is kept. Any other mode is set to OK, so the freshly loaded record,
                // including the values just written, does not show as having unsaved changes.
                if (formObject.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    formObject.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {

                // A load error is only shown on the status bar, because no event is cancelled
                // after a load.
                Tools.StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message);
            }
            finally
            {
                formObject.Freeze(false);
                Tools.Memory.ReleaseComObject(formObject);
            }

        }

        /// <summary>
        /// Only events raised by the DORBEFEN_Inspector form type are handled by this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, and a null FormTypeEx returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }
    }
}
