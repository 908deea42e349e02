/*
 * Writes objects to the NLog logger for this class at Info level as JSON, one entry per argument.
 * The second overload logs a message first. FileStream arguments are skipped, and a failed
 * serialization logs the exception text in that argument's place.
 */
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
        static Logger Logger { get; }

        static Log()
        {
            Logger = NLog.LogManager.GetCurrentClassLogger();
        }

        public static void obj(params object[] args)
        {
            foreach (var arg in args)
            {
                if (arg is FileStream)
                    continue;
                // Attachments are left out of the JSON and given back to the caller's message after.
                var mail = arg as MailMessage;
                var attachments = mail?.Attachments.ToList();
                mail?.Attachments.Clear();
                var text = "err - Serializing object";
                try
                {
                    text = JsonConvert.SerializeObject(arg);
                }
                catch (Exception ex)
                {
                    text = ex.ToString();
                }
                // Attachments are added back after the try, so the caller's message gets them back
                // even when serialization throws.
                attachments?.ForEach(mail.Attachments.Add);
                Logger.Info("{0}", text);
            }
        }

        /// <summary>
        /// Unlike the overload above, a MailMessage is serialized here together with its
        /// attachments.
        /// </summary>
        public static void obj(string message, params object[] args)
        {
            Logger.Info(message);
            foreach (var arg in args)
            {
                if (arg is System.IO.FileStream)
                    continue;
                var text = "err - Serializing object";
                try
                {
                    text = JsonConvert.SerializeObject(arg);
                }
                catch (Exception ex)
                {
                    text = ex.ToString();
                }
                Logger.Info("{0}", text);
            }
        }

    }
}
