using System;

namespace de.solleNix.paperCMD.Api.Usage.Setting
{
    /// <summary>
    /// Binds a prompt and a page area to a chat-completion server, and names the request for lookup
    /// by its generated identifier.
    /// </summary>
    public class KIRequestSetting
    {
        private string name = string.Empty;

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }

        private Guid identifier = Guid.Empty;

        public Guid Identifier
        {
            get
            {
                return identifier;
            }
            set
            {
                identifier = value;
            }
        }

        private int area = -1;
        
        public int Area
        {
            get
            {
                return area;
            }
            set
            {
                area = value;
            }
        }

        private string prompt = string.Empty;

        public string Prompt
        {
            get
            {
                return prompt;
            }
            set
            {
                prompt = value;
            }
        }

        private KIServerSetting kiServerSetting;

        public KIServerSetting KiServerSetting
        {
            get
            {
                return kiServerSetting;
            }
            set
            {
                kiServerSetting = value;
            }
        }

        /// <summary>
        /// Kept private so that instances built in code always get an area and a fresh identifier.
        /// </summary>
        private KIRequestSetting()
        {
        }

        public KIRequestSetting(int area)
        {
            this.Area = area;
            // Each new request setting gets its own identifier; the copy constructor keeps the
            // source's identifier and name.
            this.Identifier = Guid.NewGuid();
        }

        public KIRequestSetting(KIRequestSetting copy)
        {
            this.Identifier = copy.Identifier;
            this.Name = copy.Name;
            this.Prompt = copy.Prompt;
            this.Area = copy.Area;
            // Clones the server setting so that changes to the copy do not reach the source; a
            // copy without a server stays without one.
            this.KiServerSetting = copy.KiServerSetting != null ? new KIServerSetting(copy.KiServerSetting) : null;
        }
    }
}
