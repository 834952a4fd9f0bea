// Stand-ins for the maker's analytics (Ga) and crash-report (ErReport) services: they record what
// they are given in Trace and send nothing.
using System;
using System.Diagnostics;

namespace IBuilder
{
    public static class Ga
    {
        public static void TrackEvent(string category, string action, string label = null)
        {
            Trace.WriteLine(string.Format("event {0} {1} {2}", category, action, label));
        }
    }

    public static class ErReport
    {
        public static void SendReport(string subject, string body)
        {
            Trace.WriteLine("report " + subject);
        }

        public static void CheckCrash(string program, DateTime since)
        {
            Trace.WriteLine(string.Format("crash check {0} since {1}", program, since));
        }

        public static void CheckErrorLog(string product, int eventId, DateTime since)
        {
            Trace.WriteLine(string.Format("error log check {0} {1} since {2}", product, eventId, since));
        }
    }
}
