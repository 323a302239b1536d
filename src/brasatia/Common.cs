/*
 * Holds the settings tree that JSONActions.ReadSettings fills from JSON: mailbox credentials,
 * endpoint and filter under Email, and ERP connection details under Acumatica.
 */
using Independentsoft.Exchange;

namespace brasatia
{
    public class Common
    {
        public EmailSettings Email { get; set; }
        public AcumaticaSettings Acumatica { get; set; }
    }

    public class EmailSettings
    {
        public string Username { get; set; }
        public string Password { get; set; }
        /// <summary>
        /// Program casts this number to StandardFolder and passes it to the Ex365 constructor.
        /// </summary>
        public int Mailbox {  get; set; }
        public string Url { get; set; }
        public string Filter { get; set; }
    }

    public class AcumaticaSettings
    {
        public string Url { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string Tenant { get; set; }
        public string Branch { get; set; }
        public string Locale { get; set; }

    }
}
