/*
 * Runs one account through the whole licence flow against live services: registration, a refused
 * trial before verification, verification with the code read from the mailed file, a single trial
 * licence, login, and a password reset that makes the old password fail. A second case checks that
 * the HTTP client path is refused by the licence server. RequireServers turns a missing database
 * or mail server into one clear failure message rather than a connection error deep in the flow.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using Jalvatia.Database;
using MySql.Data.MySqlClient;
using Xunit;

namespace Jalvatia.Tests.Licence
{
    // Reaches what .ci/run starts on this machine (README, "Licence accounts"), through the tests' App.config:
    // MariaDB with the licence schema, stubs/MailServer (mails kept in LicenseMailDir), stubs/LicenseServer.
    public class LicenseAccountTests
    {
        private static void RequireServers()
        {
            try
            {
                using (var conn = new MySqlConnection(MySQLDBOption.ConnectionString())) conn.Open();
                using (new TcpClient(SmtpOption.Host(), SmtpOption.Port())) { }
            }
            catch (Exception e)
            {
                throw new InvalidOperationException("The licence tests need MariaDB (LicenseDBConnection) and stubs/MailServer (LicenseSmtpHost/Port) running, as .ci/run starts them: " + e.Message, e);
            }
        }

        private static string Mailed(string email, string pattern)
        {
            // Takes the last file in name order among those ending in _<email>.eml and returns the
            // first group of the pattern's match. An address with no mail at all makes Last throw.
            string mail = Directory.GetFiles(ConfigurationManager.AppSettings["LicenseMailDir"], "*_" + email + ".eml").OrderBy(f => f).Last();
            return Regex.Match(File.ReadAllText(mail), pattern).Groups[1].Value;
        }

        [Fact]
        public void Account_RegisteredWithTheMailedCode_GetsOneTrialLicence_AndLogsInWithAMailedPassword()
        {
            RequireServers();
            // A fresh GUID in the address keeps each run's account and mail files apart from
            // earlier runs that share the same database and mail directory.
            string email = "user" + Guid.NewGuid().ToString("N") + "@jalvatia.test";
            Assert.Equal((true, "Verification email sent"), LicenseDirectManager.CCLRegister(email, "Ann", "Ann Co", "pw-1"));
            Assert.Equal((false, "Email not verified"), LicenseDirectManager.CCLTrialLicense(email, "pw-1"));
            Assert.Equal((true, "Email verified successfully"), LicenseDirectManager.CCLVerifyEmail(email, Mailed(email, @"verification code is: (\d+)")));
            // Verification alone grants nothing: the check still finds no licence until a trial is
            // requested.
            Assert.Equal((false, "No license found"), LicenseDirectManager.CCLLicenseCheck(email, "pw-1"));

            Assert.StartsWith("License granted, Key: ", LicenseDirectManager.CCLTrialLicense(email, "pw-1").message);
            // A second trial request succeeds without issuing another key, which is the one trial
            // licence of the test's name.
            Assert.Equal((true, "License already exists"), LicenseDirectManager.CCLTrialLicense(email, "pw-1"));
            Assert.Equal((true, "License is valid"), LicenseDirectManager.CCLLicenseCheck(email, "pw-1"));
            Assert.Equal((true, "Login successful"), LicenseDirectManager.CCLLoginCheck(email, "pw-1"));

            Assert.True(LicenseDirectManager.CCLForgotPassword(email).success);
            // After the reset, the old password fails and only the mailed temporary password logs
            // in.
            Assert.Equal((false, "Invalid password"), LicenseDirectManager.CCLLoginCheck(email, "pw-1"));
            Assert.Equal((true, "Login successful"), LicenseDirectManager.CCLLoginCheck(email, Mailed(email, @"temporary password is: (\w+)")));
        }

        [Fact]
        public void APIManager_LicenceCheck_IsRefusedByTheLicenceServer()
        {
            (bool isValid, string message) = APIManager.CCLLicenseCheck("ann@jalvatia.test", "pw-1").Result;
            Assert.False(isValid);
            Assert.StartsWith("Refused: /api/license/check", message);
        }
    }
}
