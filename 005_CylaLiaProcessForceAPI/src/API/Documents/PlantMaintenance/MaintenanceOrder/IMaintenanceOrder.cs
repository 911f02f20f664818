using System;
using System.Collections.Generic;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.API.Documents.PlantMaintenance.MaintenanceOrder
{
    /// <summary>Maintenance order (UDO DORBEFEN_MainOrd, header DORBEFEN_OMTR).</summary>
    public interface IMaintenanceOrder : IUDOBean, UIUDOBean
    {
        int DocEntry { get; set; }
        int DocNum { get; set; }
        int Series { get; set; }
        IMaintenanceOrderTasks Tasks { get; }
        IMaintenanceOrderChecklists Checklists { get; }
        IMaintenanceOrderMaterials Materials { get; }
        IMaintenanceOrderTools Tools { get; }
        IMaintenanceOrderAttachments Attachments { get; }
        IMaintenanceOrderActivities Activities { get; }
        IMaintenanceOrderDocuments Documents { get; }
        IMaintenanceOrderRouteMaintenanceOrders RouteMaintenanceOrders { get; }
        IMaintenanceOrderRouteTasks RouteTasks { get; }
        IMaintenanceOrderRouteChecklists RouteChecklists { get; }
        IMaintenanceOrderRouteMaterials RouteMaterials { get; }
        IMaintenanceOrderRouteTools RouteTools { get; }
    }

    /// <summary>Tasks lines (table DORBEFEN_MTR1); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTasks : IUDOChildBean, IEnumerable<IMaintenanceOrderTasks>
    {
    }

    /// <summary>Checklists lines (table DORBEFEN_MTR2); as a collection, the current line.</summary>
    public interface IMaintenanceOrderChecklists : IUDOChildBean, IEnumerable<IMaintenanceOrderChecklists>
    {
    }

    /// <summary>Materials lines (table DORBEFEN_MTR3); as a collection, the current line.</summary>
    public interface IMaintenanceOrderMaterials : IUDOChildBean, IEnumerable<IMaintenanceOrderMaterials>
    {
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        double U_Quantity { get; set; }
        double U_ActualQty { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_Safety { get; set; }
    }

    /// <summary>Tools lines (table DORBEFEN_MTR4); as a collection, the current line.</summary>
    public interface IMaintenanceOrderTools : IUDOChildBean, IEnumerable<IMaintenanceOrderTools>
    {
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        string U_Description { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
        int U_Duration { get; set; }
        string U_Safety { get; set; }
    }

    /// <summary>Attachments lines (table DORBEFEN_MTR5); as a collection, the current line.</summary>
    public interface IMaintenanceOrderAttachments : IUDOChildBean, IEnumerable<IMaintenanceOrderAttachments>
    {
        string U_FullPath { get; set; }
        string U_Path { get; set; }
        string U_FileName { get; set; }
        DateTime U_AttDate { get; set; }
    }

    /// <summary>Activities lines (table DORBEFEN_MTR6); as a collection, the current line.</summary>
    public interface IMaintenanceOrderActivities : IUDOChildBean, IEnumerable<IMaintenanceOrderActivities>
    {
        string U_CardCode { get; set; }
        string U_Priority { get; set; }
    }

    /// <summary>Documents lines (table DORBEFEN_MTR7); as a collection, the current line.</summary>
    public interface IMaintenanceOrderDocuments : IUDOChildBean, IEnumerable<IMaintenanceOrderDocuments>
    {
    }

    /// <summary>RouteMaintenanceOrders lines (table DORBEFEN_MTR8); as a collection, the current line.</summary>
    public interface IMaintenanceOrderRouteMaintenanceOrders : IUDOChildBean, IEnumerable<IMaintenanceOrderRouteMaintenanceOrders>
    {
    }

    /// <summary>RouteTasks lines (table DORBEFEN_MTR9); as a collection, the current line.</summary>
    public interface IMaintenanceOrderRouteTasks : IUDOChildBean, IEnumerable<IMaintenanceOrderRouteTasks>
    {
        int U_MainOrderLineNo { get; set; }
        int U_Sequence { get; set; }
        string U_TaskCode { get; set; }
        string U_TaskName { get; set; }
        string U_Trade { get; set; }
        int U_EstimatedDuration { get; set; }
        int U_PeopleRequired { get; set; }
        string U_Done { get; set; }
    }

    /// <summary>RouteChecklists lines (table DORBEFEN_MTR10); as a collection, the current line.</summary>
    public interface IMaintenanceOrderRouteChecklists : IUDOChildBean, IEnumerable<IMaintenanceOrderRouteChecklists>
    {
        int U_RouteTaskLineNum { get; set; }
        int U_Sequence { get; set; }
        string U_CheckCode { get; set; }
        string U_CheckScope { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.CheckpointType U_Type { get; set; }
        string U_RequiredEntry { get; set; }
        string U_Done { get; set; }
        string U_MeterType { get; set; }
        string U_ReadingDocNo { get; set; }
        string U_Findings { get; set; }
        string U_MICode { get; set; }
        string U_FollowUp { get; set; }
        string U_MemoFollowUp { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.FollowUpSource U_SourceFollowUp { get; set; }
        string U_Remarks { get; set; }
        string U_Aspect { get; set; }
        string U_AspectDescription { get; set; }
        string U_PointType { get; set; }
        string U_PointTypeDescription { get; set; }
        string U_MethodCode { get; set; }
        string U_Condition { get; set; }
        string U_TemplateMO { get; set; }
        CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common.MaintenanceOrderStatus U_MainOrderStatus { get; set; }
        string U_MainOrderPriority { get; set; }
        string U_MainOrderDocument { get; set; }
    }

    /// <summary>RouteMaterials lines (table DORBEFEN_MTR11); as a collection, the current line.</summary>
    public interface IMaintenanceOrderRouteMaterials : IUDOChildBean, IEnumerable<IMaintenanceOrderRouteMaterials>
    {
        int U_MainOrderLineNo { get; set; }
        string U_MaterialListCode { get; set; }
        string U_MaterialListDesc { get; set; }
        string U_MaterialListClass { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_Safety { get; set; }
    }

    /// <summary>RouteTools lines (table DORBEFEN_MTR12); as a collection, the current line.</summary>
    public interface IMaintenanceOrderRouteTools : IUDOChildBean, IEnumerable<IMaintenanceOrderRouteTools>
    {
        int U_MainOrderLineNo { get; set; }
        string U_ItemCode { get; set; }
        string U_ItemName { get; set; }
        string U_RevisionCode { get; set; }
        string U_MICode { get; set; }
        string U_MIName { get; set; }
        string U_SerialNo { get; set; }
        string U_EquipmentCard { get; set; }
        string U_Description { get; set; }
        double U_Quantity { get; set; }
        string U_UoM { get; set; }
        string U_WhsCode { get; set; }
        string U_IssueType { get; set; }
        double U_Hours { get; set; }
        double U_TotalHours { get; set; }
        string U_MO { get; set; }
        int U_Duration { get; set; }
        string U_Safety { get; set; }
    }
}
