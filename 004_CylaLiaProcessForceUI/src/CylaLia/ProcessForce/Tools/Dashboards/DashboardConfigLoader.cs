/*
 * Keeps the dashboard configurations in a static list, loaded lazily from DashboardConfig.xml in
 * the ProcessForce application data path. The DashboardConfiguraitons getter loads the list on
 * first access and again whenever it is empty. SaveConfiguration writes the full list to the file,
 * then rebuilds the cache from the written document so later reads match the file.
 */
using CylaLia.Core;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace CylaLia.ProcessForce.Tools.Dashboards
{
    public class DashboardConfigLoader
    {
        public static List<DashboardConfig> _configurations;
        public static string ConfigurationFile
        {
            get
            {
                return Path.Combine(CoreConfiguration.PFApplicationSpecificDataPath, "DashboardConfig.xml");
            }
        }
        public static List<DashboardConfig> DashboardConfiguraitons
        {
            get
            {
                // When the file does not exist, the list stays empty, so every later access tries
                // loading again.
                if (_configurations == null)
                {
                    _configurations = new List<DashboardConfig>();
                    LoadConfiguration();
                }
                else if (_configurations.Count==0)
                {
                    LoadConfiguration();
                }

                return _configurations;
            }
        }

        public static void SaveConfiguration(List<DashboardConfig> dashboards)
        {
            XElement root = new XElement("DashboardConfigurations");

            foreach (DashboardConfig d in dashboards)
            {
                XElement dashboard = new XElement("DashboardConfiguration",
                    new XElement("Id", d.ID),
                    new XElement("Name", d.Name),
                    new XElement("PFObject", d.PFObject),
                    new XElement("PFObjectProperty", d.PFObjectProperty),
                    new XElement("SapForm", d.SapForm),
                    new XElement("SapLinkField", d.SapLinkField));
                root.Add(dashboard);
            }

            XDocument Engines = new System.Xml.Linq.XDocument(root);
            // Overwrites the whole file; entries left out of the dashboards argument are dropped.
            Engines.Save(ConfigurationFile);

            // Parses the in-memory document instead of rereading the file, so the cache holds new
            // objects, not the instances passed in.
            _configurations = LoadConfiguration(Engines);
        }

        public static void LoadConfiguration()
        {
            if (File.Exists(ConfigurationFile))
            {
                // Replaces the cache wholesale; a file without DashboardConfiguration elements
                // gives an empty list.
                _configurations = LoadConfiguration(XDocument.Load(ConfigurationFile));
            }
        }

        private static List<DashboardConfig> LoadConfiguration(XDocument xDoc)
        {
            // Every child element is required: if Id, Name or any other one is missing, reading
            // its Value throws a NullReferenceException.
            return xDoc.Descendants("DashboardConfiguration").Select(dc => new DashboardConfig
            {
                ID = dc.Element("Id").Value,
                Name = dc.Element("Name").Value,
                PFObject = dc.Element("PFObject").Value,
                PFObjectProperty = dc.Element("PFObjectProperty").Value,
                SapForm = dc.Element("SapForm").Value,
                SapLinkField = dc.Element("SapLinkField").Value,

    }).ToList<DashboardConfig>();
        }
    }
}
