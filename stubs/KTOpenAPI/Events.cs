// Stand-in for KT's PC Biz control (AxKTPCBizLib): the event arguments and handlers it raises.
namespace AxKTPCBizLib
{
    public class _IKTPCBizXEvents_EventConnectEvent
    {
        public int nResult;
        public _IKTPCBizXEvents_EventConnectEvent(int nResult) { this.nResult = nResult; }
    }

    public class _IKTPCBizXEvents_EventCIDEvent
    {
        public string sCaller;
        public string sCallee;
        public string sClSeqno;
        public string sMiSeqno;
        public string sResult;

        public _IKTPCBizXEvents_EventCIDEvent(string sCaller, string sCallee, string sClSeqno, string sMiSeqno, string sResult)
        {
            this.sCaller = sCaller;
            this.sCallee = sCallee;
            this.sClSeqno = sClSeqno;
            this.sMiSeqno = sMiSeqno;
            this.sResult = sResult;
        }
    }

    public class _IKTPCBizXEvents_EventLoginEvent
    {
        public int nResult;
        public _IKTPCBizXEvents_EventLoginEvent(int nResult) { this.nResult = nResult; }
    }

    public class _IKTPCBizXEvents_EventChangePasswdEvent
    {
        public string sPasswd;
        public _IKTPCBizXEvents_EventChangePasswdEvent(string sPasswd) { this.sPasswd = sPasswd; }
    }

    public delegate void _IKTPCBizXEvents_EventConnectEventHandler(object sender, _IKTPCBizXEvents_EventConnectEvent e);
    public delegate void _IKTPCBizXEvents_EventCIDEventHandler(object sender, _IKTPCBizXEvents_EventCIDEvent e);
    public delegate void _IKTPCBizXEvents_EventLoginEventHandler(object sender, _IKTPCBizXEvents_EventLoginEvent e);
    public delegate void _IKTPCBizXEvents_EventChangePasswdEventHandler(object sender, _IKTPCBizXEvents_EventChangePasswdEvent e);
}
