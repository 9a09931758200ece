/*
 * Names the XML row kinds and the SQLite tables, and lists columns per table. XML_ELEMENT names
 * become element names in XmlDB and TABLE_TYPE names become SQLite table names. Each column enum's
 * names, in declaration order, make up its table's columns in SQLiteDB.CreateTableColumns.
 */
namespace Jalvatia.Database
{
    public enum XML_ELEMENT
    {
        RECORD,
        UTC,
        PARAM,
        DefineElement
    }

    /// <summary>
    /// Only ZONE_NETWORK, PRODUCT_DATA, PRODUCTION_SCHEDULE, STEP_DATA and ZONE have column enums
    /// below.
    /// </summary>
    public enum TABLE_TYPE
    {
        ZONE_NETWORK,
        PRODUCT_DATA,
        PRODUCTION_SCHEDULE,
        STEP_DATA,
        ZONE,
        COMMAND,
        LINK,
        FLOOR,
        SPEC_INFO,
        OHTARCHIVE
    }

    // 열 순서 = SQLiteDB.Insert 값 순서
    public enum PRODUCT_DATA_COL
    {
        PRODUCT_ID,
        PRODUCT_NAME,
        DISPLAYED_REFERENCE_NAME,
        IDS_OF_STEP,
        XDIMENSION,
        YDIMENSION,
        ZDIMENSION
    }

    public enum PRODUCTION_SCHEDULE_COL
    {
        ID,
        PRODUCT_ID,
        INPUT_NODE_ID,
        CREATION_TIME,
        INTERVAL_TIME,
        LIMIT_TIME,
        PRODUCTION_SCHEDULE_MANUFACTURE_QTY,
        UNIT_VALUE
    }

    public enum STEP_DATA_COL
    {
        ID,
        NAME,
        DESCRIPTION,
        IDS_OF_EQP,
        STEP_TYPE,
        INPUT_PRODUCTS,
        OUTPUT_PRODUCTS,
        PRODUCT_UNIT,
        PROCESSING_TIME_UNIT,
        PROCESSING_TIME_DISTRIBUTION,
        PROCESSING_TIME_MEAN,
        PROCESSING_TIME_OFFSET,
        CASCADING_INTERVAL_TIME,
        BATCH_MINIMUM,
        BATCH_MAXIMUM,
        PROCESSING_PROBABILITY,
        SAMPLING_RATIO
    }

    public enum ZONE_TABLE_COLUMN
    {
        NAME,
        SUBCS,
        ZONE_TYPE
    }

    public enum ZONE_NETWORK_TABLE_COLUMN
    {
        ZONE_NAME,
        ZONE_TYPE,
        LINE,
        LINE_TYPE
    }
}
