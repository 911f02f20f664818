/*
 * Reacts to SAP Business One data events on the test protocol template form, whose form type
 * HandleEvent matches against TestProtocolTemplateScreenList.Get. Before add, update and delete, a
 * UDO document is built by UdoFactoryClass, filled from the form and asked to validate or check
 * deletion; a failure cancels the event through SetBubbleEvent with a translated message. After an
 * add, and before an allowed delete, the template group name and use user data sources are
 * cleared; after a load, the UDO fills the form and FormTools sets control states. An update spans
 * two calls that share the tempForm and tempUdo fields: the before handler stores them and the
 * after handler reuses and releases them, so the after handler depends on the before one having
 * run first. The add, delete and load handlers freeze the form while working, and every handler
 * releases the COM objects it took.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocolTemplate;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.Core.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocolTemplate {
    [EnableEvent("DORBEFEN_TestTempl")]
    partial class TestProtocolTemplateDataEventHandler:ApplicationDataEvent {
        public TestProtocolTemplateDataEventHandler() {
            
        }
        /// <summary>
        /// Validates the new record: LoadFromForm copies form values into the UDO, then
        /// LoadToFormBeforeAdd returns false when the data is rejected, and the add is cancelled
        /// with the UDO's ErrorDescription. Any exception also cancels the add and is registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument(TestProtocolTemplateScreenList.Get ,ObjectTypes.DORBEFEN_QUAC_SPC_Tem);
                ((UIUDOBean)udo).LoadFromForm(form);
                if (((UIUDOBean)udo).LoadToFormBeforeAdd(form) == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",udo.ErrorDescription));
            } catch (Exception ex) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                // Placed in finally so the form is unfrozen and released even when validation
                // throws.
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After an add, blanks the TemGrNmDs and TemUseDs user data sources so the next entry
        /// starts empty. Errors while clearing are swallowed, since the add has already happened.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            DataSource dataSource = form.DataSources;
            UserDataSources userDataSources = dataSource.UserDataSources;
            UserDataSource tempGroupName = userDataSources.Item("TemGrNmDs");
            UserDataSource tempUse = userDataSources.Item("TemUseDs");
            try {
                form.Freeze(true);
                tempGroupName.ValueEx = "";
                tempUse.ValueEx = "";
            } catch {
            } finally {
                form.Freeze(false);
                // Released in reverse order of acquisition, each child before the collection it
                // came from.
                Memory.ReleaseComObject(tempUse);
                Memory.ReleaseComObject(tempGroupName);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Keeps the form and UDO in fields rather than locals because OnFormDataUpdateAfter reuses
        /// the same UDO to write values back. The form is not released here; that happens at the
        /// end of the after handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(TestProtocolTemplateScreenList.Get, ObjectTypes.DORBEFEN_QUAC_SPC_Tem);
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm) == false)
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",((IUDOBean)tempUdo).ErrorDescription));
            } catch (Exception ex) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The first block pushes the UDO state built before the update back onto the stored form.
        /// Its errors only go to the status bar, because the update can no longer be cancelled at
        /// this point.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo) {
            try {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            } catch (Exception ex) {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            };

            Form form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                // Only a successful update switches the form to OK mode and sets the Load flag.
                if (businessObjectInfo.ActionSuccess == true)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    // Item throws when "Load" does not exist yet, so the catch creates it as a
                    // short number of size 5 and then sets it; later calls find it and stay on the
                    // try path.
                    try
                    {
                        userDataSources.Item("Load").Value = "1";
                    }
                    catch
                    {
                        userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        userDataSources.Item("Load").Value = "1";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
            } finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
                // Ends the life of the form stored by the before handler, so tempForm must not be
                // used again until the next update sets it.
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// CanDelete on the UDO filled from the form decides whether the delete goes ahead; a false
        /// result cancels it with a translated message and returns, and the finally still unfreezes
        /// and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument(TestProtocolTemplateScreenList.Get,  ObjectTypes.DORBEFEN_QUAC_SPC_Tem);
                ((UIUDOBean)udo).LoadFromForm(form);
                if (udo.CanDelete() == false) {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                } else {
                    // When deletion is allowed, the template group name and use data sources are
                    // cleared; as in the add-after handler, errors while clearing are ignored.
                    DataSource dataSource = form.DataSources;
                    UserDataSources userDataSources = dataSource.UserDataSources;
                    UserDataSource tempGroupName = userDataSources.Item("TemGrNmDs");
                    UserDataSource tempUse = userDataSources.Item("TemUseDs");
                    try {
                        tempGroupName.ValueEx = "";
                        tempUse.ValueEx = "";
                    } catch {
                    } finally {
                        Memory.ReleaseComObject(tempUse);
                        Memory.ReleaseComObject(tempGroupName);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }

                }

            } catch (Exception ex) {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record is loaded, the UDO reads the form, LoadToFormAfterLoad writes its values
        /// back, and FormTools adjusts the controls from the UDO.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo) {
            Form form = businessObjectInfo.CurrentForm;
            try {
                form.Freeze(true);
                ITestProtocolTemplate udo = UdoFactoryClass.CreateDocument(TestProtocolTemplateScreenList.Get, ObjectTypes.DORBEFEN_QUAC_SPC_Tem);
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToFormAfterLoad(form);
                FormTools.SetControlsOnQCTestProtocolTemplateForm(form, udo);

                // View mode is kept so a read-only form stays read-only; any other mode becomes OK
                // so the freshly loaded record is shown as unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            } catch (Exception ex) {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            } finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Restricts every handler in this class to events whose FormTypeEx equals
        /// TestProtocolTemplateScreenList.Get.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) {
            return businessObjectInfo.FormTypeEx == TestProtocolTemplateScreenList.Get;
        }
    }
}
