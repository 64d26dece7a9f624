/*
 * Plugs a licensed vault application into the vault. When services are created, it builds one
 * SQLRepositoryConnector from the operation context, this application, and the license's expiry
 * date and trial flag. It then exposes that connector through Services.
 */
using MFiles.Extensibility.Framework.Applications;
using MFiles.VAF.Common;
using MFiles.VAF.Extensions;
using System.Collections.Generic;
using MFiles.Extensibility.Applications;
using MFiles.VAF.AdminConfigurations;
using MFiles.VAF.Configuration;

namespace DalmeTro.ExternalConnector.SQLDatabase
{
    public class Application : LicensedVaultApplication<LicenseContentBase>
    {

        ConfigurationNode<Configuration> config { get; set;}

        /// <summary>
        /// Supplies the main and alternate RSA key strings to the licensing base class through out
        /// parameters.
        /// </summary>
        protected override void DecryptionKeys (out string mainKey, out string altKey)
        {
            mainKey = "<RSAKeyValue><Modulus>x/LJ8KGT9EECGFeYAc+MR2zWd5LiHtzPpaGifdbFqnXAUFx7VOC3kwzMYwvJn1yD/K6I+PPUvDGV75gZsIwmDafLb6L2cAVkY3bKl923jJDnYeZ/Xg3umSQCkmPhGQKq2Xx4W/8O7HgUuxXNQyJ4ZhqItF9DpzWqCW1V4kYq39U=</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            altKey = "<RSAKeyValue>PRIVATE_RSA_KEY_PLACEHOLDER</RSAKeyValue>";
        }

        protected override void CreateServices(IOperationContext operationContext)
        {
            SQLRepositoryConnector = new SQLRepositoryConnector(
                operationContext,
                this,
                License.LicenseExpireDate,
                License.IsTrial);
        }

        /// <summary>
        /// Services wraps the current field value, so if it is read before CreateServices runs, the
        /// array holds a single null entry.
        /// </summary>
        public override IEnumerable<IService> Services => new IService[]
            {
                SQLRepositoryConnector,
            };

        private SQLRepositoryConnector SQLRepositoryConnector = null; 
    }
}
