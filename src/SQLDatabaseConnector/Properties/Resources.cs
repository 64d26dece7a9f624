using System.IO;

namespace DalmeTro.ExternalConnector.SQLDatabase.Properties
{
    //--------------------------------------------------------------------------
    /// <summary>
    /// The resources shipped with the library.
    /// </summary>
    internal static class Resources
    {
        //--------------------------------------------------------------------------
        /// <summary>
        /// The connector's icon: a blank placeholder.
        /// </summary>
        internal static byte[] DummyIcon
        {
            get
            {
                using (var icon = typeof(Resources).Assembly.GetManifestResourceStream("DummyIcon.ico"))
                using (var data = new MemoryStream())
                {
                    icon.CopyTo(data);
                    return data.ToArray();
                }
            }
        }
    }
}
