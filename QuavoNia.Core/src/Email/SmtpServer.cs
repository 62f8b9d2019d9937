/*
 * Holds SMTP connection settings, passed by value to the send functions; being a struct, a copy
 * captured by the queue loop does not see later changes to UseSsl, and default(SmtpServer) skips
 * the constructor, leaving ServerName null and ServerPort 0.
 */
using System;

namespace QuavoNia.Core.Email
{
    public struct SmtpServer
    {
        public SmtpServer(
            string serverName,
            int serverPort = DefaultSmtpPort,
            string userName = NoAuthenticationRequired,
            string userPassword = NoAuthenticationRequired)
        {
            if (serverName == null)
                throw new ArgumentNullException(nameof(serverName));

            ServerName = serverName;
            // A port of zero or below falls back to 25, so new SmtpServer("mail", 0) gets port 25.
            ServerPort = serverPort > 0 ? serverPort : DefaultSmtpPort;
            UserName = userName;
            UserPassword = userPassword;
            UseSsl = false;
            PerSecondRateLimit = 5;
        }

        public readonly string ServerName;
        public readonly int ServerPort;
        public readonly string UserName;
        public readonly string UserPassword;

        public bool UseSsl;

        public int PerSecondRateLimit;

        public const string LocalHost = nameof(LocalHost);

        public const int DefaultSmtpPort = 25;

        public const string NoAuthenticationRequired = "";
    }
}
