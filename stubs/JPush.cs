// Stand-in for the push service's client (cn.jpush.api). The push server is out of reach: the client
// checks the payload, gives each push a new id and keeps it, so that a received-report names the
// devices the push went to; a report for an unknown id is empty.
using System;
using System.Collections.Generic;

namespace cn.jpush.api
{
    public class JPushClient
    {
        private static Dictionary<long, string[]> sent = new Dictionary<long, string[]>();
        private static long lastId = DateTime.Now.Ticks / TimeSpan.TicksPerSecond;
        private string appKey;
        private string masterSecret;

        public JPushClient(string appKey, string masterSecret)
        {
            this.appKey = appKey;
            this.masterSecret = masterSecret;
        }

        /// <summary>
        /// This stub never contacts the push service, unlike the real client, which sends the
        /// payload to the push server. Here the audience ids are only kept in memory under a new
        /// id, counted up from the start time in seconds.
        /// </summary>
        public push.MessageResult SendPush(push.mode.PushPayload payload)
        {
            if (string.IsNullOrEmpty(appKey) || string.IsNullOrEmpty(masterSecret))
            {
                throw new ArgumentException("appKey and masterSecret are required");
            }
            if (payload.platform == null || payload.audience == null || payload.audience.registration_id.Length == 0
                || payload.notification == null || string.IsNullOrEmpty(payload.notification.alert))
            {
                throw new ArgumentException("platform, audience and alert are required");
            }
            push.MessageResult result = new push.MessageResult();
            lock (sent)
            {
                result.msg_id = ++lastId;
                sent[result.msg_id] = payload.audience.registration_id;
            }
            return result;
        }

        public report.ReceivedResult getReceivedApi(string msg_ids)
        {
            report.ReceivedResult result = new report.ReceivedResult();
            long id;
            lock (sent)
            {
                if (long.TryParse(msg_ids, out id) && sent.ContainsKey(id))
                {
                    result.registration_ids.AddRange(sent[id]);
                }
            }
            return result;
        }

        public report.ReceivedResult getReceivedApi_v3(string msg_ids)
        {
            return getReceivedApi(msg_ids);
        }
    }
}

namespace cn.jpush.api.push
{
    public class MessageResult
    {
        public long msg_id;

        public bool isResultOK()
        {
            return msg_id > 0;
        }
    }
}

namespace cn.jpush.api.report
{
    public class ReceivedResult
    {
        public List<string> registration_ids = new List<string>();
    }
}

namespace cn.jpush.api.push.mode
{
    public class PushPayload
    {
        public Platform platform;
        public Audience audience;
        public Notification notification;
    }

    public class Platform
    {
        public static Platform all()
        {
            return new Platform();
        }
    }

    public class Audience
    {
        public string[] registration_id;

        public static Audience s_registrationId(params string[] ids)
        {
            Audience audience = new Audience();
            audience.registration_id = ids;
            return audience;
        }
    }

    public class Notification
    {
        public string alert;

        public Notification setAlert(string alert)
        {
            this.alert = alert;
            return this;
        }
    }
}
