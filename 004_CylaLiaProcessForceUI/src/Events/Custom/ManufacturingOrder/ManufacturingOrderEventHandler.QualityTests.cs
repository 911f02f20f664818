/*
 * Builds SAP Business One UI filter conditions that narrow lookups to quality control tests and
 * test protocol templates tied to a manufacturing order, its items, revisions and operations. Each
 * Get...Conditions method first fetches a list of key strings through a query helper, then turns
 * that list into one OR chain of equality conditions on DocEntry or Code, wrapped in an extra
 * outer pair of brackets. The key lists are read row by row from recordsets that using blocks
 * dispose once read. When nothing matches, a new empty Conditions collection is returned instead
 * of a chain. GetItemCodesToSalesOrder stands apart and gathers the order's header, scrap and
 * coproduct item codes.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using CylaLia.Core.DI.Database;
    using CylaLia.Core.Connection;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Exceptions;
    using CylaLia.ProcessForce.UI.Forms.QualityControlPath;
    using CylaLia.ProcessForce.API.Queries;
    
    partial class ManufacturingOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        /// <summary>
        /// The header item code goes in first and is added even when it is empty. Then come the
        /// scrap item codes and, after them, the coproduct item codes, each only from rows that
        /// IsRowFilled reports as filled and that carry an item code. Duplicates are kept, so an
        /// item that appears as both scrap and coproduct is listed twice.
        /// </summary>
        private static List<string> GetItemCodesToSalesOrder(IManufacturingOrder udo)
        {
            List<string> itemCodes = new List<string>();
            itemCodes.Add(udo.U_ItemCode);

            // The cast to ChildBeans is needed because IsRowFilled is defined on that base type,
            // not on the scrap row interface.
            foreach (string itemCode in udo.Scraps.Where(p=>(p as ChildBeans).IsRowFilled() &&  !string.IsNullOrEmpty(p.U_ItemCode)).Select(p => p.U_ItemCode))
            {
                itemCodes.Add(itemCode);
            }

            foreach (string itemCode in udo.Coproducts.Where(p=> (p as ChildBeans).IsRowFilled() &&  !string.IsNullOrEmpty(p.U_ItemCode)).Select(p => p.U_ItemCode))
            {
                itemCodes.Add(itemCode);
            }

            return itemCodes;
        }

        /// <summary>
        /// An empty itemCode picks the order-wide query, and then revisionCode and operationCode
        /// are ignored. Any other itemCode picks the item/revision/operation query. Worked example
        /// with ids "5" and "9": the first condition gets open brackets 2, DocEntry = 5, close
        /// brackets 1 and OR; the second gets open 1, DocEntry = 9, close 2. Together they read
        /// ((DocEntry = 5) OR (DocEntry = 9)). A single id "5" gets 2 and 2 with no relationship,
        /// giving ((DocEntry = 5)).
        /// </summary>
        private SAPbouiCOM.Conditions GetOpenQualityControlTestConditions(int manufacturingOrderId, string itemCode = "", string revisionCode = "", string operationCode = "")
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            List<string> matchingQualityTestIds = string.IsNullOrEmpty(itemCode) ? GetMatchingQualityControlTestIds(manufacturingOrderId) : GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation(manufacturingOrderId, itemCode, revisionCode, operationCode);
            if (matchingQualityTestIds.Count == 0)
            {
                // This new empty collection is returned in place of the one created above, so no
                // condition is added when nothing matches.
                return new SAPbouiCOM.Conditions();
            }

            for (int i = 0; i < matchingQualityTestIds.Count; i++)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    // Only the first condition opens the outer bracket that groups the whole OR
                    // chain.
                    condition.BracketOpenNum += 1;
                }

                condition.Alias = "DocEntry";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = matchingQualityTestIds[i];
                condition.BracketCloseNum = 1;
                // Only the last condition closes the outer bracket and leaves Relationship unset.
                // Every earlier condition is joined to the next one by OR.
                if (i == matchingQualityTestIds.Count - 1)
                {
                    condition.BracketCloseNum += 1;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Builds the same bracketed DocEntry OR chain as GetOpenQualityControlTestConditions, but
        /// always uses the item/revision/operation query with an empty operation code.
        /// </summary>
        private SAPbouiCOM.Conditions GetOpenQualityControlTestRawMaterialConditions(int manufacturingOrderId, string itemCode, string revisionCode)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            List<string> matchingQualityTestIds = GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation(manufacturingOrderId, itemCode, revisionCode, "");
            if (matchingQualityTestIds.Count == 0)
            {
                return new SAPbouiCOM.Conditions();
            }

            for (int i = 0; i < matchingQualityTestIds.Count; i++)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum += 1;
                }

                condition.Alias = "DocEntry";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = matchingQualityTestIds[i];
                condition.BracketCloseNum = 1;
                if (i == matchingQualityTestIds.Count - 1)
                {
                    condition.BracketCloseNum += 1;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Builds the same bracketed DocEntry OR chain from test ids that the operation-only query
        /// finds for this order.
        /// </summary>
        private SAPbouiCOM.Conditions GetOpenQualityControlTestOperationConditions(int manufacturingOrderId, string operationCode)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            List<string> matchingQualityTestIds = GetMatchingQualityControlTestIdsForOperation(manufacturingOrderId, operationCode);
            if (matchingQualityTestIds.Count == 0)
            {
                return new SAPbouiCOM.Conditions();
            }

            for (int i = 0; i < matchingQualityTestIds.Count; i++)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum += 1;
                }

                condition.Alias = "DocEntry";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = matchingQualityTestIds[i];
                condition.BracketCloseNum = 1;
                if (i == matchingQualityTestIds.Count - 1)
                {
                    condition.BracketCloseNum += 1;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }
        
        /// <summary>
        /// Returns every DocEntry value from the order-wide query as a string, in recordset order.
        /// </summary>
        private List<string> GetMatchingQualityControlTestIds(int manufacturingOrderId)
        {
            List<string> ids = new List<string>();
            using (CTRecordset recordset = new API.Queries.TechnologyQueries.BaseTechnologyQueries().GetMatchingQualityControlTestIds("", manufacturingOrderId))
            {
                int recordCount = recordset.RecordCount;
                if (recordCount == 0)
                {
                    // An empty recordset gives a new empty list and skips the read loop.
                    return new List<string>();
                }

                // The loop runs RecordCount times, and MoveNext after each read moves to the next
                // row, so each row is read exactly once.
                for (int i = 0; i < recordCount; i++)
                {
                    ids.Add(recordset.Fields.Item("DocEntry").Value.ToString());
                    recordset.MoveNext();
                }

                return ids;
            }
        }



        /// <summary>
        /// Reads DocEntry values, as strings, from the query filtered by order, item, revision and
        /// operation. Its read loop works like the one in GetMatchingQualityControlTestIds.
        /// </summary>
        private List<string> GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation(int manufacturingOrderId, string itemCode, string revisionCode, string operationCode)
        {
            List<string> ids = new List<string>();
            using (CTRecordset recordset = new API.Queries.TechnologyQueries.BaseTechnologyQueries().GetMatchingQualityControlTestIdsForItemCodeAndRevisionAndOperation
                ("", manufacturingOrderId, itemCode, revisionCode, operationCode))
            {
                int recordCount = recordset.RecordCount;
                if (recordCount == 0)
                {
                    return new List<string>();
                }

                for (int i = 0; i < recordCount; i++)
                {
                    ids.Add(recordset.Fields.Item("DocEntry").Value.ToString());
                    recordset.MoveNext();
                }

                return ids;
            }
        }

        /// <summary>
        /// Reads DocEntry values, as strings, from the query filtered by order and operation only.
        /// Its read loop works like the one in GetMatchingQualityControlTestIds.
        /// </summary>
        private List<string> GetMatchingQualityControlTestIdsForOperation(int manufacturingOrderId, string operationCode)
        {
            List<string> ids = new List<string>();
            using (CTRecordset recordset = new API.Queries.TechnologyQueries.BaseTechnologyQueries().GetMatchingQualityControlTestIdsForOperation
                ("", manufacturingOrderId, operationCode))
            {
                int recordCount = recordset.RecordCount;
                if (recordCount == 0)
                {
                    return new List<string>();
                }

                for (int i = 0; i < recordCount; i++)
                {
                    ids.Add(recordset.Fields.Item("DocEntry").Value.ToString());
                    recordset.MoveNext();
                }

                return ids;
            }
        }

        /// <summary>
        /// Filters on the Code field of test protocol templates instead of DocEntry. It uses the
        /// same bracket pattern as above, so codes "A" and "B" give ((Code = A) OR (Code = B)).
        /// </summary>
        private SAPbouiCOM.Conditions GetMORTestProtocolConditionsForOperation(string itemCode, string revCode, string operationCode)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            List<string> matchingTestProtocolCodes = GetTestProtocolsForOperation(itemCode, revCode, operationCode);
            if (matchingTestProtocolCodes.Count == 0)
            {
                // When no protocol codes are found, which includes an empty item or operation
                // code, a new empty Conditions collection is returned.
                return new SAPbouiCOM.Conditions();
            }

            for (int i = 0; i < matchingTestProtocolCodes.Count; i++)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum += 1;
                }

                condition.Alias = "Code";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = matchingTestProtocolCodes[i];
                condition.BracketCloseNum = 1;
                if (i == matchingTestProtocolCodes.Count - 1)
                {
                    condition.BracketCloseNum += 1;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Builds the same bracketed Code OR chain as GetMORTestProtocolConditionsForOperation, but
        /// its codes come from GetTestProtocols with no operation code.
        /// </summary>
        private SAPbouiCOM.Conditions GetMORTestProtocolConditions(string itemCode, string revCode)
        {
            SAPbouiCOM.Conditions conditions = new SAPbouiCOM.Conditions();
            List<string> matchingTestProtocolCodes = GetTestProtocols(itemCode, revCode);
            if (matchingTestProtocolCodes.Count == 0)
            {
                return new SAPbouiCOM.Conditions();
            }

            for (int i = 0; i < matchingTestProtocolCodes.Count; i++)
            {
                SAPbouiCOM.Condition condition = conditions.Add();
                condition.BracketOpenNum = 1;
                if (i == 0)
                {
                    condition.BracketOpenNum += 1;
                }

                condition.Alias = "Code";
                condition.Operation = SAPbouiCOM.BoConditionOperation.co_EQUAL;
                condition.CondVal = matchingTestProtocolCodes[i];
                condition.BracketCloseNum = 1;
                if (i == matchingTestProtocolCodes.Count - 1)
                {
                    condition.BracketCloseNum += 1;
                }
                else
                {
                    condition.Relationship = SAPbouiCOM.BoConditionRelationship.cr_OR;
                }
            }

            return conditions;
        }

        /// <summary>
        /// Returns the template codes for an item and revision at one operation, using the company
        /// date as the activation date for the query.
        /// </summary>
        private List<string> GetTestProtocolsForOperation(string itemCode, string revCode, string operationCode)
        {
            List<string> ids = new List<string>();
            // A missing item or operation code returns an empty list at once, and no query is run.
            if (string.IsNullOrEmpty(itemCode) || string.IsNullOrEmpty(operationCode))
            {
                return ids;
            }

            DateTime activationDate = ConnectionHolder.GetCompanyDate("");
            // The revision is declared dynamic so that it can hold either the given code or the
            // raw field value from the default-revision lookup, whose type is passed on to the
            // query unchanged.
            dynamic revision = revCode;
            if (string.IsNullOrEmpty(revCode))
            {
                // When no revision code is given, the item's default revision is used, taken from
                // the first field of the lookup's current row.
                using (var defaultRevision = Query.ItemDetailsQueries.GetDefaultRevision(string.Empty, itemCode))
                {
                    revision = defaultRevision.Fields.Item(0).Value;
                }
            }
            using (CTRecordset recordset = Query.QualityControlQueries.GetTestProtocolTemplatesCodesItemCodeForRetestForMOROperation("", activationDate, itemCode, revision, operationCode))
            {
                // Unlike the DocEntry readers, this loop stops at EoF instead of counting
                // RecordCount, so an empty recordset simply adds nothing.
                while (!recordset.EoF)
                {
                    ids.Add(recordset.Fields.Item("Code").Value);
                    recordset.MoveNext();
                }
            }

            return ids;
        }
    }
}
