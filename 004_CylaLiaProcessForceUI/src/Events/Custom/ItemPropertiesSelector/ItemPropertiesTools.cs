/*
 * Builds a list of Property objects, each an id and a name, from the rows returned by a system
 * query.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Queries.SystemQueries;

namespace CylaLia.ProcessForce.UI.Events.Custom.ItemPropertiesSelector
{
    internal class ItemPropertiesTools
    {
        #region Methods

        /// <summary>
        /// Runs GetProperties with an empty argument and reads column 0 as the id and column 1 as
        /// the name of each record, advancing with MoveNext. Zero records give an empty list. The
        /// recordset is disposed in every case, and any exception is rethrown wrapped, keeping the
        /// same message.
        /// </summary>
        public static List<Property>
            GetProperties()
        {
            CylaLia.Core.DI.Database.CTRecordset rsProperties;
            int count;
            List<Property> properties;

            try
            {
                rsProperties = new BaseSystemQueries().GetProperties("");
                try
                {
                    count = rsProperties.RecordCount;
                    if (count == 0) return new List<Property>();

                    properties = new List<Property>();
                    for (int i = 0; i < count; i++)
                    {
                        properties.Add(new Property(rsProperties.Fields.Item(0).Value, rsProperties.Fields.Item(1).Value));
                        rsProperties.MoveNext();
                    }
                }
                finally { rsProperties?.Dispose(); }
            }
            catch (Exception ex) { throw new Exception(ex.Message, ex); }

            return properties;
        }

        #endregion
    }

    /// <summary>
    /// Plain id and name pair built from one recordset row.
    /// </summary>
    internal class Property
    {
        #region Members

        public int Id { get; set; }
        public string Name { get; set; }

        #endregion

        #region Constructors

        public Property(int id, string name)
        {
            Id = id;
            Name = name;
        }
        #endregion
    }
}
