/*
 * Handles SAP Business One data events for the TestProperty form. Before an add, update or delete,
 * it builds a TestProperty object from the form and lets that object validate the data or check
 * whether it can be deleted. If the object refuses or throws, the event is cancelled through
 * SetBubbleEvent with a translated message. After an add, and before an allowed delete, it blanks
 * four user data sources; after a load it lets the object refill the form and resets the mode.
 * Update is the only flow that keeps state between calls, through the shared tempForm and tempUdo
 * fields.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler() : base()
        {

        }

        /// <summary>
        /// A new TestProperty object is created for this event and filled from the form.
        /// LoadToFormBeforeAdd returns false to refuse the add, and the reason is then in
        /// ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);

                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        // Passing false stops the add, and the translated message carries the
                        // object's ErrorDescription.
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception is treated like a refused validation: the add is cancelled and
                    // the error is also logged through ExceptionHandler.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs whether validation passed, failed or threw, so the form is not left
                    // frozen; the form reference obtained above is released here.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Once the record has been added, the user data sources TsGrCodDs, TsGrNamDs, TsGrRmkDs
        /// and TsPrUseDs are each set to an empty string.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var attGrCodDs = userDataSources.Item("TsGrCodDs") as UserDataSource;
                
                var attGrNamDs = userDataSources.Item("TsGrNamDs") as UserDataSource;
                
                var attGrRmkDs = userDataSources.Item("TsGrRmkDs") as UserDataSource;
                var attPrUseDs = userDataSources.Item("TsPrUseDs") as UserDataSource;

                try
                {
                    form.Freeze(true);

                    attGrCodDs.ValueEx = "";
                    attGrNamDs.ValueEx = "";
                    attGrRmkDs.ValueEx = "";
                    attPrUseDs.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released in reverse order of acquisition: the four data sources
                    // first, then the collections they came from, and the form last.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attPrUseDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrRmkDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrNamDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrCodDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Update is split across two events: the form stays frozen from here until
        /// OnFormDataUpdateAfter, and tempForm/tempUdo are fields shared with that handler. If
        /// validation fails or throws, the freeze set here is released in this method.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in a field so that OnFormDataUpdateAfter can write back to this same form
                // and unfreeze it.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When validation passes, no unfreeze happens in this method;
                // OnFormDataUpdateAfter ends the freeze.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can still be null if reading CurrentForm threw before any update stored
                // a form, so the check keeps the handler from failing a second time.
                if (tempForm != null)
                {
                    tempForm.Freeze(false);
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo: LoadToForm writes the
        /// validated object's values back into the form, and then the freeze started there is
        /// ended.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // The freeze is released before reporting; the update has already happened, so the
                // error goes to the status bar and no SetBubbleEvent call is made.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    // If CanDelete returns false, the delete is cancelled with a fixed translated
                    // message that carries no error detail.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // The four user data sources are cleared only when deletion is allowed,
                        // before the record is removed; the form itself is released by the outer
                        // finally.
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var attGrCodDs = userDataSources.Item("TsGrCodDs") as UserDataSource;

                        var attGrNamDs = userDataSources.Item("TsGrNamDs") as UserDataSource;

                        var attGrRmkDs = userDataSources.Item("TsGrRmkDs") as UserDataSource;
                        var attPrUseDs = userDataSources.Item("TsPrUseDs") as UserDataSource;

                        try
                        {
                            attGrCodDs.ValueEx = "";
                            attGrNamDs.ValueEx = "";
                            attGrRmkDs.ValueEx = "";
                            attPrUseDs.ValueEx = "";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attPrUseDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrRmkDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrNamDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(attGrCodDs);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while checking or clearing also cancels the delete, and the
                    // error is logged.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // Rebuilds the object from the freshly loaded form and lets
                    // LoadToFormAfterLoad write its values back.
                    ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Any mode except view mode, for example fm_UPDATE_MODE, is set to fm_OK_MODE;
                    // fm_VIEW_MODE is kept as it is.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Unlike the before-events, this handler does not call SetBubbleEvent;
                    // failures are shown on the status bar and logged.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;

            }
        }

        /// <summary>
        /// The comparison is an exact, case-sensitive string match on FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events of the DORBEFEN_TestPrp form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }


    }
}
