// Stand-in for the licence client library's validations. Each one refuses: Validate() returns false
// and LastError says the stand-in refuses. Properties keep what is set.
using System;
using System.Collections.Generic;

namespace com.softwarekey.Client.Licensing
{
    public abstract class SystemValidation
    {
        public LicenseError LastError { get; protected set; } = new LicenseError(0);

        public virtual bool Validate()
        {
            LastError = Refusal.Error(GetType().Name);
            return false;
        }
    }

    public class SystemDateTimeValidation : SystemValidation
    {
    }

    public class LicenseFileSystemDateTimeValidation : SystemValidation
    {
        public LicenseFileSystemDateTimeValidation(WritableLicense license)
        {
        }
    }

    public class LicenseConditionsValidation : SystemValidation
    {
        public LicenseConditionsValidation(WritableLicense license, Guid productId)
        {
        }
    }

    public class LicenseExpirationValidation : SystemValidation
    {
        public LicenseExpirationValidation(WritableLicense license)
        {
        }
    }

    public class SystemIdentifierValidation : SystemValidation
    {
        public SystemIdentifierValidation(IEnumerable<SystemIdentifier> authorized, IEnumerable<SystemIdentifier> current, StringComparison comparison)
        {
        }

        public int MinimumMatches { get; set; }

        public bool Validate(string type)
        {
            return Validate();
        }
    }
}
