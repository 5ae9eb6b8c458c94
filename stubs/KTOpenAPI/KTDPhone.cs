// Stand-in for KT's PC Biz control (KTPCBizLib): a phone line of the store, as GetPhoneList returns it.
namespace KTPCBizLib
{
    public class KTDPhone
    {
        public string Telnum { get; set; }
        public string TelnumPrt { get; set; }
    }
}
