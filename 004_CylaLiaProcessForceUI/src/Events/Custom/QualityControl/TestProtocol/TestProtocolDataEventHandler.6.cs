/*
 * Runs the add, update, delete and load data events of the test protocol form, using an
 * ITestProtocol document built from the form's current values. Before add, update and delete, the
 * document checks or prepares the data, and a false result or an exception cancels the action
 * through SetBubbleEvent(false, ...) with a translated message. Update spans two events that share
 * the tempForm and tempUdo properties. OnFormDataUpdateBefore fills them and leaves the form
 * frozen when it succeeds, and OnFormDataUpdateAfter writes the document back, unfreezes the form
 * and releases it. The other handlers freeze the form while they work and unfreeze it and release
 * its COM objects in finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.UI.Forms.Custom.QualityControl.TestProtocol;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using BoFormMode = SAPbouiCOM.BoFormMode;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    /// <summary>
    /// The event name here is the same string that HandleEvent compares against the form type.
    /// </summary>
    [EnableEvent("DORBEFEN_TestPrcl")]
    class TestProtocolDataEventHandler : ApplicationDataEvent
    {
        public TestProtocolDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a document from the form and calls LoadToFormBeforeAdd. A false result cancels
        /// the add, with the document's ErrorDescription in the message. An exception also cancels
        /// the add, but it is registered with ExceptionHandler rather than thrown to the caller.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document reads and writes its
                    // controls. The finally block below unfreezes the form and releases it on
                    // every path, including after an exception.
                    form.Freeze(true);

                    // A new document is created for each event, so nothing from an earlier add
                    // carries into this one.
                    ITestProtocol TestProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                    // The document must hold the form's current values before LoadToFormBeforeAdd
                    // can check them.
                    TestProtocol.LoadFromForm(form, true);

                    if (!TestProtocol.LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", TestProtocol.ErrorDescription));
                    }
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
            catch (Exception ex)
            {
                // A bare throw rethrows with the original stack trace. Cancelling with a message
                // is done only by the inner catch.
                throw;
            }
            finally { }
        }

        /// <summary>
        /// After a successful add, this updates which controls are enabled and blanks ten user data
        /// sources, so lookup values from the saved record do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSource = form.DataSources;
                SAPbouiCOM.UserDataSources dataSources = dataSource.UserDataSources;

                // Item throws if no user data source has that UID. These lookups run outside the
                // inner try, so such an error reaches the outer catch and is rethrown to the
                // caller.
                UserDataSource TPlGrTCDs = dataSources.Item("TPlGrTCDs");
                UserDataSource TPlGrNmDs = dataSources.Item("TPlGrNmDs");
                UserDataSource TplOTCDs = dataSources.Item("TplOTCDs");
                UserDataSource TPlItNmDs = dataSources.Item("TPlItNmDs");
                UserDataSource TPlItUmDs = dataSources.Item("TPlItUmDs");
                UserDataSource TPlRvNmDs = dataSources.Item("TPlRvNmDs");
                UserDataSource TPlWhNmDs = dataSources.Item("TPlWhNmDs");
                UserDataSource TPlTTTCDs = dataSources.Item("TPlTTTCDs");
                UserDataSource TPlTTNmDs = dataSources.Item("TPlTTNmDs");
                UserDataSource TPlUseDs = dataSources.Item("TPlUseDs");

                // Errors raised while clearing are swallowed with no message. The finally block
                // still unfreezes the form and releases the objects.
                try
                {
                    form.Freeze(true);
                    // A failed add keeps the unsaved record on the form, with its lookup values.
                    if (!businessObjectInfo.ActionSuccess)
                        return;

                    // Enabled states are set before the lookup values are blanked.
                    TestProtocolForm.SetControlsEnabled(form);

                    TPlGrTCDs.ValueEx = "";
                    TPlGrNmDs.ValueEx = "";
                    TplOTCDs.ValueEx = "";
                    TPlItNmDs.ValueEx = "";
                    TPlItUmDs.ValueEx = "";
                    TPlRvNmDs.ValueEx = "";
                    TPlWhNmDs.ValueEx = "";
                    TPlTTTCDs.ValueEx = "";
                    TPlTTNmDs.ValueEx = "";
                    TPlUseDs.ValueEx = "";
                }
                catch
                { }
                finally
                {
                    form.Freeze(false);
                    // Objects are released in reverse order of acquisition: each data source
                    // first, then the collections, and the form last.
                    Memory.ReleaseComObject(TPlUseDs);
                    Memory.ReleaseComObject(TPlTTNmDs);
                    Memory.ReleaseComObject(TPlTTTCDs);
                    Memory.ReleaseComObject(TPlWhNmDs);
                    Memory.ReleaseComObject(TPlRvNmDs);
                    Memory.ReleaseComObject(TPlItUmDs);
                    Memory.ReleaseComObject(TPlItNmDs);
                    Memory.ReleaseComObject(TplOTCDs);
                    Memory.ReleaseComObject(TPlGrNmDs);
                    Memory.ReleaseComObject(TPlGrTCDs);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(dataSource);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// These hold the document and form from OnFormDataUpdateBefore until
        /// OnFormDataUpdateAfter. The after handler uses both without a null check, so it depends
        /// on the before handler having set them on this same instance.
        /// </summary>
        ITestProtocol tempUdo { get; set; }

        Form tempForm { get; set; }

        /// <summary>
        /// Stores the form and a document loaded from it in the shared properties, then calls
        /// LoadToFormBeforeUpdate. On success the form stays frozen and tempForm is not released
        /// here; both are handled in OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempForm.Freeze(true);

                    this.tempUdo = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                    tempUdo.LoadFromForm(tempForm, true);

                    // A false result cancels the update and unfreezes at once, because no after
                    // event is expected to undo the freeze.
                    if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        tempForm.Freeze(false);
                    }
                }
                catch (Exception ex)
                {
                    // The same cancel-and-register path as for add, with the freeze undone in this
                    // handler for the same reason.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// Writes the stored document back to tempForm and unfreezes it. The update has already
        /// happened, so errors at this step go to the status bar instead of cancelling anything.
        /// Next, if the update succeeded, the form is set to OK mode and the "Load" user data
        /// source is set to "7". Enabled states are refreshed in either case.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempUdo.LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);

                    if (businessObjectInfo.ActionSuccess)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;

                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources dataSources = dataSource.UserDataSources;
                        try
                        {
                            // Item throws when there is no "Load" source, and the catch then adds
                            // one as a short number of size 5 and sets it. For example, the first
                            // successful update creates the source, and later updates take the
                            // direct path.
                            dataSources.Item("Load").Value = "7";
                        }
                        catch
                        {
                            dataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                            dataSources.Item("Load").Value = "7";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(dataSource);
                        }
                    }

                    // This runs whether the update succeeded or not.
                    TestProtocolForm.SetControlsEnabled(form);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                    // tempForm, held since OnFormDataUpdateBefore, is released here, which ends
                    // the shared state for this update.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// Cancels the delete with a translated message when CanDelete returns false. Otherwise it
        /// refreshes enabled states and blanks the same ten lookup sources as after an add, then
        /// lets the delete continue.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestProtocol TestProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                    TestProtocol.LoadFromForm(form, true);

                    if (!TestProtocol.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These lookups are inside the outer try. A missing UID therefore goes to
                        // the catch below, which cancels the delete with a translated error.
                        SAPbouiCOM.DataSource dataSource = form.DataSources;
                        SAPbouiCOM.UserDataSources dataSources = dataSource.UserDataSources;

                        UserDataSource TPlGrTCDs = dataSources.Item("TPlGrTCDs");
                        UserDataSource TPlGrNmDs = dataSources.Item("TPlGrNmDs");
                        UserDataSource TplOTCDs = dataSources.Item("TplOTCDs");
                        UserDataSource TPlItNmDs = dataSources.Item("TPlItNmDs");
                        UserDataSource TPlItUmDs = dataSources.Item("TPlItUmDs");
                        UserDataSource TPlRvNmDs = dataSources.Item("TPlRvNmDs");
                        UserDataSource TPlWhNmDs = dataSources.Item("TPlWhNmDs");
                        UserDataSource TPlTTTCDs = dataSources.Item("TPlTTTCDs");
                        UserDataSource TPlTTNmDs = dataSources.Item("TPlTTNmDs");
                        UserDataSource TPlUseDs = dataSources.Item("TPlUseDs");

                        try
                        {
                            TestProtocolForm.SetControlsEnabled(form);
                            TPlGrTCDs.ValueEx = "";
                            TPlGrNmDs.ValueEx = "";
                            TplOTCDs.ValueEx = "";
                            TPlItNmDs.ValueEx = "";
                            TPlItUmDs.ValueEx = "";
                            TPlRvNmDs.ValueEx = "";
                            TPlWhNmDs.ValueEx = "";
                            TPlTTTCDs.ValueEx = "";
                            TPlTTNmDs.ValueEx = "";
                            TPlUseDs.ValueEx = "";
                        }
                        catch
                        { }
                        finally
                        {
                            Memory.ReleaseComObject(TPlUseDs);
                            Memory.ReleaseComObject(TPlTTNmDs);
                            Memory.ReleaseComObject(TPlTTTCDs);
                            Memory.ReleaseComObject(TPlWhNmDs);
                            Memory.ReleaseComObject(TPlRvNmDs);
                            Memory.ReleaseComObject(TPlItUmDs);
                            Memory.ReleaseComObject(TPlItNmDs);
                            Memory.ReleaseComObject(TplOTCDs);
                            Memory.ReleaseComObject(TPlGrNmDs);
                            Memory.ReleaseComObject(TPlGrTCDs);
                            Memory.ReleaseComObject(dataSources);
                            Memory.ReleaseComObject(dataSource);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // Any error during the check or the clearing cancels the delete, whereas
                    // clearing errors after an add are only swallowed.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// After a record loads, the document rebuilt from the form calls LoadToFormAfterLoad. The
        /// form is then set to OK mode unless it is in view mode, the combo boxes are filled from
        /// the item and revision, and the enabled states and QC-specific control settings are
        /// applied. There is no event to cancel here, so errors only go to the status bar and the
        /// log.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    ITestProtocol TestProtocol = (ITestProtocol)UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                    TestProtocol.LoadFromForm(form, true);

                    TestProtocol.LoadToFormAfterLoad(form);

                    // View mode is left as it is. Any other mode becomes OK mode once the loaded
                    // values have been written back.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                    // The operation combo is filled from both the item code and the revision code,
                    // and the refers-to combo from the item code only. Both values come from the
                    // document that was just loaded.
                    QualityControlTools.SetOperationComboBox(form, "trsOprCmb", TestProtocol.U_ItemCode, TestProtocol.U_RevCode);
                    QualityControlTools.SetRefersToComboBox(form, "frqRefTCmb", TestProtocol.U_ItemCode,false);

                    TestProtocolForm.SetControlsEnabled(form);

                    // This runs after SetControlsEnabled, so these settings come after the general
                    // enable rules.
                    API.UI.Tools.FormTools.SetControlsOnQCTestProtocolForm(form, TestProtocol);
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }

        /// <summary>
        /// The == comparison is ordinal and case-sensitive, so a form type that differs only in
        /// letter case is not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx is exactly "DORBEFEN_TestPrcl" are handled. All other
                // forms are ignored.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrcl";
            }
            catch (Exception ex)
            {
                throw;
            }
            finally { }
        }
    }
}
