/*
 * Handles data events for forms of type DORBEFEN_Trade, pairing each add, update and delete with a
 * Before and an After handler. Each Before handler stores the current form and a new Trade
 * document in the shared TemporaryForm and TemporaryUdo members. It then freezes the form and
 * loads the form's data into that document. The matching After handler reports the outcome to the
 * same document, then unfreezes and releases the form. Before must therefore run before its After,
 * with nothing replacing those members in between; any exception in a Before handler cancels the
 * action with the exception text.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Trade;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Trade
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Trade")]
    partial class TradeDataEventHandler : ApplicationDataEvent
    {
        public TradeDataEventHandler()
        {
        }

        /// <summary>
        /// Loads the form into the document with the true flag, then hands the form back through
        /// LoadToFormBeforeAdd. On success the form stays frozen and referenced until
        /// OnFormDataAddAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm; //takes current form
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade); //takes UDO

            try
            {
                // Stops the form from redrawing while the document works on it; the freeze ends
                // either in the catch below or in the After handler.
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
            }
            catch (System.Exception exc)
            {
                // On failure the form is unfrozen and released here, because cancelling the add
                // means no After handler will do it.
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, exc.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Works on the document and form stored by OnFormDataAddBefore; ActionSuccess tells the
        /// document whether the add went through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                // Runs whether or not AfterAdd throws, ending the freeze begun in the Before
                // handler.
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Follows the same steps as the add handler, but calls LoadToFormBeforeUpdate after
        /// loading the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm; //takes current form
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade); //takes UDO

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
            }
            catch (System.Exception exc)
            {
                TemporaryForm.Freeze(false);
                this.SetBubbleEvent(false, exc.Message);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// AfterUpdate is told the outcome every time. Only a successful update writes the document
        /// back to the form and sets the "Load" user data source to "2".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                // Returning inside the try still runs the outer finally, so a failed update also
                // unfreezes and releases the form.
                if (!businessObjectInfo.ActionSuccess)
                    return;
                (TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                var dataSources = TemporaryForm.DataSources;
                UserDataSources userSources = dataSources.UserDataSources;
                try
                {
                    // Item throws when no source named "Load" exists. The catch then adds one as a
                    // short number of length 5, so either path leaves the value at "2".
                    var source = userSources.Item("Load");
                    try
                    {
                        source.ValueEx = "2";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source);
                    }
                }
                catch
                {
                    var source = userSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    try
                    {
                        source.ValueEx = "2";
                    }
                    finally
                    {
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(source);
                    }
                }
                finally
                {
                    // Runs after either branch, releasing the user data source collection before
                    // the form's data sources.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Unlike add and update, the form is loaded without the true flag. A false CanDelete
        /// cancels the delete with a translated message that includes the document's Code.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            TemporaryForm = businessObjectInfo.CurrentForm; //takes current form
            TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade); //takes UDO

            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                if (!TemporaryUdo.CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_Trade_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (System.Exception exc)
            {
                // An exception while checking also cancels the delete.
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // The form is released here only when the delete was cancelled; otherwise the
                // reference is kept for OnFormDataDeleteAfter to release.
                if (!this.GetBubbleEvent())
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Reports the delete outcome to the stored document, then unfreezes and releases the
        /// stored form.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(TemporaryForm);
            }
        }

        /// <summary>
        /// Uses a local form and a local TemporaryUdo that hides the member of that name, so
        /// loading a record leaves the state shared between Before and After handlers untouched.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm; //takes current form
            ITrade TemporaryUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Trade); //takes UDO

            try
            {
                form.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(form);
                (TemporaryUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // A loaded form not in view mode is set to OK mode; for example, a form left in
                // update mode after loading becomes OK, while view mode is kept.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception exc)
            {
                ExceptionHandler.RegisterErrorAndDisplay(exc.Message, true, exc);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the "DORBEFEN_Trade" form type is handled; events from other forms are passed
            // over.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Trade";
        }
    }
}
