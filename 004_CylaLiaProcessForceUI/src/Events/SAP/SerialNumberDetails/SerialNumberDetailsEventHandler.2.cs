/*
 * Handles SAP Business One UI events for forms of type "65051" and adds revision selection and
 * quality-control actions to them. HandleEvent accepts only that form type. Before load, the form
 * is updated from an XML definition, and after load a revision choose-from-list is attached to
 * field "U_Revision" on item "43". When that list opens, it is filtered by the item code in the
 * OSRN data source, and a choice writes the code and description into the event's row.
 * Data-selector results of type DORBEFEN_CreateQCT or DORBEFEN_OpenQCT create or open
 * quality-control tests.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    /// <summary>
    /// The attribute and HandleEvent both name form type "65051", so keep them in step if the type
    /// changes.
    /// </summary>
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        #region virtual

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Item "43" and field "U_Revision" match the arguments later passed to
                // FillRevisionInMatrixRow, so a selection is written back to the field this list
                // was attached to.
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    SAPbouiCOM.Form form = itemEvent.CurrentForm;
                    SAPbouiCOM.DataSource dataSource = form.DataSources;
                    SAPbouiCOM.DBDataSources dataSources = dataSource.DBDataSources;
                    // Only row 0 of OSRN is read, so the list is filtered by the item code of the
                    // first record in that data source.
                    SAPbouiCOM.DBDataSource SRNDataSource = dataSources.Item("OSRN");
                    try
                    {
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, chooseFromListEvent.ChooseFromListUID, SRNDataSource.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // The three COM wrappers are released in finally, so they are freed even
                        // when setting the conditions throws.
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(SRNDataSource, dataSources, dataSource);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                SAPbouiCOM.ChooseFromListEvent chooseFromListEvent = itemEvent.CFL_Event;
                if (chooseFromListEvent != null)
                {
                    // A selection with no rows is skipped, and the row keeps its values.
                    if (chooseFromListEvent.SelectedObjects != null && chooseFromListEvent.SelectedObjects.Rows.Count > 0)
                    {
                        if (chooseFromListEvent.ChooseFromListUID == "CFL_RevisionCode")
                        {
                            SAPbouiCOM.Form form = itemEvent.CurrentForm;
                            // Only the first selected row's U_Code and U_Description are used, so
                            // any further selected rows are ignored.
                            ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, chooseFromListEvent.SelectedObjects.GetValue("U_Code", 0), chooseFromListEvent.SelectedObjects.GetValue("U_Description", 0), true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnDataSelectionAfter(string FormUID, Core.UI.Tools.DataSelector.DataSelectotEventArgs evargs)
        {
            try
            {
                // Both conditions must hold: a data-selector form uid is set, and the event's form
                // has type "65051".
                if (!string.IsNullOrEmpty(Core.UI.Tools.DataSelector.DataSelectorHolder.FormUid)
                    && Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
                {
                    // The two types are checked separately, and an evargs.Type matching neither
                    // does nothing.
                    if (evargs.Type == "DORBEFEN_CreateQCT")
                    {
                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    }
                    if (evargs.Type == "DORBEFEN_OpenQCT")
                    {
                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override Boolean HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65051";
        }

        #endregion virtual
    }
}
