/*
 * Handles the data events of the form whose type is "DORBEFEN_Inspector", which HandleEvent
 * accepts. Before an add, update or delete, a handler gets an inspector document from the factory
 * and fills it from the form. The event is then cancelled with SetBubbleEvent and a translated
 * message if the document rejects the data or an exception is thrown. Updates span two events:
 * OnFormDataUpdateBefore keeps the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter writes the document back to the form and releases it. Most handlers freeze
 * the form while working and release the COM references they take.
 */
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Inspector")]
    partial class InspectorDataEventHandler :
      CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorDataEventHandler()
        { }
        /// <summary>
        /// Runs before the record is saved, so cancelling the bubble stops the add.
        /// </summary>
        override public void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads it and
                    // writes to it. The finally block unfreezes the form on every path.
                    Form.Freeze(true);
                    IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocInspector);
                    (udo as UIUDOBean).LoadFromForm(Form);
                    // A false result from LoadToFormBeforeAdd cancels the add, and the document's
                    // ErrorDescription becomes the message text.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(Form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception ee)
                {
                    // An exception also cancels the add, so a failed check never lets the record
                    // through. It is then registered with the exception handler.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ee.Message));
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }
                finally
                {
                    Form.Freeze(false);
                    // Releases the COM reference to the form taken from businessObjectInfo. The
                    // form must not be used after this.
                    Memory.ReleaseComObject(Form);
                }
            }
        }

        /// <summary>
        /// Runs after a successful add and clears the seven user data sources, so their values do
        /// not remain on the form. Failures here only reach the status bar because the add cannot
        /// be cancelled any more.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                SAPbouiCOM.DataSource dataSources = Form.DataSources;
                SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                try
                {
                    userDataSources.Item("InEmpFrDs").ValueEx = "";
                    userDataSources.Item("InEmpScDs").ValueEx = "";
                    userDataSources.Item("InEmpLsDs").ValueEx = "";
                    userDataSources.Item("InGrCodDs").ValueEx = "";
                    userDataSources.Item("InGrNamDs").ValueEx = "";
                    userDataSources.Item("InGrRmkDs").ValueEx = "";
                    userDataSources.Item("InWhsCdDs").ValueEx = "";
                }
                catch (Exception ee)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ee.Message);
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }
                finally
                {
                    // Releases the COM objects in the reverse order they were taken: data sources,
                    // then the form.
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(Form);
                }
            }
        }
        /// <summary>
        /// Keeps the form and the filled document in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. On success tempForm is deliberately left unreleased.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocInspector);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        // On rejection the update is cancelled, and tempForm is released and
                        // nulled here because no after-event will use it.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception ee)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message));
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                    // The null check covers an exception thrown before or while tempForm was
                    // assigned.
                    if (tempForm != null)
                    {
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
            }
        }
        /// <summary>
        /// Relies on OnFormDataUpdateBefore having stored tempForm and tempUdo for the same update.
        /// It writes the document's data back to the form after the save.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                try
                {
                    tempForm.Freeze(true);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ee)
                {
                    // Unfreezes the form here because the unfreeze in the try block is skipped
                    // when LoadToForm throws.
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }
                finally
                {
                    // Releases and clears tempForm on every path, so the next update starts with a
                    // fresh form reference.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Runs before a delete and cancels it when the document's CanDelete returns false.
        /// Otherwise it clears the same seven user data sources as after an add.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocInspector);
                    (udo as UIUDOBean).LoadFromForm(Form);
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        SAPbouiCOM.DataSource dataSources = Form.DataSources;
                        SAPbouiCOM.UserDataSources userDataSources = dataSources.UserDataSources;
                        try
                        {
                            userDataSources.Item("InEmpFrDs").ValueEx = "";
                            userDataSources.Item("InEmpScDs").ValueEx = "";
                            userDataSources.Item("InEmpLsDs").ValueEx = "";
                            userDataSources.Item("InGrCodDs").ValueEx = "";
                            userDataSources.Item("InGrNamDs").ValueEx = "";
                            userDataSources.Item("InGrRmkDs").ValueEx = "";
                            userDataSources.Item("InWhsCdDs").ValueEx = "";
                        }
                        catch { }
                        finally
                        {
                            // Only the data sources are released here. The outer finally block
                            // releases the form.
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ee)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ee.Message));
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }
                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Form);
                }
            }
        }

        /// <summary>
        /// Runs after a record is loaded and lets the document adjust the form through
        /// LoadToFormAfterLoad. Errors only reach the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            {
                SAPbouiCOM.Form Form = businessObjectInfo.CurrentForm;
                try
                {
                    Form.Freeze(true);
                    IInspector udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DocInspector);
                    (udo as UIUDOBean).LoadFromForm(Form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(Form);
                    // Setting OK mode keeps the form from showing the loaded record as changed
                    // after the document's writes. A form in view mode is left as it is.
                    if (Form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        Form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ee)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ee.Message);
                    ExceptionHandler.RegisterError(ee.Message, true, ee);
                }
                finally
                {
                    Form.Freeze(false);
                    Memory.ReleaseComObject(Form);
                }

            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx exactly equals "DORBEFEN_Inspector". The comparison is
        /// ordinal and case-sensitive, so other forms are not handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
        }

    }
}
