/*
 * Reads which choose-from-list columns should be visible from an XML file. Each Column element
 * under a Table element becomes one tuple: the table's tableName, the column's name and its parsed
 * visible flag, in document order. Any failure while loading or reading is wrapped in an
 * ExtractionException, and the outer catch passes that on unchanged.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.ProcessForce.Tools.BindingExtractor;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.XPath;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.UI.Events.Helpers.ChooseFromListConfig
{
    public class ChooseFromListColumnsConfiguration
    {
        public static List<Tuple<string, string, bool>> GetColumnsConfiguration()
        {
            try
            {
                const string relativePath = @"UI\Events\Helpers\ChooseFromListConfig\ChooseFromListColumnsSettings.xml";
                // The path is resolved against the process's current working directory, so the
                // file is found only when the program runs from the expected folder.
                string filePath = System.IO.Path.Combine(Environment.CurrentDirectory, relativePath);

                try
                {
                    List<Tuple<string, string, bool>> columnsConfiguration = new List<Tuple<string, string, bool>>();

                    XDocument xmlFile = XDocument.Load(filePath);
                    var tableQuery = from table in xmlFile.Descendants("Table") select table;

                    foreach (var table in tableQuery)
                    {
                        string tableName = table.Attribute("tableName").Value;

                        var columnQuery = from column in table.Descendants("Column") select column;
                        foreach (var column in columnQuery)
                        {
                            // If a tableName, name or visible attribute is missing, reading its
                            // Value throws, and the whole read fails as an ExtractionException.
                            string name = column.Attribute("name").Value;
                            // bool.Parse accepts "true" or "false" in any letter case. Any other
                            // text throws, which stops the whole read instead of skipping that
                            // column.
                            bool visibilty = bool.Parse(column.Attribute("visible").Value);

                            columnsConfiguration.Add(new Tuple<string, string, bool>(tableName, name, visibilty));
                        }
                    }
                    return columnsConfiguration;
                }
                catch (Exception ex)
                {
                    throw new ExtractionException("CFL Columns configuration could not be extracted.", ex);
                }
            }
            catch
            {
                throw;
            }
        }
    }
}
