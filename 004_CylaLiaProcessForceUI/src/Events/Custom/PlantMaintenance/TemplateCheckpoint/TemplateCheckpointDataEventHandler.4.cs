/*
 * Handles SAP Business One form data events (add, update, delete and load) for the template
 * checkpoint form. Each handler builds a template checkpoint document through UdoFactoryClass and
 * moves values between it and the form. The add, update and delete "Before" handlers keep the form
 * and document in TemporaryForm and TemporaryUdo. The matching "After" handlers reuse that pair,
 * pass on whether the action succeeded, then unfreeze and release the form. So each Before must
 * run before its After on the same handler instance. A failure in a Before handler cancels the
 * action through SetBubbleEvent, while a failure in an After handler is registered and shown to
 * the user.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.SBOFormBase;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.TemplateCheckpoint;


namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    using global::CylaLia.ProcessForce.API.Core;
    using global::CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
    using global::SAPbouiCOM;
    using PostSharp.Patterns.Diagnostics;

    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler : global::CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        public TemplateCheckpointDataEventHandler()
        {
            
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataAddBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			#region Creating Form Elements
			// The form and document are kept in members because OnFormDataAddAfter works on this
			// same pair instead of reading them again from its own event info.
			this.TemporaryForm = businessObjectInfo.CurrentForm;
			this.TemporaryUdo =
				ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
					global::CylaLia.ProcessForce.API.Core.ObjectTypes.CT_TemplateCheckpoint);
			try
			{
				// On success the form stays frozen past the end of this method; OnFormDataAddAfter
				// unfreezes it.
				TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
			    // Control state is refreshed only after the document has written its pre-add
			    // values back into the form.
			    TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo, false);
			}
			catch (Exception exc)
			{
				// On failure the form is unfrozen and released here, and the add is cancelled with
				// the exception message as the reason shown.
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
				this.SetBubbleEvent(false,exc.Message);
			}

			#endregion
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataAddAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess is passed through so the document's after-add step can tell a
            // completed add from a failed one.
            try
            {
	            (this.TemporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);

            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                // The finally block pairs the Freeze(true) from OnFormDataAddBefore with an
                // unfreeze and a release, even when AfterAdd throws.
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataUpdateBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			#region Creating Form Elements

			// Same pattern as the add path: the pair is kept for OnFormDataUpdateAfter, and on
			// success the form stays frozen until that method runs.
			this.TemporaryForm = businessObjectInfo.CurrentForm;
			this.TemporaryUdo =
				ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
					global::CylaLia.ProcessForce.API.Core.ObjectTypes.CT_TemplateCheckpoint);
			try
			{
				TemporaryForm.Freeze(true);

                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm, true);
                (TemporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
			}
			catch (Exception exc)
			{
				TemporaryForm.Freeze(false);
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
				this.SetBubbleEvent(false,exc.Message);
			}

			#endregion
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataUpdateAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // After the document's after-update step, its values are loaded back into the form
            // before the "Load" flag is set.
            try {
                (this.TemporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
				(this.TemporaryUdo as UIUDOBean).LoadToForm(TemporaryForm);
                // DataSources and UserDataSources are COM objects of their own, so each is
                // released in the finally block below.
                var dataSources = TemporaryForm.DataSources;
                var userDataSources = dataSources.UserDataSources;
				try
				{
					try
					{
						// Item throws when no "Load" user data source exists yet; the catch then
						// creates one as a short number of length 5. Either way, the source ends
						// up holding "1".
						var q = userDataSources.Item("Load");
						try
						{
							q.ValueEx = "1";
						}
						finally
						{
							// Each item reference is released right after the write so it is never
							// held past this block.
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(q);
						}
					}
					catch
					{
						var q = userDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
						try
						{
							q.ValueEx = "1";
						}
						finally
						{
							CylaLia.Core.DI.Tools.Memory.ReleaseComObject(q);
						}
					}
				}
				finally
				{
					// The inner collection is released before the DataSources object it was read
					// from.
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
					CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
				}
			}
            catch (Exception e)
            {
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);

                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataDeleteBefore(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            #region Creating Form Elements
            this.TemporaryForm = businessObjectInfo.CurrentForm;
            this.TemporaryUdo =
                ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
                    global::CylaLia.ProcessForce.API.Core.ObjectTypes.CT_TemplateCheckpoint);
            // This flag records whether the delete stops here, which decides whether this method
            // or OnFormDataDeleteAfter releases the form.
            bool cancelled = false;
            try
            {
                TemporaryForm.Freeze(true);
                (TemporaryUdo as UIUDOBean).LoadFromForm(TemporaryForm);
                // When CanDelete refuses, the delete is cancelled with a translated message
                // formatted with the document's Code.
                if (!((IUDOBean)TemporaryUdo).CanDelete())
                {
                    cancelled = true;
                    this.SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                        "DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", TemporaryUdo.Code));
                }
            }
            catch (Exception exc)
            {
                cancelled = true;
                this.SetBubbleEvent(false, exc.Message);
            }
            finally
            {
                // Unlike add and update, the delete path unfreezes here already; the form is
                // released here when the delete is cancelled, otherwise in OnFormDataDeleteAfter.
                TemporaryForm.Freeze(false);
                if (cancelled)
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
            #endregion
        }

		[Log(AttributeExclude = false)]
        public override void OnFormDataDeleteAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // ActionSuccess tells the document's after-delete step whether the delete went
            // through.
            try
            {
               (this.TemporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e)
            {
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally
            {
                TemporaryForm.Freeze(false);
                // This release closes the pair kept by OnFormDataDeleteBefore for a delete that
                // was not cancelled there.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(this.TemporaryForm);
            }
        }
		[Log(AttributeExclude = false)]
        public override void OnFormDataLoadAfter(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
			// Unlike the other handlers, load uses only locals and leaves TemporaryForm and
			// TemporaryUdo untouched, doing all of its work in one call.
			var form = businessObjectInfo.CurrentForm;
			#region Creating Form Elements

			ITemplateCheckpoint templateCheckpoint =
				ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty,
					global::CylaLia.ProcessForce.API.Core.ObjectTypes.CT_TemplateCheckpoint);
			try
			{
				form.Freeze(true);

                (templateCheckpoint as UIUDOBean).LoadFromForm(form);
                (templateCheckpoint as UIUDOBean).LoadToFormAfterLoad(form);
				// A form in view mode keeps that mode. Any other mode, such as update mode after
				// values were written in, becomes OK mode, which marks the freshly loaded record
				// as having no pending changes.
				if (form.Mode != BoFormMode.fm_VIEW_MODE)
				{
					form.Mode = BoFormMode.fm_OK_MODE;
				}

				TemplateCheckpointForm.SetControls(form, templateCheckpoint, false);
			}
			catch (Exception e)
			{
				ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
			}
			finally
			{
				form.Freeze(false);

				// No later event pairs with load, so the form is unfrozen and released here.
				CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
			}

			#endregion
        }
		[Log(AttributeExclude = false)]
        public override bool HandleEvent(ref global::CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_TempCheck" reach the handlers above, which is the same
            // type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
