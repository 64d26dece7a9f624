// Stand-in for the M-Files Vault Application Framework (MFiles.VAF), which no registry serves.
// It holds only the types and members that the connector calls. There is no licence to read here:
// the licence always reads unlicensed, its expiry date long passed and no trial.
using System;
using System.Collections.Generic;
using MFiles.Extensibility.Applications;

namespace MFiles.VAF.Common
{
    /// <summary>
    /// The content of a vault application's licence.
    /// </summary>
    public class LicenseContentBase
    {
        /// <summary>
        /// When the licence expires; with no licence read, a date that has passed.
        /// </summary>
        public DateTime LicenseExpireDate { get; } = DateTime.MinValue;

        /// <summary>
        /// Whether the licence is a trial; with no licence read, it is not.
        /// </summary>
        public bool IsTrial { get; }
    }

    /// <summary>
    /// A vault application that the server loads and starts, with a licence.
    /// </summary>
    public abstract class LicensedVaultApplication<TLicenseContent>
        where TLicenseContent : LicenseContentBase, new()
    {
        protected TLicenseContent License { get; } = new TLicenseContent();

        protected abstract void DecryptionKeys(out string mainKey, out string altKey);

        protected abstract void CreateServices(IOperationContext operationContext);

        public abstract IEnumerable<IService> Services { get; }

        /// <summary>
        /// Starts the application as the server does: asks for the keys of its licence, then creates its services.
        /// </summary>
        public void Start(IOperationContext operationContext)
        {
            // The keys would decrypt the licence; there is none to read, so License stays unlicensed.
            DecryptionKeys(out _, out _);
            CreateServices(operationContext);
        }
    }
}

namespace MFiles.VAF.Configuration
{
    /// <summary>
    /// A node of the application's configuration.
    /// </summary>
    public class ConfigurationNode<TConfiguration>
    {
    }

    /// <summary>
    /// Shows a configuration member as a text box in M-Files Admin.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class TextEditorAttribute : Attribute
    {
        public string Label { get; set; }

        public string HelpText { get; set; }
    }
}

namespace MFiles.VAF.Extensions
{
}

namespace MFiles.VAF.AdminConfigurations
{
}

namespace MFiles.VAF.Core
{
}
