/*
 * Loads unit-of-measure rows from MRP queries into groups of UnitOfMeasure objects. A group built
 * from a token and a numeric group id string can reload its own list with Retrieve.
 * GetUnitOfMeasureGroups reads the units of all items in one query and sorts each row into a group
 * keyed by its GroupId. Both paths map the same columns into a UnitOfMeasure the same way and pass
 * the token on to the query.
 */
using PostSharp.Patterns.Diagnostics;

using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.Tools.DataTransferers
{
internal class UnitOfMeasureGroup
{
    public string Token { get; set; }
    public string GroupId { get; set; }
    public List<UnitOfMeasure> UnitOfMeasures { get; set; }
    public UnitOfMeasureGroup(string token, string groupId)
    {
        Token = token;
        GroupId = groupId;
        // Starts empty and is filled either by Retrieve or by GetUnitOfMeasureGroups appending
        // rows.
        UnitOfMeasures = new List<UnitOfMeasure>(1);
    }
    [Log("extreeme")]
    public void Retrieve()
    {
        try
        {
            // Cleared first so that a repeated call replaces the list instead of appending
            // duplicates; on zero rows the list stays empty.
            UnitOfMeasures.Clear();
            // GroupId must parse as an int, or Convert.ToInt32 throws FormatException before the
            // query runs.
            using (var queryResult = new CylaLia.ProcessForce.API.Queries.MRP.MRPBaseQueries().GetItemUnits(Token, Convert.ToInt32(GroupId)))
            {
                var queryResultRecCount = queryResult.RecordCount;
                if (queryResultRecCount == 0)
                    return;

                for (int i = 0; i < queryResultRecCount; i++)
                {
                    UnitOfMeasure unitOfMeasure = new UnitOfMeasure();
                    unitOfMeasure.Entry = queryResult.Fields.Item("Entry").Value;
                    unitOfMeasure.Code = queryResult.Fields.Item("Code").Value;
                    unitOfMeasure.Name = queryResult.Fields.Item("Name").Value;
                    unitOfMeasure.Quantity = queryResult.Fields.Item("Quantity").Value;
                    unitOfMeasure.BaseQuantity = queryResult.Fields.Item("BaseUnitQuantity").Value;
                    // Only the exact string "Y" marks the default unit; "N" or any other value
                    // gives false.
                    unitOfMeasure.IsDefault = queryResult.Fields.Item("IsDefault").Value == "Y";
                    UnitOfMeasures.Add(unitOfMeasure);
                    queryResult.MoveNext();
                }
            }

        }
        catch (Exception)
        {
            throw;
        }
    }
    [Log("detailed")]
    internal static Dictionary<int, UnitOfMeasureGroup> GetUnitOfMeasureGroups(string token = "")
    {
        try
        {
            Dictionary<int, UnitOfMeasureGroup> dictionary = new Dictionary<int, UnitOfMeasureGroup>(1);
            using (var queryResult = new CylaLia.ProcessForce.API.Queries.MRP.MRPBaseQueries().GetItemUnitsForAllItems(token))
            {
                var queryResultRecCount = queryResult.RecordCount;
                // When there are no rows, the method returns an empty dictionary rather than null.
                if (queryResultRecCount == 0)
                    return dictionary;

                for (int i = 0; i < queryResultRecCount; i++)
                {
                    // Rows that share a GroupId go into one group: GroupIds 3, 3, 5 give two
                    // groups, and group 3 holds two units.
                    int groupId = queryResult.Fields.Item("GroupId").Value;
                    if (!dictionary.ContainsKey(groupId))
                        dictionary.Add(groupId, new UnitOfMeasureGroup(token, groupId.ToString()));
                    UnitOfMeasure unitOfMeasure = new UnitOfMeasure();
                    unitOfMeasure.Entry = queryResult.Fields.Item("Entry").Value;
                    unitOfMeasure.Code = queryResult.Fields.Item("Code").Value;
                    unitOfMeasure.Name = queryResult.Fields.Item("Name").Value;
                    unitOfMeasure.Quantity = queryResult.Fields.Item("Quantity").Value;
                    unitOfMeasure.BaseQuantity = queryResult.Fields.Item("BaseUnitQuantity").Value;
                    unitOfMeasure.IsDefault = queryResult.Fields.Item("IsDefault").Value == "Y";
                    dictionary[groupId].UnitOfMeasures.Add(unitOfMeasure);
                    queryResult.MoveNext();
                }
            }
            return dictionary;
        }
        catch (Exception)
        {
            throw;
        }
    }
}
}
