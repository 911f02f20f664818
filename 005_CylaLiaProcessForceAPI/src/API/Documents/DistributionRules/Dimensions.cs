/*
 * Reads the company's cost accounting dimensions from ODIM once, when an instance is built, and
 * keeps them keyed by dimension code. The constructor walks the rows in code order, turns each
 * DimActive flag into a yes/no value and keeps the highest code seen as DimensionNumber. Both
 * properties have private setters, so a new instance is needed to see later changes.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Database;
using SAPbobsCOM;

namespace CylaLia.ProcessForce.API.Documents.DistributionRules
{
    /// <summary>The company's cost accounting dimensions (ODIM), by their number (1 to DimensionNumber).</summary>
    public interface IDimensions
    {
        int DimensionNumber { get; }
        Dictionary<int, Dimension> DimensionsList { get; }
    }

    public class Dimensions : IDimensions
    {
        public Dimensions(string token)
        {
            DimensionsList = new Dictionary<int, Dimension>();
            using (var recordset = new CTRecordset(token))
            {
                recordset.DoQuery("SELECT \"DimCode\", \"DimDesc\", \"DimActive\" FROM \"ODIM\" ORDER BY \"DimCode\"");
                while (!recordset.EoF)
                {
                    int number = Convert.ToInt32(recordset.Fields.Item("DimCode").Value);
                    // Any DimActive value other than "Y" counts as tNO. A repeated code would
                    // overwrite the earlier entry.
                    DimensionsList[number] = new Dimension(Convert.ToString(recordset.Fields.Item("DimDesc").Value),
                        Convert.ToString(recordset.Fields.Item("DimActive").Value) == "Y" ? BoYesNoEnum.tYES : BoYesNoEnum.tNO);
                    // DimensionNumber is the highest code, not a count: codes 1, 2 and 5 give 5.
                    // With no rows it stays 0.
                    DimensionNumber = Math.Max(DimensionNumber, number);
                    recordset.MoveNext();
                }
            }
        }

        public int DimensionNumber { get; private set; }

        public Dictionary<int, Dimension> DimensionsList { get; private set; }
    }

    /// <summary>A dimension: its description and whether it is in use.</summary>
    public class Dimension
    {
        public Dimension(string description, BoYesNoEnum isActive)
        {
            Description = description;
            IsActive = isActive;
        }

        public string Description { get; private set; }

        public BoYesNoEnum IsActive { get; private set; }
    }
}
