/*
 * Opens an ODBC connection from the given connection string and disposes it straight away, so a
 * call only shows whether the connection can open.
 */
using System;
using System.Data.Odbc;

namespace DalmeTro.ExternalConnector.SQLDatabase.OracleHelper
{
    class OraConnect
    {
        public void Connect(string ConnectionString)
        {

            try
            {
                using System.Data.Odbc.OdbcConnection cn = new OdbcConnection();
                cn.ConnectionString = ConnectionString;
                // The using declaration closes the connection when the try block ends.
                cn.Open();
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
    }
}
