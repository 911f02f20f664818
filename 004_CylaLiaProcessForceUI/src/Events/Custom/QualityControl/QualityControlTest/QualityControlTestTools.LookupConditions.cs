/*
 * Builds ChooseFromList filter conditions for the quality control test form, each as an OR chain
 * of equality tests on one field. The reference-code and operation builders take their values from
 * GetReferenceCodes and GetManufacturingOrderOperations. The complaint builder gets complaint
 * DocEntry values by querying a user table through GetComplaintNoDocuments. All three share one
 * bracket pattern: each condition sits in its own pair of brackets, and the first and last
 * conditions add one more bracket so the whole OR chain is grouped. Missing input gives an empty
 * Conditions object, except for complaints, where an empty result raises a UDOException.
 */
using CylaLia.Core;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Translations;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CapacityCalendar.CapacityCalendarUDO;
using CylaLia.ProcessForce.API.Documents.QIM;
using CylaLia.ProcessForce.API.Documents.QualityControl;
using CylaLia.ProcessForce.API.Documents.QualityControl.Test.QualityControlTest2;
using CylaLia.ProcessForce.Database.SystemObjectsManager;
using CylaLia.ProcessForce.UI.Overrides;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API;
using CylaLia.Core.v2.Data.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest
{
    internal partial class QualityControlTestTools
    {
        /// <summary>
        /// Reads the property code on item-property row rowNo of the document loaded from the form,
        /// and builds U_WordCode conditions from its reference codes; a blank property code or no
        /// reference codes gives an empty Conditions.
        /// </summary>
        internal static Conditions GetReferenceCodeConditions(Form form, Int32 rowNo)
        {
            try
            {
                // The document is created with an empty key and then filled by LoadFromForm from
                // this form before any row is selected.
                IQualityControlTest2 _qualityControl = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.QualityControlTest);
                _qualityControl.LoadFromForm(form);
                // SetCurrentLine has to run before U_PrpCode is read, so that the value comes from
                // row rowNo and not from another line.
                _qualityControl.ItemProperties.SetCurrentLine(rowNo);
                if (string.IsNullOrEmpty(_qualityControl.ItemProperties.U_PrpCode))
                    return new Conditions();
                List<string> referenceCodes = GetReferenceCodes(_qualityControl.ItemProperties.U_PrpCode);
                if (referenceCodes.Count == 0) return new Conditions();
                Conditions conditions = new Conditions();
                for (int i = 0; i < referenceCodes.Count; i++)
                {
                    var condition = conditions.Add();
                    // With codes "A" and "B", the first condition gets two opening brackets and
                    // one closing bracket, and the last gets one opening and two closing, giving
                    // ((U_WordCode = A) OR (U_WordCode = B)); with a single code both extra
                    // brackets land on the same condition, giving ((U_WordCode = A)).
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }
                    condition.Alias = "U_WordCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = referenceCodes[i];
                    condition.BracketCloseNum = 1;
                    if (i == referenceCodes.Count - 1)
                    {
                        condition.BracketCloseNum++;
                    }
                    else
                    {
                        // Only conditions before the last get cr_OR, because the relationship
                        // links a condition to the one after it; the last condition has none.
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }

                return conditions;
            }
            catch (Exception exc)
            {
                throw new Exception("Creation of CFL conditions for Reference Codes has failed.", exc);
            }
        }

        /// <summary>
        /// Filters the list by U_OprCode on the operations returned for the manufacturing order
        /// with this DocEntry; a DocEntry of zero or less returns an empty Conditions without any
        /// lookup.
        /// </summary>
        internal static Conditions GetManufacturingOrderOperationConditions(Int32 docEntry)
        { 
            if (docEntry <= 0) return new Conditions();
            try
            {
                List<string> referenceCodes = GetManufacturingOrderOperations(docEntry);
                if (referenceCodes.Count == 0) return new Conditions();
                Conditions conditions = new Conditions();
                for (int i = 0; i < referenceCodes.Count; i++)
                {
                    var condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }
                    condition.Alias = "U_OprCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = referenceCodes[i];
                    condition.BracketCloseNum = 1;
                    if (i == referenceCodes.Count - 1)
                    {
                        condition.BracketCloseNum++;
                    }
                    else
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
            catch (Exception exc)
            {
                // The inner message is copied into the new text, and the original exception is
                // kept as the inner exception.
                throw new Exception($"An unexpected error occurred while the Operation conditions were built: {exc.Message}", exc);
            }

        }

        internal static List<Int32> GetComplaintNoDocuments(String itemCode)
        {
            try
            {
                List<int> complaintNoList;
                QueryManager queryManager = new QueryManager
                {
                    SimpleTableName = "@DORBEFEN_OCPL"
                };
                queryManager.SetSimpleResultFields("DocEntry");
                queryManager.SetSimpleWhereFields("U_ItemCode");
                // The using block disposes of the recordset once its rows have been copied into
                // the list.
                using (CTRecordset recordset = queryManager.ExecuteSimpleParameters("", new Object[] { itemCode }))
                {
                    int itemCount = recordset.RecordCount;
                    if (itemCount == 0) return new List<int>();
                    List<Int32> output = new List<int>();
                    // Walks exactly RecordCount rows, reading the current row before MoveNext
                    // advances the cursor.
                    for (int i = 0; i < itemCount; i++)
                    {
                        output.Add(recordset.Fields.Item("DocEntry").Value);
                        recordset.MoveNext();
                    }

                    complaintNoList = output;
                }

                return complaintNoList;
            }
            catch (Exception exc)
            {
                throw new Exception(exc.Message, exc);
            }
        }

        /// <summary>
        /// Builds DocEntry conditions from the complaint documents for the item; unlike the other
        /// builders, finding none is treated as an error rather than as an empty filter.
        /// </summary>
        internal static Conditions GetComplaintConditions(String itemCode)
        {
            try
            {
                List<Int32> complaints = GetComplaintNoDocuments(itemCode);
                if (complaints.Count == 0)
                    throw new UDOException(Translation.GetTranslatedMessage("DORBEFEN_NOComplainsForSelectedItem"), "QCTest");
                Conditions conditions = new Conditions();
                for (int i = 0; i < complaints.Count; i++)
                {
                    var condition = conditions.Add();
                    condition.BracketOpenNum = 1;
                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }
                    condition.Alias = "DocEntry";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    // CondVal takes text, so each integer DocEntry is passed in its string form.
                    condition.CondVal = complaints[i].ToString();
                    condition.BracketCloseNum = 1;
                    if (i == complaints.Count - 1)
                    {
                        condition.BracketCloseNum++;
                    }
                    else
                    {
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }
                return conditions;
            }
            catch (UDOException exc)
            {
                // A UDOException passes up without being wrapped, so the translated message
                // reaches the caller as it is, while other failures are wrapped below.
                throw exc;
            }
            catch (Exception exc)
            {
                throw new Exception($"An unexpected error occurred while the Complaints conditions were built: {exc.Message}", exc);
            }
        }

    }
}
