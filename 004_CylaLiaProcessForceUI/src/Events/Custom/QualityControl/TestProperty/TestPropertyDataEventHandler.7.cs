/*
 * Handles SAP Business One data events for forms of type DORBEFEN_TestPrp, the only type
 * HandleEvent accepts. Before an add, update or delete, each handler gets a test property document
 * from UdoFactoryClass, fills it from the form and lets it validate. If that check fails or an
 * exception is thrown, the handler refuses the event with a translated message. After an add, and
 * after a delete passes its check, the four user data sources TsGrCodDs, TsGrNamDs, TsGrRmkDs and
 * TsPrUseDs are cleared. The update handlers share the tempForm and tempUdo fields, so
 * OnFormDataUpdateBefore must run before OnFormDataUpdateAfter.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        { }

        /// <summary>
        /// Fills a fresh document from the form and asks LoadToFormBeforeAdd to validate it. A
        /// false result cancels the add, and the message carries the document's ErrorDescription.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops the form redrawing while the document reads and writes it; the
                // finally block always unfreezes it, even when an exception is thrown.
                tempForm.Freeze(true);

                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // An exception also cancels the add, with the exception text as the message, and
                // is registered with the exception handler.
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after the add has succeeded and resets the four user data sources to empty strings.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form theFormObject = businessObjectInfo.CurrentForm;

            // The data source objects are fetched before the try block so that the finally block
            // can release each of them.
            var datasources = theFormObject.DataSources;
            var ds = datasources.UserDataSources;
            var TsGrCodDs = ds.Item("TsGrCodDs");
            var TsGrNamDs = ds.Item("TsGrNamDs");
            var TsGrRmkDs = ds.Item("TsGrRmkDs");
            var TsPrUseDs = ds.Item("TsPrUseDs");

            try
            {
                theFormObject.Freeze(true);

                TsGrCodDs.ValueEx = "";
                TsGrNamDs.ValueEx = "";
                TsGrRmkDs.ValueEx = "";
                TsPrUseDs.ValueEx = "";
            }
            finally
            {
                theFormObject.Freeze(false);
                // Releases the objects in reverse order of acquisition: items first, then the
                // collection, then the form.
                Memory.ReleaseComObject(TsPrUseDs);
                Memory.ReleaseComObject(TsGrRmkDs);
                Memory.ReleaseComObject(TsGrNamDs);
                Memory.ReleaseComObject(TsGrCodDs);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(datasources);
                Memory.ReleaseComObject(theFormObject);
            }
        }

        /// <summary>
        /// Unlike the other handlers, stores the form and document in the tempForm and tempUdo
        /// fields and has no finally block. On success the form stays frozen and unreleased, for
        /// OnFormDataUpdateAfter to use.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;            
                tempForm.Freeze(true);

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    // On refusal the form is unfrozen here, because this method has no finally
                    // block that would do it.
                    tempForm.Freeze(false);
                }

            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // tempForm can be null if the exception comes before it is assigned, for example
                // after a previous OnFormDataUpdateAfter set it to null.
                if (tempForm != null)
                    tempForm.Freeze(false);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
        }

        /// <summary>
        /// Writes the document that was validated before the update back onto the same form with
        /// LoadToForm, then unfreezes the form. The fields must have been set by
        /// OnFormDataUpdateBefore.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {   
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // An after-event is not cancelled, so the error is shown on the status bar instead
                // of through SetBubbleEvent.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
            finally
            {
                // Releases the shared form and sets the field to null, ending the update cycle
                // that OnFormDataUpdateBefore started.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Asks the document's CanDelete whether this record may be deleted. A refusal cancels the
        /// delete with a translated message; otherwise the four user data sources are cleared and
        /// the delete goes on.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                if (!tempUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    // The nested finally block releases only the data source objects; the outer
                    // finally block unfreezes and releases the form.
                    var datasources = tempForm.DataSources;
                    var ds = datasources.UserDataSources;
                    var TsGrCodDs = ds.Item("TsGrCodDs");
                    var TsGrNamDs = ds.Item("TsGrNamDs");
                    var TsGrRmkDs = ds.Item("TsGrRmkDs");
                    var TsPrUseDs = ds.Item("TsPrUseDs");

                    try
                    {
                        TsGrCodDs.ValueEx = "";
                        TsGrNamDs.ValueEx = "";
                        TsGrRmkDs.ValueEx = "";
                        TsPrUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(TsPrUseDs);
                        Memory.ReleaseComObject(TsGrRmkDs);
                        Memory.ReleaseComObject(TsGrNamDs);
                        Memory.ReleaseComObject(TsGrCodDs);
                        Memory.ReleaseComObject(ds);
                        Memory.ReleaseComObject(datasources);
                    }
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// After a record loads, builds the document from the form and passes the same form to
        /// LoadToFormAfterLoad.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty.ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Any mode other than view mode, such as update mode, is set to OK mode, while a
                // form in view mode keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (System.Exception ex)
            {
                // Load errors are reported on the status bar and registered; the event is not
                // refused.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, ex: ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Limits this handler to forms whose FormTypeEx is exactly DORBEFEN_TestPrp, the same key
        /// given to the EnableEvent attribute.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }
    }
}
