/*
 * Validates and prepares form data for test property group documents around the add, update,
 * delete and load events of a SAP Business One form. Each handler creates a test property group
 * object from the factory and fills it from the current form with LoadFromForm. It then lets the
 * object check or rewrite the form. A failed check or an exception becomes a translated message
 * passed to SetBubbleEvent with false, or is shown on the status bar in the after-events. An
 * update spans two calls: OnFormDataUpdateBefore stores the form and object in the shared tempForm
 * and tempUdo fields, and OnFormDataUpdateAfter reuses them, so it relies on the before-event
 * having run first.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestPropertyGroup;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestPropertyGroup
{
    [EnableEvent("DORBEFEN_TestPrpGrp")]
    internal partial class TestPropertyGroupDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyGroupDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved. The result of LoadToFormBeforeAdd decides whether the
        /// add goes on, and a false result reports the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var pForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads and writes its
                    // items, and the finally block unfreezes it even when loading throws.
                    pForm.Freeze(true);
                    // CreateDocument is called with an empty first argument and the
                    // TestPropertyGroup object type. The cast to UIUDOBean is needed to reach
                    // LoadFromForm and the LoadToForm methods.
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestPropertyGroup);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(pForm, true);

                    if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(pForm))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                                                                              tempUdo.ErrorDescription));
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception is handled like a failed check, with the exception text in
                    // place of ErrorDescription, and it is also logged through RegisterError.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    pForm.Freeze(false);

                    // After unfreezing, the form's COM object is released, so pForm must not be
                    // used after this line.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(pForm);
                }
            }
            catch (System.Exception)
            {
                // Only exceptions from reading CurrentForm reach this point, and they are rethrown
                // unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assign the shared fields rather than locals, because OnFormDataUpdateAfter
                // needs the same form and object once the update is saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestPropertyGroup);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                // A false result from LoadToFormBeforeUpdate stops the update with the object's
                // ErrorDescription.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                                                                          tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the stored object back onto the stored form after saving. Errors here only go to
        /// the status bar, and SetBubbleEvent is not called.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var pForm = businessObjectInfo.CurrentForm;
                try
                {
                    pForm.Freeze(true);
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestPropertyGroup);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(pForm, true);

                    // CanDelete decides whether the record may be removed. A false result blocks
                    // the delete with a fixed message rather than the object's ErrorDescription.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    pForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs after a record is read into the form and lets the object adjust the form through
        /// LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var pForm = businessObjectInfo.CurrentForm;
                try
                {
                    pForm.Freeze(true);
                    ITestPropertyGroup tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.TestPropertyGroup);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(pForm, true);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(pForm);

                    // Setting OK mode keeps the values written by LoadToFormAfterLoad from leaving
                    // the form in a changed mode, while forms in view mode keep that mode.
                    if (pForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        pForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (System.Exception ex)
                {
                    // Load errors are only shown on the status bar and are not logged through
                    // RegisterError.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                }
                finally
                {
                    pForm.Freeze(false);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_TestPrpGrp are handled here.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrpGrp");
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }
}
