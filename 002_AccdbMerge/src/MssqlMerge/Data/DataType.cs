namespace MssqlMerge.Data
{
    /// <summary>
    /// Each member carries the type's own name as SQL Server spells it.
    /// </summary>
    public enum DataType
    {
        bigint,
        binary,
        bit,
        @char,
        date,
        datetime,
        datetime2,
        datetimeoffset,
        @decimal,
        @float,
        geography,
        geometry,
        hierarchyid,
        image,
        @int,
        money,
        nchar,
        ntext,
        numeric,
        nvarchar,
        real,
        smalldatetime,
        smallint,
        smallmoney,
        sql_variant,
        sysname,
        text,
        time,
        timestamp,
        tinyint,
        uniqueidentifier,
        varbinary,
        varchar,
        xml,
    }
}
