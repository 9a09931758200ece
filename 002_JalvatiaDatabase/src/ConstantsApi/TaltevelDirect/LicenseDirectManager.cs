/*
 * Backs a small account-and-license service on a MySQL database: the public CCL methods register
 * users, confirm their email with a six-digit code, issue and check a 30-day trial license, reset
 * or change passwords, and read or record a device MAC address. Every public method opens its own
 * connection from the shared static connection string and trims and lowercases the email. Each one
 * returns a success flag with a short message instead of throwing. Most outcomes, success or
 * failure, are also written to the licenselog table through InsertLicenseLog, which uses a
 * separate connection. The expected order for a user is register, then verify email, then request
 * a trial license or log in; the trial and login steps refuse accounts whose isVerified flag is
 * still false.
 */
using BCrypt.Net;
using MySql.Data.MySqlClient;
using System;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Mail;
using System.Net.Sockets;
using System.Security.Cryptography;

namespace Jalvatia.Database
{
    /// <summary>
    /// CloudContants용 DirectDB 함수 모음
    /// </summary>
    public static class LicenseDirectManager
    {
        /// <summary>
        /// Writes one audit row per call holding the API name, the message cut to at most 255
        /// characters and the address from GetLocalIPAddress. It opens its own connection rather
        /// than using the caller's, so the row is stored independently of any transaction or reader
        /// the caller has open. A database failure is only printed to the console, so logging never
        /// changes a caller's result.
        /// </summary>
        private static void InsertLicenseLog(string apiName, string detailMessage)
        {
            // 1. 콘솔에도 실시간으로 출력
            Console.WriteLine($"[LicenseLog] {apiName}: {detailMessage}");

            // 2. 진단용: 사용자 IP와 Context를 미리 추출
            string userIP = GetLocalIPAddress();
            // A 300-character message keeps its first 255 characters; anything of 255 characters
            // or fewer passes through unchanged.
            string truncatedContext = detailMessage.Length > 255
                ? detailMessage.Substring(0, 255)
                : detailMessage;

            // 3. DB에 저장
            try
            {
                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();
                    string sql = @"
                        INSERT INTO licenselog (apiname, context, ip, datetime) 
                        VALUES (@apiname, @context, @ip, NOW())";
                    using (var cmd = new MySqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@apiname", apiName);
                        cmd.Parameters.AddWithValue("@context", truncatedContext);
                        cmd.Parameters.AddWithValue("@ip", userIP);
                        // The datetime value comes from the database server's NOW(), not from this
                        // process's clock.
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                // DB 기록 실패 시 상세 에러(StackTrace)까지 출력
                Console.WriteLine($"[InsertLicenseLog] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
            }
        }

        /// <summary>
        /// Creates an unverified account and emails its code. The duplicate check, the insert and
        /// the LastIP update share one transaction, and the email is sent before the commit. If
        /// sending throws, the rollback removes the new row and the caller gets "Internal server
        /// error". The password is stored only as a BCrypt hash; the six-digit code is stored as
        /// plain text so CCLVerifyEmail can compare it.
        /// </summary>
        public static (bool success, string message) CCLRegister(string email, string username, string cName, string password)
        {
            try
            {
                // 유효성 검증
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(username) ||
                    string.IsNullOrEmpty(cName) || string.IsNullOrEmpty(password))
                {
                    InsertLicenseLog("RequestRegister", "Failure: Missing required fields");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                username = username.Trim();

                // The code and the BCrypt hash are both computed before the connection opens.
                // BCrypt hashing is slow by design, so this keeps that cost outside the
                // transaction.
                string verificationCode = GenerateVerificationCode();
                string passwordHash = BCrypt.Net.BCrypt.HashPassword(password);

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();
                    using (var transaction = conn.BeginTransaction())
                    {
                        try
                        {
                            // 1) 중복 이메일 체크
                            string checkSql = @"
                                SELECT COUNT(*) 
                                FROM carlouser 
                                WHERE LOWER(TRIM(Email)) = @Email";
                            using (var checkCmd = new MySqlCommand(checkSql, conn, transaction))
                            {
                                checkCmd.Parameters.AddWithValue("@Email", email);
                                // Any existing row with the normalized email aborts the
                                // registration. The rollback here only ends the transaction, since
                                // nothing has been written yet.
                                int count = Convert.ToInt32(checkCmd.ExecuteScalar());
                                if (count > 0)
                                {
                                    InsertLicenseLog("RequestRegister", "Failure: Email already registered: " + email);
                                    transaction.Rollback();
                                    return (false, "Email already registered");
                                }
                            }

                            // 2) 사용자 레코드 삽입 (isVerified = FALSE)
                            string insertSql = @"
                                INSERT INTO carlouser 
                                    (Email, name, CName, PW, VerificationCode, isVerified, CreatedAt) 
                                VALUES 
                                    (@Email, @Name, @cName, @PasswordHash, @VerificationCode, FALSE, NOW())";
                            using (var insertCmd = new MySqlCommand(insertSql, conn, transaction))
                            {
                                insertCmd.Parameters.AddWithValue("@Email", email);
                                insertCmd.Parameters.AddWithValue("@Name", username);
                                insertCmd.Parameters.AddWithValue("@cName", cName);
                                insertCmd.Parameters.AddWithValue("@PasswordHash", passwordHash);
                                insertCmd.Parameters.AddWithValue("@VerificationCode", verificationCode);
                                // The row starts with isVerified FALSE. CCLTrialLicense and
                                // CCLLoginCheck reject it until CCLVerifyEmail sets the flag.
                                insertCmd.ExecuteNonQuery();
                            }

                            // 4) 이메일 인증 코드 발송
                            SendVerificationEmail(email, verificationCode);

                            // 5) IP 기록
                            string ip = GetLocalIPAddress();

                            // This runs only after SendVerificationEmail returned without
                            // throwing. The address recorded comes from GetLocalIPAddress, so it
                            // belongs to the machine running this code.
                            string updateSql = "UPDATE carlouser SET LastIP = @LastIP WHERE LOWER(TRIM(Email)) = @Email";
                            using (var updateCmd = new MySqlCommand(updateSql, conn, transaction))
                            {
                                updateCmd.Parameters.AddWithValue("@LastIP", ip);
                                updateCmd.Parameters.AddWithValue("@Email", email);
                                updateCmd.ExecuteNonQuery();
                            }

                            // The commit comes after the mail was handed to the SMTP server, so a
                            // committed account is one whose code email was sent without error.
                            transaction.Commit();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[RequestRegister] Exception (Transaction): {ex.Message}\nStack Trace: {ex.StackTrace}");
                            // Any failure inside the transaction, including an SMTP error rethrown
                            // by SendVerificationEmail, undoes the insert and the LastIP update
                            // together.
                            transaction.Rollback();
                            InsertLicenseLog("RequestRegister", "Exception: DB Insert or Email sending error");
                            return (false, "Internal server error");
                        }
                    }
                }
                InsertLicenseLog("RequestRegister", "Success: User registered - " + email);
                return (true, "Verification email sent");
            }
            catch (Exception ex)
            {
                // Reached for failures outside the transaction block, such as conn.Open or
                // BeginTransaction throwing. Unlike the inner handler, it logs the exception
                // message itself.
                Console.WriteLine($"[RequestRegister] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("RequestRegister", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Marks the account verified when the email and the trimmed code match a stored row, then
        /// clears the code to NULL. NULL never equals a parameter in SQL, so the same code cannot
        /// verify again; a second attempt returns "Invalid verification code". The check and the
        /// update are separate statements with no transaction around them.
        /// </summary>
        public static (bool success, string message) CCLVerifyEmail(string email, string verificationCode)
        {
            try
            {
                // 유효성 검증
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(verificationCode))
                {
                    InsertLicenseLog("VerifyRegister", "Failure: Missing Email or VerificationCode");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                verificationCode = verificationCode.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // 1) 인증 코드 확인
                    string checkSql = @"
                        SELECT COUNT(*) 
                        FROM carlouser 
                        WHERE LOWER(TRIM(Email)) = @Email AND VerificationCode = @VerificationCode";
                    using (var checkCmd = new MySqlCommand(checkSql, conn))
                    {
                        checkCmd.Parameters.AddWithValue("@Email", email);
                        checkCmd.Parameters.AddWithValue("@VerificationCode", verificationCode);
                        // A count of zero covers three cases: an unknown email, a wrong code, or
                        // an account already verified (its code is NULL). All three get the same
                        // message.
                        int count = Convert.ToInt32(checkCmd.ExecuteScalar());
                        if (count == 0)
                        {
                            InsertLicenseLog("VerifyRegister", "Failure: Invalid code - " + email);
                            return (false, "Invalid verification code");
                        }
                    }

                    // 2) 인증 처리
                    string updateSql = @"
                        UPDATE carlouser 
                        SET isVerified = TRUE, VerificationCode = NULL 
                        WHERE LOWER(TRIM(Email)) = @Email";
                    using (var updateCmd = new MySqlCommand(updateSql, conn))
                    {
                        updateCmd.Parameters.AddWithValue("@Email", email);
                        updateCmd.ExecuteNonQuery();
                    }
                }
                InsertLicenseLog("VerifyRegister", "Success: Email verified - " + email);
                return (true, "Email verified successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[VerifyRegister] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("VerifyRegister", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Issues a trial license only to a user with no license row yet. The checks run in a fixed
        /// order: the email must exist, then the account must be verified, then the password must
        /// match its BCrypt hash; the first failing check decides the message. A user who already
        /// has a license gets success true with no key. A new license returns its key only inside
        /// the message text.
        /// </summary>
        public static (bool success, string message) CCLTrialLicense(string email, string password)
        {
            try
            {
                // 유효성 검증
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    InsertLicenseLog("RequestLicense", "Failure: Missing required fields");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                // The password is trimmed before it is compared with the stored hash, so
                // surrounding spaces typed at this step are ignored.
                password = password.Trim();

                string licenseKey = string.Empty;

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // UserId, PW, isVerified 조회
                    int userId;
                    // This query matches Email exactly, without the LOWER(TRIM()) used in
                    // registration. It finds the row only when the stored value is already trimmed
                    // and lower case, which is how CCLRegister stores it.
                    string selectUserSql = @"
                        SELECT UserID, PW, isVerified 
                        FROM carlouser 
                        WHERE Email = @Email";
                    using (var selectUserCmd = new MySqlCommand(selectUserSql, conn))
                    {
                        selectUserCmd.Parameters.AddWithValue("@Email", email);
                        using (var reader = selectUserCmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("RequestLicense", "Failure: User not found - " + email);
                                return (false, "User not found");
                            }

                            // Verification is checked before the password, so an unverified
                            // account gets "Email not verified" whether or not the password is
                            // right.
                            bool isVerified = Convert.ToBoolean(reader["isVerified"]);
                            if (!isVerified)
                            {
                                InsertLicenseLog("RequestLicense", "Failure: Email not verified - " + email);
                                return (false, "Email not verified");
                            }

                            string storedPasswordHash = reader["PW"].ToString();
                            // BCrypt.Verify reads the salt and work factor from the stored hash
                            // string itself, so no separate salt column is needed.
                            if (!BCrypt.Net.BCrypt.Verify(password, storedPasswordHash))
                            {
                                InsertLicenseLog("RequestLicense", "Failure: Invalid password - " + email);
                                return (false, "Invalid password");
                            }
                            // UserID is read only after both checks pass. This is the only path
                            // out of the reader block that does not return, so userId is always
                            // assigned before the license queries use it.
                            userId = Convert.ToInt32(reader["UserID"]);
                        }
                    }

                    // 중복 라이센스 확인 (UserID 기준)
                    string checkLicenseSql = @"
                        SELECT COUNT(*) 
                        FROM carlolicense 
                        WHERE UserID = @UserId";
                    using (var checkCmd = new MySqlCommand(checkLicenseSql, conn))
                    {
                        checkCmd.Parameters.AddWithValue("@UserId", userId);
                        int licenseCount = Convert.ToInt32(checkCmd.ExecuteScalar());
                        // Any license row for the user, active or expired, blocks a new trial. The
                        // result is (true, "License already exists"), not a failure.
                        if (licenseCount > 0)
                        {
                            InsertLicenseLog("RequestLicense", "Failure: License already exists - " + email);
                            return (true, "License already exists");
                        }
                    }

                    // 라이센스 키 생성 및 DB 삽입
                    licenseKey = Guid.NewGuid().ToString();
                    // The key is a new random GUID in its default hyphenated 36-character form.
                    // The end time is the database server's NOW() plus 30 days, so a license
                    // inserted at 10:00 expires at 10:00 thirty days later by the database clock.
                    string insertLicenseSql = @"
                        INSERT INTO carlolicense 
                            (LcType, LcCode, UserID, IsActive, LcEndTime) 
                        VALUES 
                            ('Trial', @LicenseKey, @UserId, 1, DATE_ADD(NOW(), INTERVAL 30 DAY))";
                    using (var insertCmd = new MySqlCommand(insertLicenseSql, conn))
                    {
                        insertCmd.Parameters.AddWithValue("@UserId", userId);
                        insertCmd.Parameters.AddWithValue("@LicenseKey", licenseKey);
                        insertCmd.ExecuteNonQuery();
                    }
                }
                InsertLicenseLog("RequestLicense", "Success: License granted - " + email);
                // The caller gets the key only through this string: "License granted, Key: "
                // followed by the GUID.
                return (true, $"License granted, Key: {licenseKey}");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[RequestLicense] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("RequestLicense", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Confirms that the email and password match an account and that its license is active and
        /// not past LcEndTime, then records LastIP. Only the first license row the query returns is
        /// examined. Every failure returns before the LastIP update, so LastIP changes only when
        /// the license is reported valid.
        /// </summary>
        public static (bool success, string message) CCLLicenseCheck(string email, string password)
        {
            try
            {
                // string.IsNullOrEmpty rejects null and empty strings but lets whitespace-only
                // input through. A whitespace-only email becomes empty after trimming and is then
                // looked up as an empty string.
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    InsertLicenseLog("CheckLicense", "Failure: Missing Email or Password");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                password = password.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // 1) 사용자 정보 조회
                    int userId;
                    string storedHash;
                    string selectUserSql = "SELECT UserID, PW FROM carlouser WHERE Email = @Email";
                    using (var cmdUser = new MySqlCommand(selectUserSql, conn))
                    {
                        cmdUser.Parameters.AddWithValue("@Email", email);
                        using (var reader = cmdUser.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("CheckLicense", "Failure: User not found - " + email);
                                return (false, "User not found");
                            }
                            userId = Convert.ToInt32(reader["UserID"]);
                            storedHash = reader["PW"].ToString();
                        }
                    }

                    // 2) 비밀번호 확인
                    if (!BCrypt.Net.BCrypt.Verify(password, storedHash))
                    {
                        InsertLicenseLog("CheckLicense", "Failure: Invalid password - " + email);
                        return (false, "Invalid password");
                    }
                    // 3) 라이센스 상태 확인
                    string selectLicenseSql = "SELECT LcEndTime, IsActive FROM carlolicense WHERE UserID = @UserId";
                    // The reader from the user lookup is already disposed at this point.
                    // MySql.Data allows only one open reader per connection, so this second query
                    // needs that.
                    using (var cmdLicense = new MySqlCommand(selectLicenseSql, conn))
                    {
                        cmdLicense.Parameters.AddWithValue("@UserId", userId);
                        using (var reader = cmdLicense.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("CheckLicense", "Failure: No license found - " + email);
                                return (false, "No license found");
                            }
                            // Convert.ToDateTime throws on a NULL LcEndTime. The exception ends up
                            // in the outer catch and returns "Internal server error".
                            DateTime endTime = Convert.ToDateTime(reader["LcEndTime"]);
                            bool isActive = Convert.ToBoolean(reader["IsActive"]);

                            // LcEndTime was set from the database's NOW() but is compared here
                            // with this process's local clock. A license is rejected once endTime
                            // is earlier than DateTime.Now; for example, an end of 12:00 fails at
                            // 12:00:01.
                            if (!isActive || endTime < DateTime.Now)
                            {
                                InsertLicenseLog("CheckLicense", "Failure: License expired or inactive - " + email);
                                return (false, "License expired or inactive");
                            }
                        }
                    }
                    
                    // 5) IP 기록
                    string ip = GetLocalIPAddress();
                    string updateSql = "UPDATE carlouser SET LastIP = @LastIP WHERE UserID = @UserId";
                    using (var updateCmd = new MySqlCommand(updateSql, conn))
                    {
                        updateCmd.Parameters.AddWithValue("@LastIP", ip);
                        updateCmd.Parameters.AddWithValue("@UserId", userId);
                        updateCmd.ExecuteNonQuery();
                    }
                }
                InsertLicenseLog("CheckLicense", "Success: License is valid - " + email);
                return (true, "License is valid");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CheckLicense] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("CheckLicense", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Replaces the stored hash with the hash of a fresh eight-character temporary password,
        /// then mails the plain temporary password to the user. The lookup normalizes the stored
        /// email in SQL, the same way registration does. The old password stops working as soon as
        /// the update runs.
        /// </summary>
        public static (bool success, string message) CCLForgotPassword(string email)
        {
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    InsertLicenseLog("ForgotPassword", "Failure: Missing Email");
                    return (false, "Email is required");
                }

                email = email.Trim().ToLower();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // 1) 이메일 존재 여부 확인 및 사용자 ID 가져오기
                    string checkSql = "SELECT UserID FROM carlouser WHERE LOWER(TRIM(Email)) = @Email";
                    using (var checkCmd = new MySqlCommand(checkSql, conn))
                    {
                        checkCmd.Parameters.AddWithValue("@Email", email);
                        using (var reader = checkCmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("ForgotPassword", "Failure: Email not found - " + email);
                                return (false, "Email not found");
                            }

                            int userId = Convert.ToInt32(reader["UserID"]);
                            // The reader must be closed before updateCmd runs on the same
                            // connection, because MySql.Data refuses a second command while a
                            // reader is open. userId is copied out first for that reason.
                            reader.Close();

                            // 2) 임시 비밀번호 생성
                            string tempPassword = GenerateTemporaryPassword();
                            // Only the hash goes into the database; the plain tempPassword exists
                            // only in memory and in the email body.
                            string tempPasswordHash = BCrypt.Net.BCrypt.HashPassword(tempPassword);

                            // 3) 비밀번호 업데이트
                            string updateSql = "UPDATE carlouser SET PW = @TempPassword WHERE UserID = @UserId";
                            using (var updateCmd = new MySqlCommand(updateSql, conn))
                            {
                                updateCmd.Parameters.AddWithValue("@TempPassword", tempPasswordHash);
                                updateCmd.Parameters.AddWithValue("@UserId", userId);
                                updateCmd.ExecuteNonQuery();
                            }

                            // 4) 이메일 전송
                            SendPasswordResetEmail(email, tempPassword);
                            InsertLicenseLog("ForgotPassword", "Success: Temporary password sent - " + email);
                            return (true, "A temporary password has been sent to your email");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ForgotPassword] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("ForgotPassword", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Changes the password after the current one is verified against the stored hash. Both
        /// passwords are trimmed first, so the new hash is of the trimmed new password. The email
        /// match is exact, as in CCLTrialLicense.
        /// </summary>
        public static (bool success, string message) CCLChangePassword(string email, string currentPassword, string newPassword)
        {
            try
            {
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(currentPassword) || string.IsNullOrEmpty(newPassword))
                {
                    InsertLicenseLog("ChangePassword", "Failure: Missing required fields");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                currentPassword = currentPassword.Trim();
                newPassword = newPassword.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // 1) 사용자 정보 조회
                    string selectUserSql = "SELECT UserID, PW FROM carlouser WHERE Email = @Email";
                    using (var selectUserCmd = new MySqlCommand(selectUserSql, conn))
                    {
                        selectUserCmd.Parameters.AddWithValue("@Email", email);
                        using (var reader = selectUserCmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("ChangePassword", "Failure: User not found - " + email);
                                return (false, "User not found");
                            }

                            string storedPasswordHash = reader["PW"].ToString();
                            int userId = Convert.ToInt32(reader["UserID"]);
                            // Closed early for the same reason as in CCLForgotPassword: the update
                            // below uses the connection while still inside the reader's using
                            // block.
                            reader.Close();
                            
                            // 2) 현재 비밀번호 확인
                            if (!BCrypt.Net.BCrypt.Verify(currentPassword, storedPasswordHash))
                            {
                                InsertLicenseLog("ChangePassword", "Failure: Current password incorrect - " + email);
                                return (false, "Current password is incorrect");
                            }

                            // 3) 새 비밀번호 해시 생성 및 업데이트
                            string newPasswordHash = BCrypt.Net.BCrypt.HashPassword(newPassword);
                            string updatePasswordSql = "UPDATE carlouser SET PW = @NewPassword WHERE UserID = @UserId";
                            using (var updatePasswordCmd = new MySqlCommand(updatePasswordSql, conn))
                            {
                                updatePasswordCmd.Parameters.AddWithValue("@NewPassword", newPasswordHash);
                                updatePasswordCmd.Parameters.AddWithValue("@UserId", userId);
                                updatePasswordCmd.ExecuteNonQuery();
                            }
                        }
                    }
                }
                InsertLicenseLog("ChangePassword", "Success: Password changed - " + email);
                return (true, "Password changed successfully");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[ChangePassword] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("ChangePassword", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Authenticates an email and password. On success it marks the user connected and records
        /// this machine's IP, this machine's MAC address and the database time. The user row is
        /// copied into locals and the reader disposed before any further command. Verification is
        /// checked before the password, as in CCLTrialLicense. A failed login changes nothing in
        /// carlouser.
        /// </summary>
        public static (bool success, string message) CCLLoginCheck(string email, string password)
        {
            try
            {
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(password))
                {
                    InsertLicenseLog("LoginCheck", "Failure: Missing Email or Password");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                password = password.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // 1) 사용자 정보 조회
                    int userId;
                    string storedHash;
                    bool isVerified;
                    string selectUserSql = "SELECT UserID, PW, isVerified FROM carlouser WHERE Email = @Email";
                    using (var cmdUser = new MySqlCommand(selectUserSql, conn))
                    {
                        cmdUser.Parameters.AddWithValue("@Email", email);
                        using (var reader = cmdUser.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("LoginCheck", "Failure: User not found - " + email);
                                return (false, "User not found");
                            }
                            userId = Convert.ToInt32(reader["UserID"]);
                            storedHash = reader["PW"].ToString();
                            isVerified = Convert.ToBoolean(reader["isVerified"]);
                        }
                    }
                    if (!isVerified)
                    {
                        InsertLicenseLog("LoginCheck", "Failure: Email not verified - " + email);
                        return (false, "Email not verified");
                    }

                    // 2) 비밀번호 확인
                    if (!BCrypt.Net.BCrypt.Verify(password, storedHash))
                    {
                        InsertLicenseLog("LoginCheck", "Failure: Invalid password - " + email);
                        return (false, "Invalid password");
                    }

                    // 3) Device 정보 기록
                    string ip = GetLocalIPAddress();
                    // LastMac is overwritten on every successful login, and CCLCheckMac later
                    // compares against it. If no adapter qualifies, GetLocalMacAddress returns its
                    // fallback string, and that string is stored as it is.
                    string localMac = GetLocalMacAddress();
                    string updateSql = "UPDATE carlouser SET LastIP = @LastIP, isConnected = 1, LastConnectedAt = NOW(), LastMac = @localMac WHERE UserID = @UserId";
                    using (var updateCmd = new MySqlCommand(updateSql, conn))
                    {
                        updateCmd.Parameters.AddWithValue("@LastIP", ip);
                        updateCmd.Parameters.AddWithValue("@UserId", userId);
                        updateCmd.Parameters.AddWithValue("@localMac", localMac);
                        updateCmd.ExecuteNonQuery();
                    }
                }
                InsertLicenseLog("LoginCheck", "Success: User logged in - " + email);
                return (true, "Login successful");
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[LoginCheck] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("LoginCheck", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }
        
        // 로컬의 MAC주소 확인을 위한 로직
        public static (bool success, bool match, string message) CCLCheckMac(string email, string macAddress)
        {
            // Returns three values. success is false for empty input, an unknown email or an
            // exception. match is true only when a stored MAC exists and equals the given one,
            // ignoring case and outer spaces. A missing stored MAC gives success true with match
            // false, the same shape as a real mismatch; only the message tells them apart. Only
            // the unknown-email case writes a log row.
            try
            {
                if (string.IsNullOrEmpty(email) || string.IsNullOrEmpty(macAddress))
                {
                    return (false, false, "Invalid input");
                }

                email = email.Trim().ToLower();
                macAddress = macAddress.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    string selectSql = "SELECT LastMac FROM carlouser WHERE LOWER(TRIM(Email)) = @Email";
                    string? storedMac = null;

                    using (var cmd = new MySqlCommand(selectSql, conn))
                    {
                        cmd.Parameters.AddWithValue("@Email", email);
                        using (var reader = cmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("CheckMac", "Failure: Missing Email");
                                return (false, false, "Invalid input");
                            }
                            // The as string cast turns a NULL column (DBNull) into null, and the
                            // check below treats null as no MAC recorded.
                            storedMac = reader["LastMac"] as string;
                        }
                    }

                    if (string.IsNullOrEmpty(storedMac))
                    {
                        // 아직 등록된 MAC이 없으면, “mismatch” 상태로 간주하고
                        // GUI 쪽에서 업데이트를 호출하도록 유도
                        return (true, false, "No MAC recorded in DB");
                    }

                    // Both sides are lowercased and both are trimmed, so an input of
                    // "AA11BB22CC33" matches a stored " aa11bb22cc33 ".
                    bool isMatch = storedMac.Trim().ToLower() == macAddress.ToLower();
                    return (true, isMatch, isMatch ? "MAC address matched" : "MAC address mismatched");
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[CheckMac] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                return (false, false, "Internal server error");
            }
        }

        // 대표자명 확인
        public static (bool success, string message) CCLGetCname(string email)
        {
            // On success the message slot carries the CName value itself rather than a status
            // text, so callers must check success before using it. A NULL CName becomes an empty
            // string through DBNull.ToString(), still with success true. The email match is exact,
            // as in CCLTrialLicense.
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    InsertLicenseLog("GetCname", "Failure: Missing Email or Password");
                    return (false, "Invalid input");
                }

                email = email.Trim().ToLower();
                string cName = string.Empty;

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    string selectUserSql = "SELECT CName FROM carlouser WHERE Email = @Email";
                    using (var selectUserCmd = new MySqlCommand(selectUserSql, conn))
                    {
                        selectUserCmd.Parameters.AddWithValue("@Email", email);
                        using (var reader = selectUserCmd.ExecuteReader())
                        {
                            if (!reader.Read())
                            {
                                InsertLicenseLog("GetCname", "Failure: User not found - " + email);
                                return (false, "User not found");
                            }
                            cName = reader["CName"].ToString();
                        }
                    }
                }
                InsertLicenseLog("GetCname", "Success: CName Check - " + email);
                return (true, cName);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[GetCname] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                InsertLicenseLog("GetCname", "Exception: " + ex.Message);
                return (false, "Internal server error");
            }
        }


        // MAC 주소 업데이트
        public static (bool success, string message) CCLRecordMac(string email, string macAddress)
        {
            // Overwrites LastMac for the normalized email and reports success when the UPDATE
            // affected at least one row. Only the email is checked for empty input. A null
            // macAddress makes Trim() throw, and the catch turns that into "Internal server error"
            // without a log row. An empty string is accepted and stored, after which CCLCheckMac
            // reports no MAC recorded.
            try
            {
                if (string.IsNullOrEmpty(email))
                {
                    InsertLicenseLog("RecordMac", "Failure: Missing Email or MacAddress");
                    return (false, "Invalid input");
                }
                // 이메일, MAC 주소는 대소문자/앞뒤 공백 차이를 제거
                email = email.Trim().ToLower();
                macAddress = macAddress.Trim();

                using (var conn = new MySqlConnection(_connectionString))
                {
                    conn.Open();

                    // LastMac 컬럼만 업데이트
                    string sql = @"
                        UPDATE carlouser
                        SET LastMac = @Mac
                        WHERE LOWER(TRIM(Email)) = @Email
                    ";
                    using (var cmd = new MySqlCommand(sql, conn))
                    {
                        cmd.Parameters.AddWithValue("@Mac", macAddress);
                        cmd.Parameters.AddWithValue("@Email", email);

                        int rowsAffected = cmd.ExecuteNonQuery();
                        // Zero affected rows is treated as no user having this email.
                        if (rowsAffected > 0)
                        {
                            InsertLicenseLog("RecordMac", "Success: Updated LastMac for " + email);
                            return (true, "LastMac updated successfully");
                        }
                        else
                        {
                            InsertLicenseLog("RecordMac", "Failure: User not found - " + email);
                            return (false, "User not found");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[RecordMac] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                return (false, "Internal server error");
            }
        }

        /// <summary>
        /// Draws four bytes from the cryptographic random generator and maps them into the range
        /// 100000..999998, so the code always has six digits. For example, a drawn value of 1000000
        /// gives 1000000 % 899999 = 100001, plus 100000 = 200001.
        /// </summary>
        private static string GenerateVerificationCode()
        {
            byte[] bytes = new byte[4];
            using (var rng = RandomNumberGenerator.Create()) rng.GetBytes(bytes);
            return (100000 + BitConverter.ToUInt32(bytes, 0) % 899999).ToString();
        }

        /// <summary>
        /// The "N" format prints a GUID as 32 lower-case hexadecimal digits with no hyphens, so the
        /// result is eight characters drawn only from 0-9 and a-f.
        /// </summary>
        private static string GenerateTemporaryPassword()
        {
            // 임시 비밀번호는 8자리 랜덤 문자열 (숫자 + 소문자 조합)
            return Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        /// <summary>
        /// Sends the code as a plain-text message from the configured SMTP account. Host, port,
        /// credentials and SSL are read from SmtpOption on every call, and a new client is built
        /// each time. Failures are printed and rethrown so CCLRegister's transaction handler sees
        /// them and rolls back the new account.
        /// </summary>
        private static void SendVerificationEmail(string email, string code)
        {
            try
            {
                SmtpClient client = new SmtpClient(SmtpOption.Host());
                client.Port = SmtpOption.Port();
                client.UseDefaultCredentials = false;
                client.Credentials = new System.Net.NetworkCredential(SmtpOption.Account(), SmtpOption.Password());
                client.EnableSsl = SmtpOption.EnableSsl();
                client.DeliveryMethod = SmtpDeliveryMethod.Network;

                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(SmtpOption.Account());
                mailMessage.Subject = "[Taltevel Non-Reply] Your Verification Code";
                mailMessage.Body = $"Your verification code is: {code}";
                mailMessage.IsBodyHtml = false;
                mailMessage.To.Add(email);

                client.Send(mailMessage);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[{nameof(SendVerificationEmail)}] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                throw;
            }
        }

        /// <summary>
        /// Uses the same SMTP setup as SendVerificationEmail but carries the temporary password
        /// instead of a code. The rethrow makes CCLForgotPassword return "Internal server error".
        /// </summary>
        private static void SendPasswordResetEmail(string email, string tempPassword)
        {
            try
            {
                SmtpClient client = new SmtpClient(SmtpOption.Host());
                client.Port = SmtpOption.Port();
                client.UseDefaultCredentials = false;
                client.Credentials = new System.Net.NetworkCredential(SmtpOption.Account(), SmtpOption.Password());
                client.EnableSsl = SmtpOption.EnableSsl();
                client.DeliveryMethod = SmtpDeliveryMethod.Network;

                MailMessage mailMessage = new MailMessage();
                mailMessage.From = new MailAddress(SmtpOption.Account());
                mailMessage.Subject = "[Taltevel Non-Reply] Your Temporary Password";
                mailMessage.Body = $"Your temporary password is: {tempPassword}\nPlease change your password after logging in.";
                mailMessage.IsBodyHtml = false;
                mailMessage.To.Add(email);

                client.Send(mailMessage);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[{nameof(SendPasswordResetEmail)}] Exception: {ex.Message}\nStack Trace: {ex.StackTrace}");
                throw;
            }
        }

        // 루프백이 아닌 첫 IPv4 주소 조회 (실패 시 127.0.0.1)
        public static string GetLocalIPAddress()
        {
            // Resolves the host's own name and checks the addresses in the order DNS returns them.
            // Any exception from name resolution is swallowed, so callers always get a string. The
            // address belongs to the machine running this code, and that is what every LastIP and
            // licenselog ip value records.
            try
            {
                IPAddress[] addresses = Dns.GetHostAddresses(Dns.GetHostName());
                foreach (var address in addresses)
                {
                    bool isIPv4 = address.AddressFamily == AddressFamily.InterNetwork;
                    if (isIPv4 && !IPAddress.IsLoopback(address))
                    {
                        return address.ToString();
                    }
                }
            }
            catch
            {
            }
            return "127.0.0.1";
        }

        // 활성화된 물리 네트워크 어댑터의 MAC 주소 조회 (가상/루프백 제외)
        public static string GetLocalMacAddress()
        {
            // Takes the first adapter in the system's order that is up, not loopback, and has no
            // "virtual" in its name or description. PhysicalAddress.ToString() gives the hex bytes
            // with no separators, while the fallback below uses dashes, so a real address from
            // this method never equals the fallback.
            try
            {
                NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
                foreach (var nic in interfaces)
                {
                    if (nic.OperationalStatus == OperationalStatus.Up
                        && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
                        && !nic.Description.ToLower().Contains("virtual")
                        && !nic.Name.ToLower().Contains("virtual"))
                    {
                        return nic.GetPhysicalAddress().ToString();
                    }
                }
            }
            catch
            {
            }
            // Returned when no adapter qualifies or when listing the adapters throws.
            return "00-00-00-00-00-00";
        }

        /// <summary>
        /// Read once when the class is first used. Every method opens a new MySqlConnection with it
        /// and disposes it through using, so no connection is shared between calls.
        /// </summary>
        private static string _connectionString = MySQLDBOption.ConnectionString();
    }
}
