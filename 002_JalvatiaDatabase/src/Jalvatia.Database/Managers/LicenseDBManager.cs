/*
 * Declares plain data holders: one for a user's account and licence state, and one for each
 * request body used for registration, email verification, licence, password change, forgotten
 * password, licence check and login. None of them contains logic; each one is made only of public
 * auto-properties.
 */
namespace Jalvatia.Database
{
    public class TaltevelUserInfo
    {
        /// <summary>
        /// The null! initializers only silence nullable warnings, so each string property is still
        /// null until it is assigned.
        /// </summary>
        public string Email { get; set; } = null!;
        public string Name { get; set; } = null!;
        public string Password { get; set; } = null!;
        public string CName { get; set; } = null!;
        public string LastMac { get; set; } = null!;
        /// <summary>
        /// Both flags in this class start as false, so a newly created record reads false for each
        /// until it is set.
        /// </summary>
        public bool isConnected { get; set; } = false;
        public string LastConnectedAt { get; set; } = null!;
        public bool isOnlineRunned { get; set; } = false;
    }

    // 사용자 등록 요청에 사용되는 구조체
    public class UserRegistrationRequest
    {
        public string Email { get; set; } = null!;
        public string Name { get; set; } = null!;
        public string Password { get; set; } = null!;
    }

    // 이메일 인증 요청에 사용되는 구조체
    public class EmailVerificationRequest
    {
        public string Email { get; set; } = null!;
        public string VerificationCode { get; set; } = null!;
    }
    
    // 라이선스 요청에 사용되는 구조체 
    public class LicenseRequest
    {
        public string Email { get; set; } = null!;
        public string Password { get; set; } = null!;
    }   

    public class ChangePasswordRequest
    {
        public string Email { get; set; } = null!;
        public string CurrentPassword { get; set; } = null!;
        public string NewPassword { get; set; } = null!;
    }   

    public class ForgotPasswordRequest
    {
        public string Email { get; set; } = null!;
    }   


    /// <summary>
    /// This class has the same two properties as LicenseRequest and LoginRequest, so the three
    /// types differ only by name.
    /// </summary>
    public class CheckLicenseRequest
    {
        public string Email { get; set; } = null!;
        public string Password { get; set; } = null!;
    }   

    // 로그인 요청에 사용되는 구조체
    public class LoginRequest
    {
        public string Email { get; set; } = null!;
        public string Password { get; set; } = null!;
    }
}
