/*
 * Builds choose-from-list conditions that limit reference code choices on a test protocol form to
 * the codes linked to the property code of one grid row, with one builder for the test properties
 * lines and one for the item properties lines. Each builder loads the protocol from the form,
 * moves to the given row, reads its property code and gets that code's reference codes from a
 * query helper. It then chains one equality condition per code with OR inside an outer bracket
 * pair. Query failures turn into an empty code list and so into empty conditions, while other
 * failures in a builder are rethrown wrapped. The form's resize info is read from a layout file
 * under the working directory.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using CylaLia.Core.UI;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.WinForm;
using CylaLia.Core.Helpers;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.ProcessForce.UI.Events.Custom.Operations;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProtocol;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Queries.QualityControl;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProtocol
{
    partial class TestProtocolEventHandler : ApplicationItemEvent
    {
        #region Operation class
        internal class Operation
        {

        }
        #endregion

        #region Event conditions methods
        /// <summary>
        /// Works on the Properties lines; rowNo is passed to SetCurrentLine to pick the line whose
        /// property code drives the filter.
        /// </summary>
        private Conditions GetTestPropertyReferenceCodeConditions(Form form, int rowNo)
        {
            try
            {
                // Loading from the form means the property code read below is the value the form
                // holds now.
                ITestProtocol testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                ((object)testProtocol as UIUDOBean).LoadFromForm(form);
                testProtocol.Properties.SetCurrentLine(rowNo);

                // With no property code on the row there is nothing to filter by, so an empty
                // Conditions is returned.
                if (string.IsNullOrEmpty(testProtocol.Properties.U_PrpCode))
                {
                    return new Conditions();
                }

                List<string> refCodes = GetTestPropertyReferenceCodes(testProtocol.Properties.U_PrpCode);
                if (refCodes.Count == 0)
                {
                    return new Conditions();
                }

                Conditions conditions = new Conditions();

                for (int i = 0; i < refCodes.Count; i++)
                {
                    Condition condition = conditions.Add();

                    // Every condition opens and closes one bracket, and the first opens and the
                    // last closes one more. For codes A, B, C this gives ((U_WordCode = A) OR
                    // (U_WordCode = B) OR (U_WordCode = C)). With a single code it opens two,
                    // closes two and sets no relationship.
                    condition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }
                    
                    condition.Alias = "U_WordCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = refCodes[i];

                    condition.BracketCloseNum = 1;

                    if (i == refCodes.Count - 1)
                    {
                        condition.BracketCloseNum++;
                    }
                    else
                    {
                        // The relationship joins this condition to the next one, so only non-last
                        // conditions get OR.
                        condition.Relationship = BoConditionRelationship.cr_OR;
                    }
                }

                return conditions;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new Exception("Creation of CFL conditions for Reference Codes has failed.", ex);
            }
        }

        /// <summary>
        /// Returns the U_WordCode values in the order of the recordset's rows.
        /// </summary>
        private List<string> GetTestPropertyReferenceCodes(string prpCode)
        {
            try
            {
                QualityControlBaseQueries qualityControlBaseQueries = new QualityControlBaseQueries();

                using (CTRecordset rs = qualityControlBaseQueries.GetTestPropertyReferenceCodes("", prpCode))
                {
                    // RecordCount is read once and bounds the loop, so the loop never checks for
                    // end of data itself.
                    int recordCount = rs.RecordCount;

                    if (recordCount == 0)
                    {
                        return new List<string>();
                    }

                    List<string> refCodes = new List<string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        // Reads the current row before MoveNext advances, so swapping these two
                        // lines would skip the first row.
                        refCodes.Add(rs.Fields.Item("U_WordCode").Value);

                        rs.MoveNext();
                    }

                    return refCodes;
                }
            }
            catch
            {
                // Any failure, including in the query, is swallowed; callers then see no codes and
                // return empty conditions.
                return new List<string>();
            }
        }

        /// <summary>
        /// Same steps as the test property builder, but it reads the ItemProperties lines and uses
        /// GetReferenceCodes for the lookup.
        /// </summary>
        private Conditions GetReferenceCodeConditions(Form form, int rowNo)
        {
            try
            {
                ITestProtocol testProtocol = UdoFactoryClass.CreateDocument("", ObjectTypes.TestProtocol);
                ((object)testProtocol as UIUDOBean).LoadFromForm(form);
                testProtocol.ItemProperties.SetCurrentLine(rowNo);

                if (string.IsNullOrEmpty(testProtocol.ItemProperties.U_PrpCode))
                {
                    return new Conditions();
                }

                List<string> refCodes = GetReferenceCodes(testProtocol.ItemProperties.U_PrpCode);
                if (refCodes.Count == 0)
                {
                    return new Conditions();
                }

                Conditions conditions = new Conditions();

                for (int i = 0; i < refCodes.Count; i++)
                {
                    Condition condition = conditions.Add();

                    condition.BracketOpenNum = 1;

                    if (i == 0)
                    {
                        condition.BracketOpenNum++;
                    }

                    condition.Alias = "U_WordCode";
                    condition.Operation = BoConditionOperation.co_EQUAL;
                    condition.CondVal = refCodes[i];

                    condition.BracketCloseNum = 1;

                    if (i == refCodes.Count - 1)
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
            catch (Exception ex)
            {
                throw new Exception("Creation of CFL conditions for Reference Codes has failed.", ex);
            }
        }

        /// <summary>
        /// Matches GetTestPropertyReferenceCodes except for the query method it calls.
        /// </summary>
        private List<string> GetReferenceCodes(string prpCode)
        {
            try
            {
                QualityControlBaseQueries qualityControlBaseQueries = new QualityControlBaseQueries();

                using (CTRecordset rs = qualityControlBaseQueries.GetReferenceCodes("", prpCode))
                {
                    int recordCount = rs.RecordCount;

                    if (recordCount == 0)
                    {
                        return new List<string>();
                    }

                    List<string> refCodes = new List<string>();

                    for (int i = 0; i < recordCount; i++)
                    {
                        refCodes.Add(rs.Fields.Item("U_WordCode").Value);

                        rs.MoveNext();
                    }

                    return refCodes;
                }
            }
            catch
            {
                return new List<string>();
            }
        }
        #endregion
        
        public void InitializeFormResizeInfo()
        {
            // The path is built from Environment.CurrentDirectory, so the layout file is found
            // only if the process runs from the folder containing UI\Forms.
            formresizer = new FormResizeInfo(Environment.CurrentDirectory + @"\UI\Forms\Custom\QualityControl\TestProtocol\DORBEFEN_TestProtocolForm.xml");
        }
    }
}
