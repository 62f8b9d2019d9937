/*
 * Builds SMTP settings from the key-value store on every call, so changes to the stored values
 * take effect on the next call.
 */
using QuavoNia.Core.DataAccess;
using QuavoNia.Core.Email;
using QuavoNia.Core.Tools;

namespace ReportService.ReportTools.Extensions
{
    public static class SmtpServerFunctions
    {
        public static SmtpServer DefaultSmtpServerSettings() =>
            new SmtpServer(
                KeyValueFunctions.GetKeyValueAsString("smtp-server-name"), 
                KeyValueFunctions.GetKeyValueAsInt("smtp-server-port"), 
                PasswordEncryptor.DecryptString(KeyValueFunctions.GetKeyValueAsString("smtp-user-name-encrypted")), 
                PasswordEncryptor.DecryptString(KeyValueFunctions.GetKeyValueAsString("smtp-user-password-encrypted")))
            {
                UseSsl = KeyValueFunctions.GetKeyValueAsBool("smtp-use-ssl")
            };
    }
}
