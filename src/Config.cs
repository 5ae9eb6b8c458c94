using System;

namespace DiningManagerKt
{
    /// <summary>
    /// 고정 설정값
    /// </summary>
    public static class Config
    {
        /// <summary>
        /// 사용 가능한 KTOpenAPI.dll의 최소 버전
        /// </summary>
        public static readonly Version CALL_API_DLL_VERSION = new Version(3, 0, 0);

        /// <summary>
        /// 계정 조회/저장 API (REST 서버 기준 상대경로)
        /// </summary>
        public const string ACCOUNT_API = "account";

        /// <summary>
        /// 업데이트 API: {UPDATE_API}version, {UPDATE_API}DiningManagerKt.exe
        /// </summary>
        public const string UPDATE_API = "update/";
    }
}
