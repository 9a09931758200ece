/*
 * Records one simulated sensor scan as a row, either appended to a CSV file for the run or
 * inserted into a SENSOR_DATA table in SQLite. The CSV path is built from the run's start time, so
 * every scan of one run goes to the same file. The header row is written only when that file does
 * not exist yet.
 */
using Jalvatia.Database;
using System;
using System.IO;

namespace Jalvatia.Model.Base
{
    /// <summary>Writes the scans the sensors would report (SENSOR_DATA) to a CSV file of the run.</summary>
    public static class CsvUtils
    {
        public static void GenerateNSaveSensorData(string scanDate, string sensorName, string lineName, string vehicleName, bool isRightDirection,
            uint partID, string partName, ENTITY_TYPE partType, DateTime startDateTime)
        {
            string folder = Path.Combine(Directory.GetCurrentDirectory(), "Simulation Results");
            Directory.CreateDirectory(folder);
            // The yyyyMMdd_HHmmss stamp gives one file for each start second.
            string path = Path.Combine(folder, "SensorData_" + startDateTime.ToString("yyyyMMdd_HHmmss") + ".csv");
            if (!File.Exists(path))
                File.AppendAllText(path, "SCAN_DATE,SENSOR_NAME,LINE_NAME,VEHICLE_NAME,IS_RIGHT_DIRECTION,PART_ID,PART_NAME,PART_TYPE" + Environment.NewLine);
            // The bool is written as True or False, and the part type as its enum name.
            File.AppendAllText(path, string.Join(",", scanDate, sensorName, lineName, vehicleName, isRightDirection, partID, partName, partType) + Environment.NewLine);
        }
    }

    /// <summary>Writes the scans the sensors would report to the SENSOR_DATA table of the connected database.</summary>
    public static class DBUtils
    {
        public static void GenerateNSaveSensorData(DBType dbType, string scanDate, string sensorName, string lineName, string vehicleName, bool isRightDirection,
            uint partID, string partName, ENTITY_TYPE partType)
        {
            // IF NOT EXISTS means only the first call creates the table.
            SQLiteDB.Instance.RunSQLQuery("CREATE TABLE IF NOT EXISTS SENSOR_DATA (SCAN_DATE TEXT, SENSOR_NAME TEXT, LINE_NAME TEXT, VEHICLE_NAME TEXT, " +
                "IS_RIGHT_DIRECTION INTEGER, PART_ID INTEGER, PART_NAME TEXT, PART_TYPE TEXT)");
            // Text values go inside single quotes, with inner quotes doubled by Quote; the bool
            // goes in as 1 or 0.
            SQLiteDB.Instance.RunSQLQuery(string.Format("INSERT INTO SENSOR_DATA VALUES ('{0}', '{1}', '{2}', '{3}', {4}, {5}, '{6}', '{7}')",
                Quote(scanDate), Quote(sensorName), Quote(lineName), Quote(vehicleName), isRightDirection ? 1 : 0, partID, Quote(partName), partType));
        }

        private static string Quote(string value)
        {
            // Null becomes empty text; for example, a'b becomes a''b.
            return (value ?? string.Empty).Replace("'", "''");
        }
    }
}
