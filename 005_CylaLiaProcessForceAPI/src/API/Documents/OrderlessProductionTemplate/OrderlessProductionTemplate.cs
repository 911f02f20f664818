/*
 * Implements the orderless production template as a header bean with one registered line
 * collection. The header stores the code, name, remarks and date. The lines hold the item,
 * revision, routing, item type, BOM and base line that the production document reads after loading
 * a template with GetByKey. Screen reloads go through the explicit LoadFromForm implementation.
 */
using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.OrderlessProductionTemplate
{
    /// <summary>
    /// The attribute lists four object type constants for this one class.
    /// </summary>
    [UDOObject(ObjectTypes.OrderlessProductionTemplate, ObjectTypes.otOrderlessProductionTemplate, ObjectTypes.orderlessProductionTemplate, ObjectTypes.OlProdTepl)]
    public class OrderlessProductionTemplate : UDOBean, IOrderlessProductionTemplate
    {
        private readonly OrderlessProductionTemplateLines lines;

        public OrderlessProductionTemplate(string token) : base(token)
        {
            // The lines are registered as the child "Lines", so they travel with the header.
            lines = RegisterChild(new OrderlessProductionTemplateLines(this), "Lines");
        }

        /// <summary>
        /// The object code (DORBEFEN_OlProdTepl) and the header table (DORBEFEN_OPRT) differ.
        /// </summary>
        public override string UDOCode
        {
            get { return "DORBEFEN_OlProdTepl"; }
        }

        public override string TableName
        {
            get { return "DORBEFEN_OPRT"; }
        }

        /// <summary>
        /// The production document passes its U_TemplateCode to GetByKey on this bean.
        /// </summary>
        public string Code { get { return Get<string>(); } set { Set(value); } }
        public string Name { get { return Get<string>(); } set { Set(value); } }
        public string U_Remarks { get { return Get<string>(); } set { Set(value); } }
        public DateTime U_Date { get { return Get<DateTime>(); } set { Set(value); } }

        /// <summary>
        /// Read from its screen with what was typed into its lines: the screen's handlers reload the template from the form after a
        /// pick or a choice in a line, to keep what the user has not saved yet.
        /// </summary>
        void UIUDOBean.LoadFromForm(SAPbouiCOM.Form form)
        {
            // As an explicit interface member, this one-argument form is reachable only through a
            // UIUDOBean reference. It forwards to the two-argument overload with true.
            LoadFromForm(form, true);
        }

        public IOrderlessProductionTemplateLines Lines
        {
            get { return lines; }
        }
    }

    /// <summary>
    /// Row fields of DORBEFEN_PRT1 on the collection's current row.
    /// </summary>
    public class OrderlessProductionTemplateLines : ChildBeans<IOrderlessProductionTemplateLines>, IOrderlessProductionTemplateLines
    {
        public OrderlessProductionTemplateLines(UDOBean masterBean) : base(masterBean)
        {
        }

        public override string TableName
        {
            get { return "DORBEFEN_PRT1"; }
        }

        public string U_ItemCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RevCode { get { return Get<string>(); } set { Set(value); } }
        public string U_RtgCode { get { return Get<string>(); } set { Set(value); } }
        public string U_ItemType { get { return Get<string>(); } set { Set(value); } }
        public string U_BomCode { get { return Get<string>(); } set { Set(value); } }
        public int U_BaseLine { get { return Get<int>(); } set { Set(value); } }
    }
}
