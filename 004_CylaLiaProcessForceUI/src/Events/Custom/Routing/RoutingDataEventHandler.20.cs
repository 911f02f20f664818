/*
 * Handles form data events for the "DORBEFEN_Routing" form type. Before an add or update, it
 * copies rows from three form data tables into their matching DB data sources, loads a routing
 * document from the form, and cancels the event with a message when validation fails or throws.
 * After an add or update, it runs the document's post-save step. Update-before stores the document
 * and form in fields that update-after reuses, so update-after needs update-before to have run
 * first. The "Load" user data source is set to "0" before a load and "1" after an update. After a
 * load, the form is refreshed and the code field is locked when deletion is refused.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Routing;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Routing
{
    [EnableEvent("DORBEFEN_Routing")]
    class RoutingDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Shared between update-before and update-after; add-after also overwrites both, so they
        /// hold whichever routing was loaded most recently.
        /// </summary>
        private Form tmpForm;
        private IRouting tmpRtgUdo;

        public RoutingDataEventHandler()
        {
        }

        /// <summary>
        /// Validates a new routing: copies the three data tables into their DB data sources, loads
        /// the document from the form, and lets the add proceed only when LoadToFormBeforeAdd
        /// returns true.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                // The form is frozen here; the outer catch unfreezes it if a step before the inner
                // try fails, such as a missing data table, and then rethrows.
                form.Freeze(true);
                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.diRouting) as IRouting;

                DataTable oprRPr = form.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource oprRPrDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> oprRPrFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                // Only the listed fields are copied, so any other column in the data table does
                // not reach the DB data source.
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, oprRPrDS, oprRPrFieldsList);

                DataTable oprRsc = form.DataSources.DataTables.Item("OprRscDT");
                DBDataSource oprRscDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> oprRscFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRsc, oprRscDS, oprRscFieldsList);

                DataTable oprPrp = form.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource oprPrpDS = form.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> oprPrpFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, oprPrpDS, oprPrpFieldsList);

                // Must follow the three copies so the document reads the rows just placed in the
                // DB data sources.
                routing.LoadFromForm(form);
                try
                {
                    if (!routing.LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false, routing.ErrorDescription);
                    else
                        this.SetBubbleEvent(true);
                    // Returning inside the try still runs the finally block, so the form is
                    // unfrozen on every path out of this block.
                    return;
                }
                catch (API.Documents.Resource.ResourceTimesNotValidException ex)
                {
                    // Every catch here, including the general one, does the same thing: it cancels
                    // the add and shows the exception message.
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                catch (UDOException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

		/// <summary>
		/// After a successful add, clears the operation combo, then reloads the document from the
		/// form and runs AfterAdd. Any error goes only to the status bar and is not rethrown.
		/// </summary>
		public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess) {
					ResetOperationCodeComboBox(businessObjectInfo.FormUID);
					tmpForm = businessObjectInfo.CurrentForm;
					tmpForm.Freeze(true);

                    // Overwrites the shared field, so a later update-after would use this instance
                    // unless update-before runs again.
                    tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.diRouting) as IRouting;
                    try
					{
						tmpRtgUdo.LoadFromForm(tmpForm);
						// AfterAdd runs only when LoadToFormBeforeUpdate returns true. Nothing
						// else reacts to a false result.
						if (tmpRtgUdo.LoadToFormBeforeUpdate(tmpForm))
							tmpRtgUdo.AfterAdd(businessObjectInfo.ActionSuccess);
					}
					catch (Exception exc) {
						ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
					}
                }
                // Reached whether or not the add succeeded, because the exception inside the
                // success branch is caught.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Prepares an update the same way as add-before but uses LoadToFormBeforeUpdate, and keeps
        /// the document in tmpRtgUdo for update-after.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tmpForm = businessObjectInfo.CurrentForm;
				tmpForm.Freeze(true);

				tmpRtgUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.diRouting) as IRouting;

                DataTable oprRPr = tmpForm.DataSources.DataTables.Item("OprRPrDT");
                DBDataSource oprRPrDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG4");
                List<string> oprRPrFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRPr, oprRPrDS, oprRPrFieldsList);

                DataTable oprRsc = tmpForm.DataSources.DataTables.Item("OprRscDT");
                DBDataSource oprRscDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG3");
                List<string> oprRscFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_RtgOprRscCode", "U_RscCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprRsc, oprRscDS, oprRscFieldsList);

                DataTable oprPrp = tmpForm.DataSources.DataTables.Item("OprPrpDT");
                DBDataSource oprPrpDS = tmpForm.DataSources.DBDataSources.Item("@DORBEFEN_RTG2");
                List<string> oprPrpFieldsList = new List<string>() { "U_RtgCode", "U_RtgOprCode", "U_PrpCode" };
                DataTableDbDataSourceTools.CopyDataTableToDBDataSource(oprPrp, oprPrpDS, oprPrpFieldsList);

                tmpRtgUdo.LoadFromForm(tmpForm);
                try
                {
                    if (!tmpRtgUdo.LoadToFormBeforeUpdate(tmpForm))
						SetBubbleEvent(false, tmpRtgUdo.ErrorDescription);
					// When validation passes, the bubble event is not touched and keeps its
					// current value.
					return;

                }
                catch (API.Documents.Resource.ResourceTimesNotValidException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                catch (OperationResourceInvalidCycleValueException ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                catch (Exception ex)
                {
                    // Unexpected errors get a translated prefix on the status bar and cancel the
                    // update without a bubble message.
                    ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_UpdateError")}: {ex.Message}", BoMessageTime.bmt_Short,
                        BoStatusBarMessageType.smt_Error);
                    SetBubbleEvent(false);
					return;
                }
                finally
                {
					// If the update goes ahead, the form stays frozen; update-after unfreezes it
					// after reloading. If it is cancelled, it is unfrozen now.
					if (!GetBubbleEvent())
						tmpForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }


        /// <summary>
        /// Relies on tmpRtgUdo set in update-before. It calls AfterUpdate with the success flag,
        /// then refreshes the form through the concrete Routing type's LoadToFormVithoutComboboxes.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;

				try {
					// An error here is shown on the status bar only, so the form reload and the
					// unfreeze still run.
					tmpRtgUdo.AfterUpdate(businessObjectInfo.ActionSuccess);
				}
				catch (Exception exc)
				{
					ConnectionHolder.Application.StatusBar.SetText(exc.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
				}
				(tmpRtgUdo as API.Documents.Routing.Routing).LoadToFormVithoutComboboxes(form);

				try
                {
                    // Item throws when the source does not exist yet; the catch creates it as a
                    // short number of size 5 and then sets it. The same pattern is used in
                    // load-before.
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                // Ends the freeze that update-before left in place on success.
                form.Freeze(false);
            }
            catch (Exception)
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                throw;
            }
        }

        /// <summary>
        /// Allows a delete only if the document loaded from the form reports CanDelete. Otherwise
        /// it cancels with the document's error, or with the exception message if loading throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.diRouting) as IRouting;
                try
                {
                    form.Freeze(true);
                    routing.LoadFromForm(form);
                    if (!routing.CanDelete())
                        SetBubbleEvent(false, routing.ErrorDescription);
                    return;
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, ex.Message);
                    return;
                }
                finally
                {
                    // Unlike add-before, the freeze starts inside the inner try, so this finally
                    // always undoes it.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// After a successful delete, only the operation combo is cleared.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                if (businessObjectInfo.ActionSuccess)
				{
					ResetOperationCodeComboBox(businessObjectInfo.FormUID);
				}
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Marks the form as loading by setting "Load" to "0", and creates the source first if it
        /// does not exist.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                catch
                {
                    form.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                    form.DataSources.UserDataSources.Item("Load").Value = "0";
                }
                return;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Reloads the routing into the form, then, unless the form is in view mode, sets it to OK
        /// mode and makes the code box editable only when the routing can be deleted.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IRouting routing = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.diRouting) as IRouting;
                    routing.LoadFromForm(form);
                    routing.LoadToForm(form);
					// In view mode the form mode and the code box's editable state are left as
					// they are.
					if (form.Mode != BoFormMode.fm_VIEW_MODE) {
						form.Mode = BoFormMode.fm_OK_MODE;
						if (!routing.CanDelete())
						{
							form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_False);
						}
						else
							form.Items.Item("rtgCodBox").SetAutoManagedAttribute(BoAutoManagedAttr.ama_Editable, 1, BoModeVisualBehavior.mvb_True);
					}

				}
				finally
                {
                    form.Freeze(false);
                }
            }
            catch
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Limits this handler to events from forms of this type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Routing";
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Removes every valid value from the "rtgOprCbx" combo and clears its bound user data
        /// source.
        /// </summary>
        private void ResetOperationCodeComboBox(string formUid)
        {
			var form         = ConnectionHolder.Application.Forms.Item(formUid);
			var oprCodeCombo = form.Items.Item("rtgOprCbx").Specific as ComboBox;

			//ClearOperationCodeComboBox
			while (oprCodeCombo.ValidValues.Count != 0) {
				// Always removes the entry at index 0, so the list shrinks by one each pass until
				// the count reaches zero.
				oprCodeCombo.ValidValues.Remove(0, BoSearchKey.psk_Index);
			}
			form.DataSources.UserDataSources.Item("OprCdCbxDS").ValueEx = string.Empty;
		}
	}
}
