namespace DiningManagerKt
{
    /// <summary>
    /// 수신 전화 한 건: REST 서버의 make/hangup API로 JSON 전송
    /// </summary>
    public class Call
    {
        public string caller { get; set; }
        public string callee { get; set; }
        public string clSeq { get; set; }
        public string miSeq { get; set; }
        public string result { get; set; }
    }
}
