/*
 * Handles the UI events of the DORBEFEN_ItemPrp form through the SAP Business One UI API, with
 * HandleEvent rejecting events from any other form type. Most handlers that touch record data
 * build an empty item-property document from the factory, copy the form's current values into it
 * with LoadFromForm, change it, and push it back with LoadToForm, so the open form, not the
 * database, holds the working state. Link presses open master data forms, choose-from-list picks
 * fill the word matrix, and a group selection refills the subgroup combo. The constructor fills
 * the shared controlsToValidate list read by OnValidateAfter and loads the resize layout stored in
 * formresizer.
 */
#region Usings

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ItemProperty;

#endregion

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemProperty
{

    /// <summary>
    /// The handler is registered only for forms of type DORBEFEN_ItemPrp.
    /// </summary>
    [EnableEvent("DORBEFEN_ItemPrp")]
    internal class ItemPropertyEventHandler : ApplicationItemEvent
	{
        /// <summary>
        /// Lists the two controls whose changes trigger the form refresh in OnValidateAfter, then
        /// loads the resize layout.
        /// </summary>
        public ItemPropertyEventHandler()
        {
            controlsToValidate = new List<string>();
            controlsToValidate.Add("prpCodTbx");
            controlsToValidate.Add("iprWrdMtx");
      
            InitializeFormResizeInfo();
        }

        /// <summary>
        /// Both link buttons open the same master data form, keyed by the group code read from the
        /// form; the subgroup link does not use the subgroup value.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodLnk" || itemEvent.ItemUID == "subLNoLnk")
                {
                    var form = itemEvent.CurrentForm;

                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;

                    ((document as UIUDOBean)).LoadFromForm(form);

                    // Default link handling is cancelled only when a group code exists, so with an
                    // empty code the press continues as usual.
                    if (! string.IsNullOrEmpty(document.U_GrpCode))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_30", document.U_GrpCode, true);
                        SetBubbleEvent(false);
                    }


                }
              

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Handles links in the word code column of the word matrix by opening the word's master
        /// data form.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "iprWrdMtx" && itemEvent.ColUID == "wrdCodCol")
                {
                    try
                    {
                        var form = itemEvent.CurrentForm;

                        var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;

                        ((document as UIUDOBean)).LoadFromForm(form);

                        document.Words.SetCurrentLine(itemEvent.Row - 1);

                        // The matrix holds the word code text, which GetWordCode turns into the
                        // table's Code key that the master data form is opened with.
                        var wordCode = GetWordCode(document.Words.U_WordCode);

                        if (!string.IsNullOrEmpty(wordCode))
                        {
                            FormOpener.OpenMasterDataForm("DORBEFEN_34", wordCode, false);
                        }


                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        // Runs in finally, so default handling of this column's link is cancelled
                        // even when no code is found or the lookup throws.
                        SetBubbleEvent(false);
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
		}

        /// <summary>
        /// The "Load" user data source acts as a countdown: while it is positive each matrix load
        /// is cancelled and the count drops by one, so a value of 2 blocks the next two loads and
        /// lets the third run.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;

                // A value that fails to convert, or a missing data source, is ignored and the load
                // goes ahead.
                try
                {
                    var tryLoad = Convert.ToInt32(form.DataSources.UserDataSources.Item("Load").Value);
                    if (tryLoad > 0)
                    {
                        form.DataSources.UserDataSources.Item("Load").Value = (tryLoad - 1).ToString();
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }


        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var form = itemEvent.CurrentForm;

            // New conditions are set each time the list opens, limiting word choices to records
            // whose U_ItemProp is Y.
            if (itemEvent.CFL_Event.ChooseFromListUID == "CFL_WordCode")
            {
                form.ChooseFromLists.Item("CFL_WordCode").SetConditions(SetCflConditions());
            }
        }

        /// <summary>
        /// When a group is chosen, refills the subgroup combo with that group's subgroups and
        /// resets the stored subgroup line number to 0.
        /// </summary>
        public override void OnComboSelectAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                if (itemEvent.ItemUID == "grpCodCmb")
                {
                    var form = itemEvent.CurrentForm;
                    try
                    {
                        // Freezing holds off redraws during the combo refill and the document
                        // round trip; the finally below always unfreezes.
                        form.Freeze(true);

                        var groupCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subgroupCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (! string.IsNullOrEmpty(groupCodeCombo.Selected.Value))
                        {
                            CylaLia.ProcessForce.UI.Events.Custom.ItemProperty.ItemPropertyTools.SetSubgroupValidValues(groupCodeCombo.Selected.Value, subgroupCodeCombo);

                            var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;

                            ((document as UIUDOBean)).LoadFromForm(form);

                            // Clearing the line number keeps a subgroup picked under the earlier
                            // group from staying selected under the new one.
                            document.U_SubGrpLineNo = 0;

                            ((document as UIUDOBean)).LoadToForm(form);

                        }
                    }
                    catch (Exception e)
                    {
                        throw e;
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }

        

        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Only a changed value in one of the two controls listed in the constructor
                // triggers the refresh.
                if (itemEvent.ItemChanged && controlsToValidate.Contains(itemEvent.ItemUID))
                {

                    var form = itemEvent.CurrentForm;

                    var document = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;

                    try
                    {
                        form.Freeze(true);

                        ((document as UIUDOBean)).LoadFromForm(form);

                        ((document as UIUDOBean)).LoadToForm(form);


                    }
                    catch (Exception ex)
                    {
                        // Refresh failures are shown on the status bar instead of being rethrown,
                        // so validation itself is not stopped.
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ItemProperty_FormRefreshError", new[] { ex.Message });
                    }
                    finally
                    {
                        form.Freeze(false);
                    }

                }
            }
            catch (Exception)
            {
                throw;
            }
		}

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;

                var container = items.Item("iprWrdRct");
                var matrix = items.Item("iprWrdMtx");

                try
                {
                    // Keeps the surrounding rectangle 10 units larger than the matrix in each
                    // direction, so a 300 by 200 matrix gets a 310 by 210 frame.
                    container.Height = matrix.Height + 10;
                    container.Width = matrix.Width + 10;
                }
                finally
                {
                    // The COM objects fetched for the resize are released in finally, whether or
                    // not setting the size fails.
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(container);

                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }



            }
            catch (Exception)
            {
                throw;
            }
		} 

      

        /// <summary>
        /// Writes words chosen from the word list into the matrix, starting at the clicked row.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var chooseFromListEvent = itemEvent.CFL_Event;
                var form = itemEvent.CurrentForm;

                if (chooseFromListEvent.SelectedObjects != null)
                {
                    var document = Factory.UdoFactoryClass
                        .CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ItemProperty) as IItemProperty;
                    ((document as UIUDOBean)).LoadFromForm(form);

                    if (chooseFromListEvent.ChooseFromListUID == "CFL_WordCode")
                    {
                        for (int i = 0; i < chooseFromListEvent.SelectedObjects.Rows.Count; i++)
                        {
                            string newWord =  chooseFromListEvent.SelectedObjects.GetValue("U_WordCode", i);
                            if (i == 0)
                            {
                                document.Words.SetCurrentLine(chooseFromListEvent.Row - 1 + i);
                            }
                            else
                            {
                                document.Words.Add();
                            }

                            document.Words.U_WordCode = newWord;

                        }

                        ((document as UIUDOBean)).LoadToForm(form);
                        // The form is switched to update mode so the new words are saved, but add
                        // mode is left unchanged so a new record still gets added.
                        if (form.Mode != BoFormMode.fm_ADD_MODE)
                        {
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                        }

                      

                    }
                }

            }
            catch (Exception)
            {
                throw;
            }
		}

        public override void OnFormStatusChanged(ref PMenuEvent menuEvent)
        {
            // For this menu the group combo is refilled and the subgroup combo is emptied.
            if (menuEvent.MenuUID == "1282")
            {
                var form = menuEvent.CurrentForm;
                try
                {
                    // Forms with no items are skipped before items are looked up by ID.
                    if (form.Items.Count > 0)
                    {
                        var groupCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                        var subgroupCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                        if (groupCodeCombo != null && subgroupCodeCombo != null)
                        {
                            ItemPropertyTools.SetGroupValidValues(groupCodeCombo);

                            //Remove all subgroup valid Values

                            for (int i = subgroupCodeCombo.ValidValues.Count; i > 0; i--)
                            {
                                // Values are removed from the last index down to 0, so each
                                // removal leaves the indexes still to be removed unchanged.
                                subgroupCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }

            // For this menu both combos are emptied.
            if (menuEvent.MenuUID == "1281")
            {
                var form = menuEvent.CurrentForm;
                try
                {

                    var groupCodeCombo = form.Items.Item("grpCodCmb").Specific as ComboBox;
                    var subgroupCodeCombo = form.Items.Item("subLNoCmb").Specific as ComboBox;

                    if (groupCodeCombo != null && subgroupCodeCombo != null)
                    {

                        for (int i = groupCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            groupCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }


                        for (int i = subgroupCodeCombo.ValidValues.Count; i > 0; i--)
                        {
                            subgroupCodeCombo.ValidValues.Remove(i - 1, BoSearchKey.psk_Index);
                        }
                    }
                  
                }
                catch (Exception e)
                {
                    throw e;
                }
               

            }
        }

        public override void OnEveryEvent(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns true only for this form type, so events from other forms are not passed to this
        /// handler's methods.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            var returnValue = false;

            //This Event Happens Before Any Event Is Called So Use It Also To 
            //Reject Events From Other FormTypes
            try
            {
                returnValue = itemEvent.FormTypeEx == "DORBEFEN_ItemPrp";
            }
            catch (Exception)
            {
                throw;
            }

            return returnValue;
        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                // Passes the activation event on to the business partner relations form.
                CylaLia.ProcessForce.UI.Forms.Custom.BusinessPartnerRelations.BusinessPartnerRelationsForm.OnParentFormActivate(itemEvent);

            }
            catch (Exception)
            {
                throw;
            }



        }

        public void InitializeFormResizeInfo()
        {
            try
            {
                // The layout file path is built from the process's current directory, so it
                // depends on where the application is started.
                formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\ItemProperty\DORBEFEN_ItemPropertyForm.xml");
            }
            catch (Exception)
            {
                throw;
            }
		}

        /// <summary>
        /// Looks up the Code of the word whose U_WordCode matches, returning an empty string for
        /// empty input or when no row matches; with several matches the value comes from the
        /// current record of the result set.
        /// </summary>
        private String GetWordCode(string wordCode)
        {
            if (string.IsNullOrEmpty(wordCode))
            {
                return string.Empty;
            }
            var query = new CylaLia.Core.DI.Database.QueryManager();

            query.SimpleTableName = "@DORBEFEN_OWRD";
            query.SetSimpleResultFields(new[] { "Code" });
            query.SetSimpleWhereFields(new[] { "U_WordCode" });

            using (var rs = query.ExecuteSimpleParameters("", wordCode))
            {
                if (rs.RecordCount == 0)
                {
                    return string.Empty;
                }

                return rs.Fields.Item("Code").Value;
            }
        }

        /// <summary>
        /// Builds the single condition U_ItemProp equal to Y inside one bracket pair, for the word
        /// choose-from-list.
        /// </summary>
        private Conditions SetCflConditions()
        {
            try
            {

                // The Conditions object is created through COM from its class ID.
                var conds =
                    (Conditions)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("2BF953B9-745C-4CFE-8337-094653DE508B")));
                var cond = conds.Add();
                cond.BracketOpenNum = 1;
                cond.Alias = "U_ItemProp";
                cond.Operation = BoConditionOperation.co_EQUAL;
                cond.CondVal = "Y";
                cond.BracketCloseNum = 1;

                return conds;

            }
            catch (Exception exc)
            {
                throw exc;
            }
        }

    }
}
