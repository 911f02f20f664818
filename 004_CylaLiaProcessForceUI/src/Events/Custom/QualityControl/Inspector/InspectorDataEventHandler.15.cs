#pragma warning disable 1591

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.Inspector
{
	using System;
	using global::System.Threading;
	using global::CylaLia.ProcessForce.PostSharp;
	using global::PostSharp.Patterns.Diagnostics;
	using global::CylaLia.Core.Diagnostics;
	using global::CylaLia.Core.Exceptions;
	using global::CylaLia.Core.DI.Database;
	using global::CylaLia.Core.Common;
	using global::CylaLia.Core.Translations;
	using global::CylaLia.Core.DI.Tools;
	using global::CylaLia.Core.UI.Attributes;
	using global::CylaLia.Core.UI.Events;
	using global::CylaLia.Core.UI.Tools;
	using global::CylaLia.ProcessForce.API.Core;
	using global::CylaLia.ProcessForce.API.Core.Factory;
	using global::CylaLia.ProcessForce.API.Documents.QualityControl.Inspector;

    [EnableEvent("DORBEFEN_Inspector")]
    [global::CylaLia.ProcessForce.PostSharp.Trace]
    [Loggable]
    internal partial class InspectorDataEventHandler : ApplicationDataEvent
    {
        [Trace]
        public InspectorDataEventHandler()
        {
        }

		// Summary:
        //     This occurs before a row being added to database from form.
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        [Trace]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form businessObjectForm = null;
            try
            {
                businessObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while data is read and written back, and the finally
                    // block always unfreezes and releases it, even after an error.
                    businessObjectForm.Freeze(true);
					IInspector UDO = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
					(UDO as UIUDOBean).LoadFromForm(businessObjectForm, true);
					// If LoadToFormBeforeAdd returns false, the bubble event is cancelled so the
					// add is not carried out. The user sees the object's ErrorDescription inside
					// the translated add-error message.
					if (!(UDO as UIUDOBean).LoadToFormBeforeAdd(businessObjectForm))
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", UDO.ErrorDescription));
                }
                catch (Exception exception)
                {
					// Any exception while preparing the data also cancels the add, so a
					// half-prepared record is never saved.
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
					ExceptionHandler.RegisterError(exception.Message, true, exception);
				}
                finally
                {
                    // The finally block does not check businessObjectForm for null. If CurrentForm
                    // throws, businessObjectForm is still null here.
                    businessObjectForm.Freeze(false);
                    Memory.ReleaseComObject(businessObjectForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        //
        // Summary:
        //     This occurs after a row being added to database from form.
        //
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        [Trace]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form businessObjectForm = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            try
            {
                businessObjectForm = businessObjectInfo.CurrentForm;
                dataSource = businessObjectForm.DataSources;
                userDataSources = dataSource.UserDataSources;
                try
                {
                    {
                        {
                            // The helper user data sources are cleared after a successful add, so
                            // the next new record starts with empty inspector and group fields.
                            userDataSources.Item("InEmpFrDs").ValueEx = "";
                            userDataSources.Item("InEmpScDs").ValueEx = "";
                            userDataSources.Item("InEmpLsDs").ValueEx = "";
                            userDataSources.Item("InGrCodDs").ValueEx = "";
                            userDataSources.Item("InGrNamDs").ValueEx = "";
                            userDataSources.Item("InGrRmkDs").ValueEx = "";
                            userDataSources.Item("InWhsCdDs").ValueEx = "";
                        }
                    }
                }
                catch (Exception exception)
                {
                    // The add has already happened at this point, so the error is only shown and
                    // logged. No bubble event is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    // The COM objects are released in reverse order of acquisition: child objects
                    // first, then the form.
                    Memory.ReleaseComObject(userDataSources);
					Memory.ReleaseComObject(dataSource);
					Memory.ReleaseComObject(businessObjectForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        //
        // Summary:

        //     This occurs before a row being updated into database from form.
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        [Trace]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			try
            {
                try
                {
                    // tempForm and tempUdo are kept in fields, not locals, because
                    // OnFormDataUpdateAfter reuses them to write the saved data back to the form.
                    // Neither is released here unless the update is cancelled, since the
                    // after-update handler still needs the form.
                    tempForm = businessObjectInfo.CurrentForm;
					tempUdo = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
					(tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
					// If LoadToFormBeforeUpdate returns false, the bubble event is cancelled and
					// the update does not reach the database. The message then carries the
					// object's ErrorDescription.
					if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
					{
						SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
						Memory.ReleaseComObject(tempForm);
						tempForm = null;
					}
                }
                catch (Exception exception)
                {
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
					ExceptionHandler.RegisterError(exception.Message, true, exception);
					if (tempForm != null)
					{
						Memory.ReleaseComObject(tempForm);
						tempForm = null;
					}
				}
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        [Trace]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
				try
				{
					tempForm.Freeze(true);
					(tempUdo as UIUDOBean).LoadToForm(tempForm);
					// Freeze is lifted only after LoadToForm has written the data back, so the
					// user never sees the form half-refreshed. If LoadToForm throws, the catch
					// lifts the freeze instead. The freeze is set at the start of this handler, so
					// the call must stay on both paths.
					tempForm.Freeze(false);
				}
				catch (Exception exception)
				{
					tempForm.Freeze(false);
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
					ExceptionHandler.RegisterError(exception.Message, true, exception);
				}
				finally
				{
					Memory.ReleaseComObject(tempForm);
					tempForm = null;
				}
			}
            catch (Exception ex)
            {
                throw;
            }
        }

        //
        // Summary:
        //     This occurs before a row being deleted from database.
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        [Trace]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form businessObjectForm = null;
            SAPbouiCOM.DataSource dataSource = null;
            SAPbouiCOM.UserDataSources userDataSources = null;
            try
            {
                businessObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    businessObjectForm.Freeze(true);
					IInspector udo = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
                    (udo as UIUDOBean).LoadFromForm(businessObjectForm, true);
                    // When CanDelete is false, the delete is cancelled with a translated message
                    // and the helper fields are left untouched. They are cleared only when the
                    // delete may go ahead.
                    if (!udo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
                        dataSource = businessObjectForm.DataSources;
                        userDataSources = dataSource.UserDataSources;
                        // Errors while clearing the helper fields are swallowed on purpose, so
                        // they neither cancel the delete nor show an error.
                        try
                        {
							
                            {
                                {
                                    userDataSources.Item("InEmpFrDs").ValueEx = "";
                                    userDataSources.Item("InEmpScDs").ValueEx = "";
                                    userDataSources.Item("InEmpLsDs").ValueEx = "";
                                    userDataSources.Item("InGrCodDs").ValueEx = "";
                                    userDataSources.Item("InGrNamDs").ValueEx = "";
                                    userDataSources.Item("InGrRmkDs").ValueEx = "";
                                    userDataSources.Item("InWhsCdDs").ValueEx = "";
                                }
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            Memory.ReleaseComObject(userDataSources);
							Memory.ReleaseComObject(dataSource);
                        }
                    }
                }
                catch (Exception exception)
                {
					// An exception during the check cancels the delete, so a failed check never
					// lets the record be removed.
					SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
					ExceptionHandler.RegisterError(exception.Message, true, exception);
				}
                finally
                {
                    businessObjectForm.Freeze(false);
                    Memory.ReleaseComObject(businessObjectForm);
                }
            }
            catch (Exception ex)
            {
				throw;
            }
        }

        //
        // Summary:
        //     This occurs after a row being loaded from database into form.
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        [Trace]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
			SAPbouiCOM.Form businessObjectForm = null;
            try
            {
                businessObjectForm = businessObjectInfo.CurrentForm;
                try
                {
                    businessObjectForm.Freeze(true);
					IInspector UDO = (IInspector)UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.Inspector);
					(UDO as UIUDOBean).LoadFromForm(businessObjectForm, true);
					(UDO as UIUDOBean).LoadToFormAfterLoad(businessObjectForm);
					// After loading, a form that is not in view mode is set to OK mode, so the
					// values written by LoadToFormAfterLoad do not mark the form as changed. View
					// mode is left as it is.
					if (businessObjectForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        businessObjectForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception exception)
                {
					StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
					ExceptionHandler.RegisterError(exception.Message, true, exception);
				}
                finally
                {
                    businessObjectForm.Freeze(false);
                    Memory.ReleaseComObject(businessObjectForm);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        //
        // Summary:
        //     This occurs when specific event is fired.
        //
        // Parameters:
        //   businessObjectInfo:
        //     Contains information about the event.
        //
        // Returns:
        //     If true, then the event was handled and application will not propagate the
        //     event to other modules.
        [Trace]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from forms of type DORBEFEN_Inspector are handled by this class. The
                // comparison is exact and case-sensitive.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Inspector";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}

#pragma warning restore 1591
