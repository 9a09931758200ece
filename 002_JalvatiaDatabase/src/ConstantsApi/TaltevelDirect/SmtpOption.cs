using System.Configuration;

namespace Jalvatia.Database
{
    /// <summary>
    /// 인증 코드 / 임시 비밀번호 메일을 보내는 SMTP 서버 설정.
    /// appSettings 의 "LicenseSmtpHost", "LicenseSmtpPort", "LicenseSmtpSsl", "LicenseSmtpAccount", "LicenseSmtpPassword" 로 바꿀 수 있고,
    /// 없으면 코드의 원래 값 (smtp.gmail.com:587, SSL) 을 쓴다.
    /// </summary>
    public static class SmtpOption
    {
        public static string Host() { return ConfigurationManager.AppSettings["LicenseSmtpHost"] ?? "smtp.gmail.com"; }

        public static int Port() { return int.Parse(ConfigurationManager.AppSettings["LicenseSmtpPort"] ?? "587"); }

        public static bool EnableSsl() { return bool.Parse(ConfigurationManager.AppSettings["LicenseSmtpSsl"] ?? "true"); }

        public static string Account() { return ConfigurationManager.AppSettings["LicenseSmtpAccount"] ?? "support@licensing.example"; }

        public static string Password() { return ConfigurationManager.AppSettings["LicenseSmtpPassword"] ?? "<SMTP_PASSWORD>"; }
    }
}
