/*
 * Relabels the columns of a stored SAP Business One choose-from-list so that their captions come
 * from Translation.GetTranslatedMessage. A caller sets the list's object name, by constructor or
 * property, and then calls TranslateChooseFromListFields with a DI API company. That method
 * creates a ChooseFromList business object, loads the stored list whose key equals the name, and
 * hands it to one of two table-specific helpers, one for "@DORBEFEN_OBOM" and one for
 * "@DORBEFEN_OMOR". Each helper either builds the full column set on a list that holds only one
 * blank line and saves it with a single Update, or walks the existing lines and rewrites the
 * caption of every column it recognises, saving after each one. CreateChooseFromListFields is the
 * shared step that fills one column line and appends the next.
 */
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.UI.Exceptions;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using BoYesNoEnum = SAPbobsCOM.BoYesNoEnum;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    /// <summary>
    /// Holds one choose-from-list key and relabels that list on demand; the key is its only state,
    /// and both the switch and GetByKey in TranslateChooseFromListFields read it, so it must be set
    /// before that call.
    /// </summary>
    class ChooseFromListTranslator
    {
        #region Class Variables

        /// <summary>
        /// Both selects the helper in TranslateChooseFromListFields and is passed to GetByKey, so
        /// it must match one of the two case labels exactly, including the leading "@" and letter
        /// case; any other value, empty or null, makes the translation return false without loading
        /// anything.
        /// </summary>
        string chooseFromListObjectName;

        #endregion

        #region Class Constructors

        /// <summary>
        /// Starts with an empty key, which matches no case in TranslateChooseFromListFields; set
        /// ChooseFromListObjectName before translating or the call returns false.
        /// </summary>
        public ChooseFromListTranslator()
        {
            this.chooseFromListObjectName = string.Empty;
        }

        /// <summary>
        /// Stores the key as given, without checking it; an unknown or null key only shows up later
        /// as a false result from TranslateChooseFromListFields.
        /// </summary>
        public ChooseFromListTranslator(string chooseFromListObjectName)
        {
            this.chooseFromListObjectName = chooseFromListObjectName;
        }

        #endregion

        #region Class Properties

        /// <summary>
        /// Plain read and write of the key; changing it between calls lets one instance relabel
        /// both supported lists in turn.
        /// </summary>
        public string ChooseFromListObjectName
        {
            get
            {
                return this.chooseFromListObjectName;
            }

            set
            {
                this.chooseFromListObjectName = value;
            }
        }

        #endregion

        #region Class Methods

        /// <summary>
        /// Fills the line at currentLine with one column definition and then appends a new line
        /// with Add, so callers pass indices 0, 1, 2 and so on in sequence: each call fills the
        /// line the previous Add appended, and the first fills the blank line the Count check
        /// found. fieldDisplayedName is a translation key, not a caption; the caption stored is
        /// what Translation.GetTranslatedMessage returns for it. Nothing is saved here; the
        /// caller's Update writes all lines at once.
        /// </summary>
        private void CreateChooseFromListFields(SAPbobsCOM.ChooseFromList chooseFromList, int currentLine, string fieldNo, string fieldDisplayedName, SAPbobsCOM.BoYesNoEnum fieldGroupBy, SAPbobsCOM.BoYesNoEnum fieldVisible, SAPbobsCOM.BoYesNoEnum fieldDisplayDescription, SAPbobsCOM.SortOrderEnum fieldSortOrder, int fieldVisibleIndex)
        {
            // Selects the line that the following property sets write to; without it the values
            // would go to whatever line was current before.
            chooseFromList.ChooseFromList_Lines.SetCurrentLine(currentLine);
            // FieldNo is the value the relabel branch later matches on, so it must equal one of
            // that switch's case labels for the caption to be refreshed on a later run.
            chooseFromList.ChooseFromList_Lines.FieldNo = fieldNo;
            // The key, such as "DORBEFEN_OBOM_ITEM_CODE_FIELD", is looked up at build time, so the
            // stored caption is whatever Translation returns at that moment.
            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage(fieldDisplayedName);
            chooseFromList.ChooseFromList_Lines.GroupBy = fieldGroupBy;
            chooseFromList.ChooseFromList_Lines.Visible = fieldVisible;
            // Every caller passes tYES for both Visible and ShowType and tNO for GroupBy, so all
            // created columns are shown and none is grouped.
            chooseFromList.ChooseFromList_Lines.ShowType = fieldDisplayDescription;
            chooseFromList.ChooseFromList_Lines.SortOrder = fieldSortOrder;
            // Every caller passes the same number as currentLine, so columns appear in the order
            // they are created: the column built at index 6 is also shown at visual index 6.
            chooseFromList.ChooseFromList_Lines.VisualIndex = fieldVisibleIndex;
            // Appends the next blank line; the next call's SetCurrentLine picks it up by its
            // index.
            chooseFromList.ChooseFromList_Lines.Add();
        }

        private bool Translate_DORBEFEN_OBOM_ChooseFromListFields(SAPbobsCOM.ChooseFromList chooseFromList, BoLanguages language)
        {
            // Stays false unless a branch below sets it, so a build whose Update returns non-zero
            // reports false.
            bool result = false;

            //The Choose From List was created empty, with field translation will be filled with fields.
            if ((chooseFromList.ChooseFromList_Lines.Count == 1) && (chooseFromList.ChooseFromList_Lines.FieldNo.Equals(string.Empty)))
            {
                // Index 0 reuses the blank line that made this branch run; each later call fills
                // the line appended by the one before. All 19 columns differ only in FieldNo,
                // caption key and index.
                this.CreateChooseFromListFields(chooseFromList, 0, "U_ItemCode", "DORBEFEN_OBOM_ITEM_CODE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 0);
                this.CreateChooseFromListFields(chooseFromList, 1, "U_Description", "DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 1);
                this.CreateChooseFromListFields(chooseFromList, 2, "U_Revision", "DORBEFEN_OBOM_ITEM_REVISION_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 2);
                this.CreateChooseFromListFields(chooseFromList, 3, "U_Factor", "DORBEFEN_OBOM_ITEM_FACTOR_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 3);
                this.CreateChooseFromListFields(chooseFromList, 4, "U_Quantity", "DORBEFEN_OBOM_ITEM_QUANTITY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 4);
                this.CreateChooseFromListFields(chooseFromList, 5, "U_InventoryUoM", "DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 5);
                // FieldNo values from here on are numeric strings rather than U_ names; the
                // relabel branch matches them as exact text, so "1" and "12" are separate cases.
                this.CreateChooseFromListFields(chooseFromList, 6, "0", "DORBEFEN_OBOM_STANDARD_CODE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 6);
                this.CreateChooseFromListFields(chooseFromList, 7, "1", "DORBEFEN_OBOM_STANDARD_NAME_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 7);
                this.CreateChooseFromListFields(chooseFromList, 8, "2", "DORBEFEN_OBOM_STANDARD_DOC_ENTRY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 8);
                this.CreateChooseFromListFields(chooseFromList, 9, "3", "DORBEFEN_OBOM_STANDARD_CANCELED_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 9);
                this.CreateChooseFromListFields(chooseFromList, 10, "4", "DORBEFEN_OBOM_STANDARD_OBJECT_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 10);
                this.CreateChooseFromListFields(chooseFromList, 11, "5", "DORBEFEN_OBOM_STANDARD_LOG_INST_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 11);
                this.CreateChooseFromListFields(chooseFromList, 12, "6", "DORBEFEN_OBOM_STANDARD_USER_SIGN_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 12);
                this.CreateChooseFromListFields(chooseFromList, 13, "7", "DORBEFEN_OBOM_STANDARD_TRANSFERED_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 13);
                this.CreateChooseFromListFields(chooseFromList, 14, "8", "DORBEFEN_OBOM_STANDARD_CREATE_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 14);
                this.CreateChooseFromListFields(chooseFromList, 15, "9", "DORBEFEN_OBOM_STANDARD_CREATE_TIME_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 15);
                this.CreateChooseFromListFields(chooseFromList, 16, "10", "DORBEFEN_OBOM_STANDARD_UPDATE_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 16);
                this.CreateChooseFromListFields(chooseFromList, 17, "11", "DORBEFEN_OBOM_STANDARD_UPDATE_TIME_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 17);
                // The highest index is 18, giving 19 columns; a further column would take index
                // and visual index 19 and also needs a matching case in the relabel switch below,
                // or it keeps its build-time caption.
                this.CreateChooseFromListFields(chooseFromList, 18, "12", "DORBEFEN_OBOM_STANDARD_DATA_SOURCE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 18);

                // A single Update writes all 19 new columns in one call. Nothing is saved until
                // this point, so an exception in any call above leaves the stored list unchanged.
                // Reports true only when Update returns 0, that is when the columns are written.
                result = (chooseFromList.Update() == 0);
            }
            else
            {
                // Reached when the list already has columns, has no lines at all, or has one line
                // with a FieldNo; an empty list makes the loop run zero times and still return
                // true. No line is added or removed inside the loop.
                for (int i = 0; i < chooseFromList.ChooseFromList_Lines.Count; i++)
                {
                    // Makes line i current so that both the FieldNo read and the DisplayedName
                    // write below apply to that same line.
                    chooseFromList.ChooseFromList_Lines.SetCurrentLine(i);

                    // Matches by FieldNo, not by position, so captions land on the right columns
                    // even if their order differs from the build order.
                    switch (chooseFromList.ChooseFromList_Lines.FieldNo)
                    {
                        // User-field columns are matched by their U_ names exactly as the build
                        // branch created them.
                        case "U_ItemCode":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_CODE_FIELD");
                            // Saves right after each caption change, so a list with all 19 known
                            // columns gets 19 Update calls; their return codes are not read.
                            chooseFromList.Update();
                            break;
                        case "U_Description":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_DESCRIPTION_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Factor":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_FACTOR_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Quantity":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_QUANTITY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Revision":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_REVISION_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_InventoryUoM":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_ITEM_UNIT_OF_MEASURE_FIELD");
                            chooseFromList.Update();
                            break;
                        // From here the cases are the numbered columns, mapped to the same caption
                        // keys as in the build branch, so "0" gets the STANDARD_CODE key again.
                        case "0":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_CODE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "1":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_NAME_FIELD");
                            chooseFromList.Update();
                            break;
                        case "2":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_DOC_ENTRY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "3":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_CANCELED_FIELD");
                            chooseFromList.Update();
                            break;
                        case "4":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_OBJECT_FIELD");
                            chooseFromList.Update();
                            break;
                        case "5":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_LOG_INST_FIELD");
                            chooseFromList.Update();
                            break;
                        case "6":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_USER_SIGN_FIELD");
                            chooseFromList.Update();
                            break;
                        case "7":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_TRANSFERED_FIELD");
                            chooseFromList.Update();
                            break;
                        case "8":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_CREATE_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "9":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_CREATE_TIME_FIELD");
                            chooseFromList.Update();
                            break;
                        case "10":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_UPDATE_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "11":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_UPDATE_TIME_FIELD");
                            chooseFromList.Update();
                            break;
                        case "12":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OBOM_STANDARD_DATA_SOURCE_FIELD");
                            chooseFromList.Update();
                            break;
                        // Lines whose FieldNo matches none of the cases keep their current caption
                        // and trigger no save.
                        default:
                            break;
                    }
                }

                // Set only after every line has been visited; an exception from SetCurrentLine,
                // the translation lookup or Update skips this and propagates to
                // TranslateChooseFromListFields, which reports false.
                result = true;
            }

            // true in relabel mode, or the outcome of the single Update in build mode.
            return result;
        }

        private bool Translate_DORBEFEN_OMOR_ChooseFromListFields(SAPbobsCOM.ChooseFromList chooseFromList, BoLanguages language)
        {
            bool result = false;

            //The Choose From List was created empty, with field translation will be filled with fields.
            if ((chooseFromList.ChooseFromList_Lines.Count == 1) && (chooseFromList.ChooseFromList_Lines.FieldNo.Equals(string.Empty)))
            {
                // As in the OBOM helper, index 0 fills the blank line and each later index fills
                // the line the previous Add appended; visual order follows index.
                this.CreateChooseFromListFields(chooseFromList, 0, "U_ItemCode", "DORBEFEN_OMOR_ITEM_CODE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 0);
                this.CreateChooseFromListFields(chooseFromList, 1, "U_Description", "DORBEFEN_OMOR_ITEM_DESCRIPTION_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 1);
                this.CreateChooseFromListFields(chooseFromList, 2, "U_PlannedQty", "DORBEFEN_OMOR_ITEM_PLANNED_QUANTITY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 2);
                this.CreateChooseFromListFields(chooseFromList, 3, "U_ActualQty", "DORBEFEN_OMOR_ITEM_ACTUAL_QUANTITY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 3);
                this.CreateChooseFromListFields(chooseFromList, 4, "U_PlannedStartDate", "DORBEFEN_OMOR_ITEM_PLANNED_START_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 4);
                this.CreateChooseFromListFields(chooseFromList, 5, "U_PlannedEndDate", "DORBEFEN_OMOR_ITEM_PLANNED_END_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 5);
                this.CreateChooseFromListFields(chooseFromList, 6, "U_Priority", "DORBEFEN_OMOR_ITEM_PRIORITY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 6);
                this.CreateChooseFromListFields(chooseFromList, 7, "U_Revision", "DORBEFEN_OMOR_ITEM_REVISION_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 7);
                this.CreateChooseFromListFields(chooseFromList, 8, "U_RequiredDate", "DORBEFEN_OMOR_ITEM_REQUIRED_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 8);
                this.CreateChooseFromListFields(chooseFromList, 9, "U_SchedulingMtd", "DORBEFEN_OMOR_ITEM_SCHEDULING_METHOD_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 9);
                this.CreateChooseFromListFields(chooseFromList, 10, "U_Status", "DORBEFEN_OMOR_ITEM_STATUS_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 10);
                this.CreateChooseFromListFields(chooseFromList, 11, "U_Type", "DORBEFEN_OMOR_ITEM_TYPE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 11);
                this.CreateChooseFromListFields(chooseFromList, 12, "U_InventoryUoM", "DORBEFEN_OMOR_ITEM_UNIT_OF_MEASURE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 12);
                this.CreateChooseFromListFields(chooseFromList, 13, "U_Warehouse", "DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 13);
                // The numbered columns start at index 14 here, so FieldNo "0" sits at visual index
                // 14 rather than 6 as in the OBOM list.
                this.CreateChooseFromListFields(chooseFromList, 14, "0", "DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 14);
                this.CreateChooseFromListFields(chooseFromList, 15, "1", "DORBEFEN_OMOR_STANDARD_DOC_NO_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 15);
                this.CreateChooseFromListFields(chooseFromList, 16, "2", "DORBEFEN_OMOR_STANDARD_PERIOD_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 16);
                this.CreateChooseFromListFields(chooseFromList, 17, "3", "DORBEFEN_OMOR_STANDARD_INSTANCE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 17);
                this.CreateChooseFromListFields(chooseFromList, 18, "4", "DORBEFEN_OMOR_STANDARD_SERIES_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 18);
                this.CreateChooseFromListFields(chooseFromList, 19, "5", "DORBEFEN_OMOR_STANDARD_HANDWRITTEN_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 19);
                this.CreateChooseFromListFields(chooseFromList, 20, "6", "DORBEFEN_OMOR_STANDARD_CANCELED_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 20);
                this.CreateChooseFromListFields(chooseFromList, 21, "7", "DORBEFEN_OMOR_STANDARD_OBJECT_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 21);
                this.CreateChooseFromListFields(chooseFromList, 22, "8", "DORBEFEN_OMOR_STANDARD_LOG_INST_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 22);
                this.CreateChooseFromListFields(chooseFromList, 23, "9", "DORBEFEN_OMOR_STANDARD_USER_SIGN_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 23);
                this.CreateChooseFromListFields(chooseFromList, 24, "10", "DORBEFEN_OMOR_STANDARD_TRANSFERED_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 24);
                this.CreateChooseFromListFields(chooseFromList, 25, "11", "DORBEFEN_OMOR_STANDARD_STATUS_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 25);
                this.CreateChooseFromListFields(chooseFromList, 26, "12", "DORBEFEN_OMOR_STANDARD_CREATE_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 26);
                this.CreateChooseFromListFields(chooseFromList, 27, "13", "DORBEFEN_OMOR_STANDARD_CREATE_TIME_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 27);
                this.CreateChooseFromListFields(chooseFromList, 28, "14", "DORBEFEN_OMOR_STANDARD_UPDATE_DATE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 28);
                this.CreateChooseFromListFields(chooseFromList, 29, "15", "DORBEFEN_OMOR_STANDARD_UPDATE_TIME_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 29);
                // Index 30 is the last column, making 31 in all; a new column would take index 31
                // and also needs a case in the relabel switch.
                this.CreateChooseFromListFields(chooseFromList, 30, "16", "DORBEFEN_OMOR_STANDARD_DATA_SOURCE_FIELD", BoYesNoEnum.tNO, BoYesNoEnum.tYES, BoYesNoEnum.tYES, SAPbobsCOM.SortOrderEnum.soAscending, 30);

                // Writes all 31 columns at once; a non-zero return leaves result false.
                result = (chooseFromList.Update() == 0);
            }
            else
            {
                // Every line is checked, including lines whose FieldNo matches none of the cases;
                // those fall through to default unchanged.
                for (int i = 0; i < chooseFromList.ChooseFromList_Lines.Count; i++)
                {
                    chooseFromList.ChooseFromList_Lines.SetCurrentLine(i);

                    // The case labels must stay in step with the FieldNo values created in build
                    // mode; a value present there but missing here would keep the caption it got
                    // at build time.
                    switch (chooseFromList.ChooseFromList_Lines.FieldNo)
                    {
                        case "U_ItemCode":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_CODE_FIELD");
                            // Each matched line is saved on its own, so an exception partway
                            // through leaves the earlier lines already saved with their new
                            // captions.
                            chooseFromList.Update();
                            break;
                        case "U_Description":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_DESCRIPTION_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_PlannedQty":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_PLANNED_QUANTITY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_ActualQty":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_ACTUAL_QUANTITY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_PlannedStartDate":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_PLANNED_START_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_PlannedEndDate":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_PLANNED_END_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Priority":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_PRIORITY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Revision":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_REVISION_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_RequiredDate":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_REQUIRED_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_SchedulingMtd":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_SCHEDULING_METHOD_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Status":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_STATUS_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Type":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_TYPE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_InventoryUoM":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_UNIT_OF_MEASURE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "U_Warehouse":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_ITEM_WAREHOUSE_FIELD");
                            chooseFromList.Update();
                            break;
                        // Numbered columns start here; their keys follow the OMOR build order, not
                        // the OBOM one.
                        case "0":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_ENTRY_FIELD");
                            chooseFromList.Update();
                            break;
                        case "1":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DOC_NO_FIELD");
                            chooseFromList.Update();
                            break;
                        case "2":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_PERIOD_FIELD");
                            chooseFromList.Update();
                            break;
                        case "3":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_INSTANCE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "4":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_SERIES_FIELD");
                            chooseFromList.Update();
                            break;
                        case "5":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_HANDWRITTEN_FIELD");
                            chooseFromList.Update();
                            break;
                        case "6":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_CANCELED_FIELD");
                            chooseFromList.Update();
                            break;
                        case "7":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_OBJECT_FIELD");
                            chooseFromList.Update();
                            break;
                        case "8":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_LOG_INST_FIELD");
                            chooseFromList.Update();
                            break;
                        case "9":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_USER_SIGN_FIELD");
                            chooseFromList.Update();
                            break;
                        case "10":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_TRANSFERED_FIELD");
                            chooseFromList.Update();
                            break;
                        case "11":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_STATUS_FIELD");
                            chooseFromList.Update();
                            break;
                        case "12":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_CREATE_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "13":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_CREATE_TIME_FIELD");
                            chooseFromList.Update();
                            break;
                        case "14":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_UPDATE_DATE_FIELD");
                            chooseFromList.Update();
                            break;
                        case "15":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_UPDATE_TIME_FIELD");
                            chooseFromList.Update();
                            break;
                        case "16":
                            chooseFromList.ChooseFromList_Lines.DisplayedName = Translation.GetTranslatedMessage("DORBEFEN_OMOR_STANDARD_DATA_SOURCE_FIELD");
                            chooseFromList.Update();
                            break;
                        // Any other FieldNo is left as it is and causes no save.
                        default:
                            break;
                    }
                }

                // Returned even when no line matched any case.
                result = true;
            }

            return result;
        }

        /// <summary>
        /// This function search for a Choose From List in the database and translate the Choose From List fields with the installed language of the database.
        /// </summary>
        /// <param name="sboDbCompany">The database company.</param>
        /// <param name="sboLanguage">The installed language of the database.</param>
        /// <returns> Method returns TRUE if the choose from list was found in the database and translated fields and method return false if the choose from lis was not found and not translated.</returns>
        [ExtremeLogging]
        public bool TranslateChooseFromListFields(SAPbobsCOM.Company sboDbCompany, BoLanguages sboLanguage)
        {
            bool result; // Translate the Choose From List fields.
            SAPbobsCOM.ChooseFromList chooseFromList;

            // The outer handler wraps an exception in a ProcessForceObjectException that names the
            // list; failures while loading and translating are handled by the inner handler
            // instead.
            try
            {
                // Defaults to false so that an unknown name, a missing list or a caught exception
                // all report false.
                result = false;

                try
                {
                    // A new ChooseFromList object is requested from the company on each call; it
                    // holds no list until GetByKey loads one into it.
                    chooseFromList = (SAPbobsCOM.ChooseFromList)sboDbCompany.GetBusinessObject(SAPbobsCOM.BoObjectTypes.oChooseFromList);

                    // Only the two names below do anything; any other name, including the empty
                    // default, skips GetByKey and leaves result false.
                    switch (this.chooseFromListObjectName)
                    {
                        case "@DORBEFEN_OBOM": // Bill of materials.
                            // Loads the stored list with this key. When it is found, the Count
                            // and FieldNo tests in the helper decide what happens next.
                            if (chooseFromList.GetByKey(this.chooseFromListObjectName))
                            {
                                // Passes the loaded object; the helper edits and saves it in
                                // place, and its return becomes this method's result.
                                result = this.Translate_DORBEFEN_OBOM_ChooseFromListFields(chooseFromList, sboLanguage);
                            }
                            break;
                        // Same steps as the case above, with the OMOR helper.
                        case "@DORBEFEN_OMOR": // Manufacturing order headers.
                            // If no stored list has this key, GetByKey returns false and result
                            // stays false.
                            if (chooseFromList.GetByKey(this.chooseFromListObjectName))
                                result = this.Translate_DORBEFEN_OMOR_ChooseFromListFields(chooseFromList, sboLanguage);
                            break;
                    }
                }
                catch (Exception)
                {
                    // Any exception from creating, loading, building or saving the list ends here
                    // and is reported only as false, so a thrown error and a list that was not
                    // found both return false.
                    result = false;
                }

                // true means the list was found and the helper finished; in build mode it also
                // means the single Update returned 0.
                return result;
            }
            catch (Exception someException)
            {
                // The message joins the translated text, a space, the list name, a period and a
                // space, and the original message; with name "@DORBEFEN_OMOR" and inner message
                // "E" it ends in " @DORBEFEN_OMOR. E".
                throw new ProcessForceObjectException(Translation.GetTranslatedMessage("DORBEFEN_UI_EVENTS_TRANSLATE_UDF_AND_CFL_OF_TABLE_EXCEPTION") + " " + this.chooseFromListObjectName + ". " + someException.Message);
            }

        }

        #endregion
    }
}
