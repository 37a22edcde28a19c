// Stand-in for the host's WCF service library (AlarmCenterWcfServiceLibrary): the alarm item that
// the back end hands to the host when an alarm is confirmed.
using System;

namespace AlarmCenterWcfServiceLibrary
{
    public class WcfRealTimeEventItem
    {
        public bool bConfirmed;
        public DateTime Dt_Confirmed;
        public int Equipno;
        public string EventMsg;
        public int Level;
        public string Proc_advice_Msg;
        public DateTime Time;
        public string Type;
        public string User_Confirmed;
        public string Wavefile;
        public int Ycyxno;
        public string Related_pic;
        public string m_related_video;
        public string m_PlanNo;
    }
}
