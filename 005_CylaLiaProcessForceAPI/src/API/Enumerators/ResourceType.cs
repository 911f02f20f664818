namespace CylaLia.ProcessForce.API.Enumerators
{
    /// <summary>
    /// Type of a resource (U_RscType of the resources and of the routing operation resources: M, L,
    /// T, S). The numbers are those of the chart's resource type, which the chart casts to.
    /// </summary>
    public enum ResourceType
    {
        /// <summary>No resource (N: a maintainable item's resource type when none is assigned).</summary>
        [DatabaseValue("N")]
        NotSet = 0,
        [DatabaseValue("M")]
        Machine = 1,
        [DatabaseValue("L")]
        Labour = 2,
        // The load report's spelling.
        [DatabaseValue("L")]
        Labor = Labour,
        [DatabaseValue("T")]
        Tool = 3,
        [DatabaseValue("S")]
        Subcontractor = 4,
        /// <summary>A maintenance order's booking of a resource (no code in the database's values).</summary>
        MaintenanceOrder = 10,
        /// <summary>An input line (no resource time of its own; no code in the database's values).</summary>
        Input = 11,
        [DatabaseValue("S")]
        Subcontracting = Subcontractor,
        // The resource screen's spelling.
        [DatabaseValue("S")]
        Outside = Subcontractor,
        // The load report's spelling.
        [DatabaseValue("T")]
        rtTool = Tool,
        /// <summary>The load report's fixture, counted on its machine's times (no code in the database's values).</summary>
        rtFixture = 12,
        // The order screen's right-click names (a tool, a subcontractor).
        [DatabaseValue("T")]
        Tools = Tool,
        [DatabaseValue("S")]
        S = Subcontractor,
    }
}
