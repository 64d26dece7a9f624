/*
 * Opens a connection from the given string and disposes it at once, letting any connection failure
 * surface as an exception.
 */
using System.Data.SqlClient;

namespace DalmeTro.ExternalConnector.SQLDatabase.SqlHelpers
{
    class SqlConnect
    {
        public void Connect(string ConnectionString)
        {
            // The using block disposes the connection whether or not Open throws.
            using (SqlConnection cn = new SqlConnection(ConnectionString))
            {
                cn.Open();
            }
        }
    }
}
