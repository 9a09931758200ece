/*
 * Wraps the licence server's REST endpoints as static async methods, each of which posts one JSON
 * body and returns a success flag with a message. Every method builds an anonymous object and
 * serializes it with a camel-case policy. It posts the result to BaseUrl plus a fixed /api/license
 * path, using one HttpClient that the whole class shares and never disposes. All methods except
 * CCLCheckMac parse the reply as a string-to-string map, return its message entry and let the HTTP
 * status set the flag. Every failure, from the network or from parsing, is caught, logged to the
 * console and returned as false with an error prefix, so no method throws.
 */
using System.Text;
using System.Text.Json;
using System.Net.NetworkInformation;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace Jalvatia.Database
{
    /// <summary>
    /// CCL API 서버와 통신하기 위한 정적 클래스
    /// HTTP 클라이언트를 사용하여 REST API 호출
    /// </summary>
    public static class APIManager
    {
        // Static HttpClient - 애플리케이션 전체에서 하나의 인스턴스 사용
        private static readonly HttpClient client = new HttpClient();

        // 라이선스 서버 주소: appSettings 의 "LicenseApiUrl", 없으면 이 컴퓨터
        private static readonly string BaseUrl = System.Configuration.ConfigurationManager.AppSettings["LicenseApiUrl"] ?? "http://127.0.0.1:5000";
                
        /// <summary>
        /// 1-1. 이메일 인증 코드 요청 (사용자 계정 생성) 
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="username">사용자 이름</param>
        /// <param name="cName">기업 또는 개인(프리랜서) 이름</param>
        /// <param name="password">비밀번호</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLRegister(string email, string username, string cName, string password)
        {
            // Serializing, posting and parsing all happen inside this try, so any failure comes
            // back as a (false, text) tuple instead of an exception.
            try
            {
                // The anonymous member names become the JSON keys; camel case only lowercases a
                // leading capital, so names that are already lowercase, such as cname, are sent
                // exactly as written.
                var registerRequest = new
                {
                    email = email,
                    username = username,
                    cname = cName,
                    password = password
                };
                
                // Properties are written in declaration order, so arguments x, y, z, w become
                // {"email":"x","username":"y","cname":"z","password":"w"}, posted as UTF-8 JSON.
                var content = new StringContent(
                    JsonSerializer.Serialize(registerRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                // BaseUrl is read once from the LicenseApiUrl app setting, with a fallback to port
                // 5000 on the local machine, and the endpoint path is appended to it directly.
                var response = await client.PostAsync(BaseUrl + "/api/license/request-register", content);
                
                // The body is read before the status is checked because both branches take their
                // text from it.
                var responseString = await response.Content.ReadAsStringAsync();
                // A string-to-string map requires every JSON value to be a string, so a reply such
                // as {"message":"ok","code":1} throws JsonException and ends up in the catch.
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                // Only the HTTP status decides the flag; the caller never receives the status code
                // itself.
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("회원가입 성공: " + responseObject["message"]);
                    // If the reply has no message key, the indexer throws KeyNotFoundException,
                    // which turns even a successful status into a false result.
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("회원가입 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                // HttpRequestException from an unreachable server, TaskCanceledException from the
                // HttpClient timeout, and parsing errors all land here.
                Console.WriteLine("예외 발생: " + e.Message);
                // The network-error prefix is added even when the real cause was a malformed
                // reply, so callers cannot tell the two cases apart from this tuple.
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 1-2. 이메일 인증 코드 확인 (사용자 계정 생성 마무리)
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="veriCode">인증 코드</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLVerifyEmail(string email, string veriCode)
        {
            try
            {
                // The code is sent under the key vericode, all lowercase, because the anonymous
                // name is kept as written.
                var verifyRequest = new
                {
                    email = email,
                    vericode = veriCode
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(verifyRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/verify-register", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                // A reply body that is the JSON literal null deserializes to a null map, so the
                // indexing below throws NullReferenceException and ends in the catch.
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("이메일 인증 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("이메일 인증 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 2-1. 라이선스 트라이얼 요청
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="password">비밀번호</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLTrialLicense(string email, string password)
        {
            try
            {
                // Only the email and password are sent; unlike CCLLoginCheck, no machine
                // identifier is added.
                var trialRequest = new
                {
                    email = email,
                    password = password
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(trialRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                // The flag reflects this single request only; nothing is retried on failure.
                var response = await client.PostAsync(BaseUrl + "/api/license/request-license", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("트라이얼 라이선스 요청 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("트라이얼 라이선스 요청 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 2-2. 라이선스 확인 및 갱신
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="password">비밀번호</param>
        /// <returns>라이선스 유효 여부와 메시지</returns>
        public static async Task<(bool isValid, string message)> CCLLicenseCheck(string email, string password)
        {
            try
            {
                // The body has the same shape as the one in CCLTrialLicense, but it is sent to the
                // check path.
                var checkRequest = new
                {
                    email = email,
                    password = password
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(checkRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/check", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                // The first tuple element is named isValid here, but like every other flag in this
                // class it is set purely from the HTTP status.
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("라이선스 확인 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("라이선스 확인 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                // An unreachable server also yields isValid false, so a caller that treats false
                // as an invalid licence will do the same when offline.
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 3-1. 비밀번호 변경
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="currentPassword">현재 비밀번호</param>
        /// <param name="newPassword">새 비밀번호</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLChangePassword(string email, string currentPassword, string newPassword)
        {
            try
            {
                // The keys are sent as currentpassword and newpassword; camel case never inserts
                // capitals, so currentPassword would only appear if the member were named
                // CurrentPassword.
                var changeRequest = new
                {
                    email = email,
                    currentpassword = currentPassword,
                    newpassword = newPassword
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(changeRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/change-password", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("비밀번호 변경 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("비밀번호 변경 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 3-2. 비밀번호 초기화 요청
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLForgotPassword(string email)
        {
            try
            {
                // The body holds only the email, for example {"email":"x"}.
                var forgotRequest = new
                {
                    email = email
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(forgotRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/forgot-password", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("비밀번호 재설정 요청 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("비밀번호 재설정 요청 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 4-1. 로그인 확인
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="password">비밀번호</param>
        /// <returns>로그인 성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLLoginCheck(string email, string password)
        {
            try
            {
                // The value from LicenseDirectManager.GetLocalMacAddress is sent as is, next to
                // the credentials; because it is read inside the try, a failure here is also
                // reported as a network error.
                var macaddress = LicenseDirectManager.GetLocalMacAddress();

                var loginRequest = new
                {
                    email = email,
                    password = password,
                    macaddress = macaddress
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(loginRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/login-check", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("로그인 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("로그인 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                return (false, "네트워크 오류: " + e.Message);
            }
        }
        
        /// <summary>
        /// 4-2. MAC 주소 확인 및 타 MAC 주소 경고 
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="macAddress">MAC 주소</param>
        /// <returns>일치 여부와 메시지</returns>
        public static async Task<(bool success, bool isMatch, string message)> CCLCheckMac(string email, string macAddress)
        {
            try
            {
                // Unlike CCLLoginCheck, this method takes the MAC from its caller instead of
                // reading it locally.
                var macCheckRequest = new
                {
                    email = email,
                    macaddress = macAddress
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(macCheckRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/check-mac", content);
                
                // The body is kept as raw text so that a failed status can return it without
                // parsing it.
                var responseString = await response.Content.ReadAsStringAsync();
                
                // API가 HTTP 200을 반환한다면 성공으로 처리
                if (!response.IsSuccessStatusCode)
                {
                    // On a non-success status the raw body, JSON or not, becomes the message and
                    // both flags are false; nothing is parsed, so an empty or non-JSON error page
                    // cannot throw here.
                    Console.WriteLine("CheckMac 실패: " + responseString);
                    return (false, false, responseString);
                }
                
                // JSON 역직렬화
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, object>>(responseString);
                
                // The map was deserialized with object values, so each entry is a JsonElement that
                // can hold any JSON type; these defaults remain if a key is missing.
                bool isMatch = false;
                string message = "";
                
                // JSON 파싱
                if (responseObject != null)
                {
                    // Key lookup is case-sensitive, so a reply that uses IsMatch instead of
                    // isMatch leaves isMatch false.
                    if (responseObject.ContainsKey("isMatch"))
                    {
                        // A JSON true gives "True" and a JSON string "true" gives "true", and
                        // bool.TryParse accepts both regardless of case; a numeric 1 gives "1",
                        // which fails to parse and leaves isMatch false.
                        if (bool.TryParse(responseObject["isMatch"]?.ToString(), out bool matchResult))
                        {
                            isMatch = matchResult;
                        }
                    }
                    if (responseObject.ContainsKey("message"))
                    {
                        // A JSON null message arrives as a null object, and the null-conditional
                        // together with ?? turns it into an empty string.
                        message = responseObject["message"]?.ToString() ?? "";
                    }
                }
                
                Console.WriteLine($"CheckMac 결과: isMatch={isMatch}, message={message}");
                // success is true whenever the status succeeded and the body parsed, even if
                // isMatch or message was absent, so callers must read isMatch for the outcome.
                return (true, isMatch, message);
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                // This catch also covers a JsonException from a success reply that is not valid
                // JSON; both flags are returned false.
                return (false, false, "네트워크 오류: " + e.Message);
            }
        }

        /// <summary>
        /// 4-3. CName 조회
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <returns>CName과 메시지</returns>
        public static async Task<(bool success, string message)> CCLGetCname(string email)
        {
            try
            {
                var requestData = new
                {
                    email = email
                };
                
                // These fully qualified System.Text.Json names are the same types the other
                // methods reach through their using directives, so serialization here is
                // identical.
                var content = new StringContent(
                    System.Text.Json.JsonSerializer.Serialize(requestData, new System.Text.Json.JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.CamelCase 
                    }), 
                    System.Text.Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/get-cname", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("CName retrieval successful: " + responseObject["message"]);
                    // No separate cname key is read; the caller receives only the message entry.
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("CName retrieval failed: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                // The log and error text here are in English, while the other methods use Korean
                // prefixes, so a caller that matches on the prefix has to handle both.
                Console.WriteLine("Exception occurred: " + e.Message);
                return (false, "Network error: " + e.Message);
            }
        }

        /// <summary>
        /// 4-4. MAC 주소 기록
        /// </summary>
        /// <param name="email">사용자 이메일</param>
        /// <param name="macAddress">MAC 주소</param>
        /// <returns>성공 여부와 메시지</returns>
        public static async Task<(bool success, string message)> CCLRecordMac(string email, string macAddress)
        {
            try
            {
                // The body is the same email and macaddress pair as in CCLCheckMac, but the reply
                // is parsed as a string map, so a boolean value in it would throw and end in the
                // catch.
                var recordMacRequest = new
                {
                    email = email,
                    macaddress = macAddress
                };
                
                var content = new StringContent(
                    JsonSerializer.Serialize(recordMacRequest, new JsonSerializerOptions 
                    { 
                        PropertyNamingPolicy = JsonNamingPolicy.CamelCase 
                    }), 
                    Encoding.UTF8, 
                    "application/json"
                );
                
                var response = await client.PostAsync(BaseUrl + "/api/license/record-mac", content);
                
                var responseString = await response.Content.ReadAsStringAsync();
                var responseObject = JsonSerializer.Deserialize<Dictionary<string, string>>(responseString);
                
                if (response.IsSuccessStatusCode)
                {
                    Console.WriteLine("RecordMac 성공: " + responseObject["message"]);
                    return (true, responseObject["message"]);
                }
                else
                {
                    Console.WriteLine("RecordMac 실패: " + responseObject["message"]);
                    return (false, responseObject["message"]);
                }
            }
            catch(Exception e)
            {
                Console.WriteLine("예외 발생: " + e.Message);
                // As in the other string-map methods, the only way to tell a rejected record from
                // an unreachable server is the message prefix.
                return (false, "네트워크 오류: " + e.Message);
            }
        }
    }
}
