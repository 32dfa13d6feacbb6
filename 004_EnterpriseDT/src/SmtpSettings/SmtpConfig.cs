/*
 * Holds SMTP connection settings and compares them by value over all five fields.
 */
namespace SmtpSettings {
    internal class SmtpConfig {
        public string Host;
        public int Port;
        public string UserName;
        public string Password;
        public bool EnableSsl;

        public override bool Equals(object obj) {
            if (((obj == null) || (base.GetType() != obj.GetType()))) {
                return false;
            }
            SmtpConfig other = (SmtpConfig) obj;
            return ((((this.Host == other.Host) && (this.Port == other.Port)) && (this.UserName == other.UserName)) && ((this.Password == other.Password) && (this.EnableSsl == other.EnableSsl)));
        }

        /// <summary>
        /// Hashes the Host.Port:UserName string, so Host "mail", Port 25 and UserName null give
        /// "mail.25:". Configs equal under Equals produce the same string and therefore the same
        /// hash.
        /// </summary>
        public override int GetHashCode() => 
            this.ToString().GetHashCode();

        public override string ToString() => 
            string.Format("{0}.{1}:{2}", this.Host, this.Port, this.UserName);
    }
}
