/*
 * Holds two helpers for the template checkpoint form's event handler. The first is a finding type
 * whose equality ignores its selection flag. The second reads the unit of measure from the form's
 * "UoMDs" user data source. That reader releases the COM objects it fetched on the way.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.UI.Events.Menu.Custom.POSettings;
using CylaLia.ProcessForce.UI.Extensions;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.DI.Attributes;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events.NewMenu;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using CylaLia.ProcessForce.API.Enumerators;
using CylaLia.Core.DI.Attributes.LinkedTables;
using CylaLia.ProcessForce.UI.Activation;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.UI.Controllers.ChooseFromList;
using CylaLia.Core.DI;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointEventHandler : ApplicationItemEvent
    {
        public partial class Finding
        {
            /// <summary>
            /// Selected defaults to false, so callers get an unselected finding unless they ask
            /// otherwise.
            /// </summary>
            public Finding(string code, string description, string classCode, string categoryCode, bool general, bool selected = false)
            {
                Code = code;
                Description = description;
                ClassCode = classCode;
                CategoryCode = categoryCode;
                General = general;
                Selected = selected;
            }

            /// <summary>
            /// Equality compares code, description, class code, category code and the general flag
            /// but not Selected. A finding that has been ticked still matches its unticked copy in
            /// lists, sets and dictionary lookups.
            /// </summary>
            public override bool Equals(object obj)
            {
                var item = obj as Finding;
                return item != null &&
                       Code == item.Code &&
                       Description == item.Description &&
                       ClassCode == item.ClassCode &&
                       CategoryCode == item.CategoryCode &&
                       General == item.General;
            }

            /// <summary>
            /// Hashes the same five fields that Equals compares, so any two equal findings give the
            /// same hash whatever their Selected values.
            /// </summary>
            public override int GetHashCode()
            {
                var hashCode = 1039648646;
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Code);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(Description);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(ClassCode);
                hashCode = hashCode * -1521134295 + EqualityComparer<string>.Default.GetHashCode(CategoryCode);
                hashCode = hashCode * -1521134295 + General.GetHashCode();
                return hashCode;
            }
        }

        private String GetUoMFromDatasource(Form form)
        {
            // Stays empty if reading ValueEx throws, since the catch below swallows the exception.
            string value = "";
            DataSource dataSources = form.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource item = userDataSources.Item("UoMDs");
            try
            {
                value = item.ValueEx;
            }
            catch { }
            finally
            {
                // The COM objects are released in reverse order of how they were fetched. The form
                // passed in is not released here and stays with the caller.
                Tools.Memory.ReleaseComObject((object)item);
                Tools.Memory.ReleaseComObject((object)userDataSources);
                Tools.Memory.ReleaseComObject((object)dataSources);
            }
            return value;
        }
    }
}
