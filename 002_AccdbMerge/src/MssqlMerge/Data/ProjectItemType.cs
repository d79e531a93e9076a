namespace MssqlMerge.Data
{
    /// <summary>
    /// Kind of a project item. One enum serves every use: the object kinds a project holds a list
    /// for, the categories of the object counts and the settings, and the kinds of text shown in a
    /// diff tab. Every member has its own value, so each can stand in one switch with the others;
    /// Query (the project's list of views, Queries) and StoredProcedure (its list of procedures)
    /// name the lists whose items are of the kinds View and Procedure.
    /// </summary>
    public enum ProjectItemType
    {
        // Object kinds, one list each in Project.
        Schema,
        Table,
        View,
        Query,
        Procedure,
        StoredProcedure,
        Function,
        TableTrigger,
        ViewTrigger,
        DdlTrigger,
        Index,
        ViewIndex,
        UniqueConstraint,
        CheckConstraint,
        DefaultConstraint,
        ForeignKey,
        UdDataType,
        UdTableType,
        TableChangeTracking,
        Sequence,
        XmlSchemaCollection,

        // Categories of the object counts and of the object types in the settings.
        Tables,
        Views,
        ProceduresAndFunctions,
        ProceduresAndFunctionsNotNative,
        Triggers,
        Indexes,
        Keys,
        ForeignKeys,
        Defaults,
        InternalFunction,
        InternalFunctionOtherType,
        Relations,
        RelationsOtherType,
        ProjectReference,
        IgnoreTable,
        IgnoreWord,
        SchemaInformation,
        SchemaInformationSub,
        SchemaInformationMissingSubCount,
        AccessPropertyQueries,
        AccessPropertyQueriesGUID,
        AccessPropertyTables,
        AccessPropertyTablesGuid,
        AccessPropertyTableGroups,
        AccessVerCLSID,
        AccessVerCLSIDProperties,
        AccessVersionNum,
        AccessVersionNumGuid,
        ACDBVersionInformation,
        ACDBRuntimeLog,
        ACDBQueryInformation,
        Exit,

        // Kinds of text a diff tab shows.
        SchemaScript,
        TablesStructure,
        TablesStructText,
        TableData,
        ViewSql,
        ViewsDbo,
        ViewsDefn,
        StoredProcsDbo,
        StoredProcsSql,
        StoredProcsDefn,
        StoredProcText,
    }
}
