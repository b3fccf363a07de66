/*
 * Describes one AI server by identifier, server, port and API key, with a copying constructor and
 * value equality. Equals and GetHashCode use only Server, Port and Identifier. Two settings that
 * differ only in APIKey therefore compare equal and hash alike.
 */
using System;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    public class KIServerSetting : IEquatable<KIServerSetting>, de.solleNix.paperCMD.IO.IExternalSystem
    {
        private string identifier = string.Empty;

        public string Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                this.identifier = value;
            }
        }

        private string server = string.Empty;

        public string Server
        {
            get
            {
                return server;
            }
            set
            {
                this.server = value;
            }
        }

        private string apiKey = string.Empty;

        public string APIKey
        {
            get
            {
                return this.apiKey;
            }
            set
            {
                this.apiKey = value;
            }
        }

        private int port = 443;

        public int Port
        {
            get
            {
                return port;
            }
            set
            {
                this.port = value;
            }
        }

        public override string ToString()
        {
            // Formats as identifier@server:port, so Identifier "a", Server "s" and Port 443 give
            // "a@s:443".
            return string.Format("{0}@{1}:{2}", Identifier, Server, Port);
        }

        public KIServerSetting()
        {

        }

        public KIServerSetting(KIServerSetting copySetting)
        {
            this.Server = copySetting.Server;
            this.APIKey = copySetting.APIKey;
            this.Identifier = copySetting.Identifier;
            this.Port = copySetting.Port;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a KIServerSetting becomes null through the cast, and the call
            // yields false.
            return this.Equals(obj as KIServerSetting);
        }

        public bool Equals(KIServerSetting other)
        {
            if (other == null)
                return false;

            if (Object.ReferenceEquals(this, other))
                return true;

            return (this.Server == other.Server && this.Port == other.Port && this.Identifier == other.Identifier);
        }

        public override int GetHashCode()
        {
            // Starts from 13*7 = 91 and folds in each part times 7. An int's hash is the int
            // itself, so Port 443 adds 443*7 = 3101 to the final value. A null Identifier adds 0,
            // while a null Server throws.
            return ((13 * 7 + this.Server.GetHashCode()) * 7 + this.Port.GetHashCode()) * 7 + (Identifier != null ? Identifier.GetHashCode() : 0);
        }
    }
}
