/*
 * For each entry in the plant-maintenance entity map, creates one class record and then one
 * category record tied to it. The entry key supplies the codes and the value supplies the names
 * and descriptions. Each category points back at its class through U_ClassCode, which is built
 * with the same rule as the class code. The two adds sit in separate try blocks, so an exception
 * from the class add still lets the category add run. Run returns a new Result whatever the add
 * results were.
 */
using System;
using System.Collections.Generic;
using CylaLia.Core.DI.Setup.Actions;
using CylaLia.Core.DI.Setup.Attributes;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.CommonMasterData.Category;
using CylaLia.ProcessForce.API.Documents.CommonMasterData.Class;
using CylaLia.ProcessForce.API.Tools;

namespace CylaLia.ProcessForce.Database.Actions
{
    [ExecuteInstallAction(true)]
    internal class AddInitialDefinitionForClassesAndCategories : SetupCustomAction
    {
        public override Result Run(ProgressBarManager progressBar = null)
        {
            List<string> messages = new List<string>();
            // Keys become code prefixes and values become name prefixes; an empty map adds
            // nothing.
            Dictionary<string, string> entities = PlantMaintenanceTools.GetPmEntities();
            foreach (KeyValuePair<string, string> entity in entities)
            {
                try
                {
                    IClass classDefinition = UdoFactoryClass.CreateDocument("", ObjectTypes.Class);
                    // For a key "Pump" with value "Pump Unit", the code becomes "PumpClass" and
                    // the name becomes "Pump Unit Class".
                    classDefinition.Code = entity.Key + "Class";
                    classDefinition.Name = entity.Value + " Class";
                    classDefinition.U_Description = entity.Value + " Class";
                    classDefinition.U_Entity = entity.Key;
                    classDefinition.U_OutOfService = "N";
                    // A nonzero return code from Add is recorded together with the class code.
                    int classResult = classDefinition.Add();
                    if (classResult != 0)
                        messages.Add(string.Format("Class {0} result: {1}", classDefinition.Code, classResult));
                }
                catch (Exception)
                {
                }

                try
                {
                    ICategory category = UdoFactoryClass.CreateDocument("", ObjectTypes.Category);
                    category.Code = entity.Key + "Category";
                    category.Name = entity.Value + " Category";
                    category.U_Description = entity.Value + " Category";
                    category.U_Entity = entity.Key;
                    // This uses the same rule as the class code above, so for key "Pump" the
                    // category "PumpCategory" links to "PumpClass".
                    category.U_ClassCode = entity.Key + "Class";
                    category.U_OutOfService = "N";
                    int categoryResult = category.Add();
                    if (categoryResult != 0)
                        messages.Add(string.Format("Category {0} result: {1}", category.Code, categoryResult));
                }
                catch (Exception)
                {
                }
            }
            return new Result();
        }
    }
}
