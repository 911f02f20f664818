/*
 * Handles add, update, delete and load data events for the form type "DORBEFEN_TestPrp" by
 * building a test property document from the form's current contents and letting it validate or
 * refill the form. A failed check or any exception cancels the pending action through
 * SetBubbleEvent with a translated message, so the data is not written. Add, delete and load each
 * do their work within one call. Update is split across two calls: the before-update call stores
 * the form and document in instance members, and the after-update call reads them back. After an
 * add, and before an allowed delete, the user data sources "TsGrCodDs", "TsGrNamDs", "TsGrRmkDs"
 * and "TsPrUseDs" are cleared.
 */
using System;

using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;

using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent(@"DORBEFEN_TestPrp")]
    partial class TestPropertyDataEventHandler : ApplicationDataEvent
    {
        public TestPropertyDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze stops the form redrawing while the document reads and rewrites it,
                // and the finally block always lifts it.
                form.Freeze(true);

                // The document is filled from the form and not from the database, because the
                // record being added does not exist there yet.
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // A false result keeps the add from going through, and the document's
                // ErrorDescription becomes the message shown.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_AddError", e.Message));
                // The failure is logged here as well as shown, since the cancelled event only
                // reports the message.
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                // The form's COM reference is released once the handler is done with it.
                form.ReleaseComObject();
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            SAPbouiCOM.DataSource ds = form.DataSources;
            SAPbouiCOM.UserDataSources ussource = ds.UserDataSources;

            // These four user data sources are not bound to the saved record, so they are reset by
            // hand after a successful add.
            SAPbouiCOM.UserDataSource TsGrCod = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrCodDs");
            SAPbouiCOM.UserDataSource TsGrNam = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrNamDs");
            SAPbouiCOM.UserDataSource TsGrRmk = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrRmkDs");
            SAPbouiCOM.UserDataSource Usg = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsPrUseDs");

            try
            {
                form.Freeze(true);

                TsGrCod.ValueEx = "";
                TsGrNam.ValueEx = "";
                TsGrRmk.ValueEx = "";
                Usg.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);

                // COM objects are released in the reverse order they were obtained: the four
                // sources, then the collection, the data sources and the form.
                Usg.ReleaseComObject();
                TsGrRmk.ReleaseComObject();
                TsGrNam.ReleaseComObject();
                TsGrCod.ReleaseComObject();
                ussource.ReleaseComObject();
                ds.ReleaseComObject();
                form.ReleaseComObject();
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is kept in a member and not released here, because
                // OnFormDataUpdateAfter uses it again.
                tempForm = businessObjectInfo.CurrentForm;
                // This freeze is not lifted in this method; OnFormDataUpdateAfter lifts it once
                // the update is done.
                tempForm.Freeze(true);

                // The document built here is kept in tempUdo so the after-update step can write it
                // back to the form.
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

            }
            catch (Exception e)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_UpdateError", e.Message));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
       }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo earlier in the same
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                // The freeze is lifted on both the success and the error paths, so the form does
                // not stay frozen after a failed reload.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                // If CanDelete returns false, the delete is blocked and the user data sources are
                // left as they are.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    SAPbouiCOM.DataSource ds = form.DataSources;
                    SAPbouiCOM.UserDataSources ussource = ds.UserDataSources;

                    SAPbouiCOM.UserDataSource TsGrCod = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrCodDs");
                    SAPbouiCOM.UserDataSource TsGrNam = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrNamDs");
                    SAPbouiCOM.UserDataSource TsGrRmk = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsGrRmkDs");
                    SAPbouiCOM.UserDataSource Usg = (SAPbouiCOM.UserDataSource)ussource.Item(@"TsPrUseDs");

                    // The inner finally releases the source objects even if clearing one of them
                    // throws; the outer catch then cancels the delete.
                    try
                    {
                        TsGrCod.ValueEx = "";
                        TsGrNam.ValueEx = "";
                        TsGrRmk.ValueEx = "";
                        Usg.ValueEx = "";
                    }
                    finally
                    {
                        Usg.ReleaseComObject();
                        TsGrRmk.ReleaseComObject();
                        TsGrNam.ReleaseComObject();
                        TsGrCod.ReleaseComObject();
                        ussource.ReleaseComObject();
                        ds.ReleaseComObject();
                    }
                }
            }
            catch (Exception exception)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(@"DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // The document is built from data just loaded into the form, and
                // LoadToFormAfterLoad lets it update the form from that data.
                ITestProperty tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProperty);
                (tempUdo as UIUDOBean).LoadFromForm(form, true);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // Loading sets the form to OK mode so it does not count as changed, but a form in
                // view mode stays read-only.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

            }
            catch (Exception e)
            {
                // Load errors only go to the status bar, since no pending action is left to cancel
                // once the data is loaded.
                StatusBarTools.DisplayErrorMessage(@"DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }


        /// <summary>
        /// Restricts this handler to events raised by forms of the DORBEFEN_TestPrp type.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == @"DORBEFEN_TestPrp";
        }
    }
}
