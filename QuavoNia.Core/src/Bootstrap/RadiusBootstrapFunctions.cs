using QuavoNia.Core.DataAccess;

namespace QuavoNia.Core.Bootstrap
{
    /// <summary>
    /// Initializes a radius environment
    /// </summary>
    public static class RadiusBootstrapFunctions
    {
        /// <summary>
        /// Init Radius environment
        /// </summary>
        public static void Bootstrap()
        {
            // Registers the connection string lookup as the data access provider, so this must run
            // before any data access code asks for a connection string.
            DataAccessConnectionFunctions.SetConnectionStringProvider(ConnectionStringFunctions.GetConnectionString);
        }
    }
}
