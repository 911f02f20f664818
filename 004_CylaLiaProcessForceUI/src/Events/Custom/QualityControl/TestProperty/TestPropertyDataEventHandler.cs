/*
 * Runs the data events (add, update, delete, load) of the form whose type is "DORBEFEN_TestPrp"
 * through a test property document that the factory creates and fills from the form. Each handler
 * freezes the form while it works and releases the COM objects it obtained. The before-add and
 * before-update handlers cancel the event through SetBubbleEvent, with a translated message, when
 * the document's check returns false or throws. An update spans two calls: update-before stores
 * the form and document in fields and leaves the form frozen, and update-after writes the document
 * back, then unfreezes and releases the form, so it relies on update-before having run on the same
 * instance. After an add, and before an allowed delete, four user data sources are blanked.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using SAPbouiCOM;
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;
using CylaLia.Core.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
	/// <summary>
	/// The attribute carries the same form type id that HandleEvent compares against.
	/// </summary>
	[EnableEvent("DORBEFEN_TestPrp")]
	internal class TestPropertyDataEventHandler	: ApplicationDataEvent
	{
		public TestPropertyDataEventHandler()
			: base()
		{
		}

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // A new document is built for each event, and LoadFromForm copies the form's
                // current values into it; a false result from LoadToFormBeforeAdd cancels the add
                // and puts the document's ErrorDescription in the message.
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CS_TESTPROPERTY);
                udo.LoadFromForm(form, true);
                if (!udo.LoadToFormBeforeAdd(form))
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception e1)
            {
                // An exception while preparing the data also cancels the add, so the add does not
                // go ahead after a failed check.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", e1.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e1.Message, true, e1);
            }
            finally
            {
                // Runs on success, cancel and exception alike, so the form is never left frozen by
                // this handler.
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources are emptied, so their values do not
        /// stay on the form for the next record.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            DataSources dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs");
            UserDataSource tsGrNamDs = userDataSources.Item("TsGrNamDs");
            UserDataSource tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
            UserDataSource tsPrUseDs = userDataSources.Item("TsPrUseDs");
            try
            {
                form.Freeze(true);
                tsGrCodDs.ValueEx = "";
                tsGrNamDs.ValueEx = "";
                tsGrRmkDs.ValueEx = "";
                tsPrUseDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Releases go in the reverse order of retrieval, from the individual sources out
                // to the form.
                Core.DI.Tools.Memory.ReleaseComObject(tsPrUseDs);
                Core.DI.Tools.Memory.ReleaseComObject(tsGrRmkDs);
                Core.DI.Tools.Memory.ReleaseComObject(tsGrNamDs);
                Core.DI.Tools.Memory.ReleaseComObject(tsGrCodDs);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so the matching update-after handler
                // can reuse them; the freeze set here is lifted there, or here when the update is
                // cancelled, not in a finally block.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CS_TESTPROPERTY);
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e1)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", e1.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e1.Message, true, e1);
                // tempForm can be null here when reading CurrentForm threw and update-after had
                // cleared the field earlier.
                if (tempForm != null)
                    tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// These fields carry state from update-before to update-after. There is one pair per
        /// handler instance, and update-after clears only tempForm.
        /// </summary>
        private ITestProperty tempUdo;
        private Form tempForm;
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Writes the document prepared in update-before back into the form. A null tempUdo
                // or tempForm would throw here, and a null tempForm would also throw again in the
                // catch.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ee)
            {
                // The form is also unfrozen on failure, since a frozen form would stay
                // unresponsive.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ee.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ee.Message, true, ee);
            }
            finally
            {
                // Clearing the field after release means a later update-before must assign a new
                // form before it is used.
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CS_TESTPROPERTY);
                udo.LoadFromForm(form, true);
                // A false result from CanDelete cancels the delete with a fixed message that
                // carries no details from the document.
                if (!udo.CanDelete())
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                else
                {
                    DataSources dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource tsGrCodDs = userDataSources.Item("TsGrCodDs");
                    UserDataSource tsGrNamDs = userDataSources.Item("TsGrNamDs");
                    UserDataSource tsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                    UserDataSource tsPrUseDs = userDataSources.Item("TsPrUseDs");
                    try
                    {
                        // These sources are cleared only when the delete is allowed. If the delete
                        // is cancelled later by other handlers, they stay empty.
                        tsGrCodDs.ValueEx = "";
                        tsGrNamDs.ValueEx = "";
                        tsGrRmkDs.ValueEx = "";
                        tsPrUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(tsPrUseDs);
                        Core.DI.Tools.Memory.ReleaseComObject(tsGrRmkDs);
                        Core.DI.Tools.Memory.ReleaseComObject(tsGrNamDs);
                        Core.DI.Tools.Memory.ReleaseComObject(tsGrCodDs);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception e1)
            {
                // Exceptions, including ones from the data source steps, cancel the delete.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", e1.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e1.Message, true, e1);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.PF_CS_TESTPROPERTY);
                udo.LoadFromForm(form, true);
                // The document is filled from the loaded form, then writes its derived values back
                // into it.
                udo.LoadToFormAfterLoad(form);
                // Writing values can move the form out of OK mode. Resetting it marks the loaded
                // record as unchanged, and view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e1)
            {
                // The record is already loaded, so a failure here is only shown on the status bar
                // and logged, not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e1.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e1.Message, true, e1);
            }
            finally
            {
                form.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form type, so the handlers run for this form
            // only.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
        }

    }
}
