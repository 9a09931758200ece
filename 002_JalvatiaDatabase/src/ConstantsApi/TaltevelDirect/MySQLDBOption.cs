using System.Configuration;

namespace Jalvatia.Database
{
    /// <summary>
    /// 라이선스 DB (MariaDB, 스키마: Sql/license_schema.sql) 접속 문자열.
    /// appSettings 의 "LicenseDBConnection" 으로 바꿀 수 있고, 없으면 이 컴퓨터의 DB 에 접속한다.
    /// </summary>
    public static class MySQLDBOption
    {
        public static string ConnectionString()
        {
            return ConfigurationManager.AppSettings["LicenseDBConnection"]
                ?? "Server=127.0.0.1;Port=3306;Database=jalvatia_license;Uid=jalvatia;Pwd=jalvatia;SslMode=None;";
        }
    }
}
