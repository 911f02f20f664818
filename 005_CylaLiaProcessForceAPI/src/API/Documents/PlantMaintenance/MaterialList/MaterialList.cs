/*
 * Implements the material list interfaces as beans over the header table DORBEFEN_OMLT and the
 * line table DORBEFEN_MLT1. The header constructor creates the line bean with itself as master and
 * registers it under the name "Items", so the lines are bound to that header before any field is
 * read. Every field property forwards to the base class's Get and Set.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaterialList
{
    [UDOObject(ObjectTypes.MaterialList, ObjectTypes.otMaterialList, ObjectTypes.mtPlantMaintenanceMaterialList)]
    public class MaterialList : UDOBean, IMaterialList
    {
        /// <summary>
        /// Set once in the constructor. Items hands out this same instance, so every caller works
        /// on one shared set of lines and its current line.
        /// </summary>
        private readonly MaterialListItems items;

        public MaterialList(string token) : base(token)
        {
            items = RegisterChild(new MaterialListItems(this), "Items");
        }

        /// <summary>
        /// UDOCode and TableName name the object and its header table. KeyName is not overridden
        /// here, unlike on the meter reading, so the base class's key applies.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_MatList"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OMLT"; }
        }

        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public string U_Class { get { return Get<string>(); } set { Set(value); } }

        public IMaterialListItems Items
        {
            get { return items; }
        }
    }

    public class MaterialListItems : ChildBeans<IMaterialListItems>, IMaterialListItems
    {
        /// <summary>
        /// Only passes the master header to the base; the line table comes from the TableName
        /// override below.
        /// </summary>
        public MaterialListItems(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_MLT1"; }
        }

        /// <summary>
        /// Each property reads and writes the current line, since the collection stands for its
        /// current line.
        /// </summary>
        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevisionCode { get { return Get<string>(); } set { Set(value); } }
        public string U_Description { get { return Get<string>(); } set { Set(value); } }
        public double U_Quantity { get { return Get<double>(); } set { Set(value); } }
        public string U_UoM { get { return Get<string>(); } set { Set(value); } }
        public string U_WhsCode { get { return Get<string>(); } set { Set(value); } }
        public string U_IssueType { get { return Get<string>(); } set { Set(value); } }
    }
}
