using Newtonsoft.Json;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Net.Mail;

namespace FogofDM
{
    public static class Log
    {
        static Logger I { get; }

        static Log()
        {
            I = NLog.LogManager.GetCurrentClassLogger();
        }

        /// <summary>
        /// Writes each argument to the log as JSON; an argument that cannot be serialized logs the
        /// exception text instead, so logging never throws.
        /// </summary>
        public static void obj(params object[] args)
        {
            foreach (var arg in args)
            {
                // File streams are skipped and not serialized.
                if (arg is FileStream)
                    continue;
                // Attachments are left out of the JSON and given back to the caller's message after.
                var attachments = (arg as MailMessage)?.Attachments.ToList();
                if (arg is MailMessage)
                    (arg as MailMessage).Attachments.Clear();
                var tmp = "err - Serializing object";
                try
                {
                    tmp = JsonConvert.SerializeObject(arg);
                }
                catch (Exception ex)
                {
                    tmp = ex.ToString();
                }
                attachments?.ForEach((arg as MailMessage).Attachments.Add);
                I.Info("{0}", tmp);
            }
        }

        /// <summary>
        /// Same as above but logs the message first; mail attachments are not cleared here.
        /// </summary>
        public static void obj(string message, params object[] args)
        {
            I.Info(message);
            foreach (var arg in args)
            {
                if (arg is System.IO.FileStream)
                    continue;
                var tmp = "err - Serializing object";
                try
                {
                    tmp = JsonConvert.SerializeObject(arg);
                }
                catch (Exception ex)
                {
                    tmp = ex.ToString();
                }
                I.Info("{0}", tmp);
            }
        }

    }
}
