/*
 * Parses a semicolon-separated connection string into server, database, security mode and
 * credentials, then rebuilds a normalized string from them. Parsing accepts several alias keys for
 * each setting and ignores their case. GetConnectionString calls IsValid first and returns null
 * when required parts are missing.
 */
using System;
using System.Text;

namespace ISVLookup {
    internal class ConnectionStringBuilder {
        private string _server;
        private string _database;
        private string _integratedSecurity;
        private string _userId;
        private string _password;

        public ConnectionStringBuilder(string sourceConnectionString) {
            // This is set before parsing so that a string with no integrated security key keeps
            // the sspi default.
            _integratedSecurity = "sspi";
            if (sourceConnectionString != null && sourceConnectionString.Length > 0) {
                string[] parameters = sourceConnectionString.Split(';');
                foreach (string param in parameters) {
                    string[] nameAndValue = param.Split('=');
                    // Pairs that do not split into exactly two parts are skipped, so a value
                    // containing an equals sign, or a key with no value, is ignored. Unknown keys
                    // fall through the switch unchanged, and a later duplicate key overwrites an
                    // earlier one.
                    if (nameAndValue.Length == 2) {
                        string name = nameAndValue[0].Trim();
                        string value = nameAndValue[1].Trim();
                        switch (name.ToLower()) {
                            case "data source":
                            case "server":
                            case "address":
                            case "addr":
                            case "network address":
                                this.Server = value;
                                break;
                            case "initial catalog":
                            case "database":
                                this.Database = value;
                                break;
                            case "integrated security":
                            case "trusted_connection":
                                this.IntegratedSecurity = value;
                                break;
                            case "user id":
                                this.UserId = value;
                                break;
                            case "password":
                            case "pwd":
                                this.Password = value;
                                break;
                        }
                    }
                }
            }
        }

        public string Server { get { return _server; } set { _server = value; } }
        public string Database { get { return _database; } set { _database = value; } }
        public string IntegratedSecurity {
            get { return _integratedSecurity; }
            set {
                // Null, "true", "yes" or "sspi" in any case become "sspi", and "false" or "no"
                // becomes "false". Any other value is kept as given.
                string isValue = (value == null) ? "sspi" : value.ToLower();
                if (isValue == "false" || isValue == "no") {
                    _integratedSecurity = "false";
                } else if (isValue == "true" || isValue == "yes" || isValue == "sspi") {
                    _integratedSecurity = "sspi";
                } else {
                    _integratedSecurity = value;
                }
            }
        }
        public string UserId { get { return _userId; } set { _userId = value; } }
        public string Password { get { return _password; } set { _password = value; } }

        public bool IsValid() {
            // Server and database must be non-empty. With sspi no user is needed, but any other
            // security value, including false or an unrecognized text, requires a non-empty user
            // id.
            if (this.Server == null || this.Server.Length == 0 || this.Database == null || this.Database.Length == 0) {
                return false;
            }
            if (this.IntegratedSecurity == "sspi") {
                return true;
            } else {
                return (this.UserId != null && this.UserId.Length > 0);
            }
        }

        public string GetConnectionString() {
            if (!this.IsValid()) {
                return null;
            }

            StringBuilder sb = new StringBuilder();

            // For the input Data Source=a; Initial Catalog=b; Integrated Security=no; User ID=u
            // this yields Server=a;Database=b;Integrated Security=false, and the credentials below
            // are then appended.
            sb.AppendFormat("Server={0};Database={1};Integrated Security={2}", this.Server, this.Database, this.IntegratedSecurity);

            // Credentials are appended only for the exact value false. The password is written as
            // stored, so a missing one leaves Password= empty.
            if (this.IntegratedSecurity == "false") {
                sb.AppendFormat(";User ID={0};Password={1}", this.UserId, this.Password);
            }

            return sb.ToString();
        }
    }
}
