/*
 * Declares the three supported database kinds and a provider contract. Its implementations build
 * connection strings and create connections, commands, data adapters and parameters behind the
 * ADO.NET System.Data interfaces. They also supply SQL text for auto IDs, the current date-time
 * and backups.
 */
using System.Security.Cryptography;
using System.Data;


namespace IxraFen.Database
{
    public enum DatabaseType
    {
        /// <summary>
        /// VistaDB
        /// </summary>
        VistaDB = 0,
        /// <summary>
        /// SQLSever
        /// </summary>
        MSSql = 1,
        /// <summary>
        /// MySQL
        /// </summary>
        MySql = 2

    }


    public interface IDatabaseConnection
    {

        string BuildConnectionString(DatabaseInfo pDatabaseInfo);

        /// <summary>
        /// pExtra is typed object, which leaves its content and meaning to each implementation.
        /// </summary>
        string BuildConnectionString(string pServer, string pDatabase, string pUser
            , string pPassword, object pExtra);
        IDbConnection GetConnection(string pConnectionString);

        IDbCommand GetCommand(string pCommandText);

        IDbCommand GetCommand(string pCommandText, IDbConnection pConnection);

        IDbDataAdapter GetDataAdapter();

        IDbDataParameter GetParameter();
        IDbDataParameter GetParameter(string pName, DbType pType, object pValue);

        string GetAutoIDSql();

        string GetCurrentDateTime();

        string GetBackupSql(string pDatabase, string pFilePath);
    }


}
