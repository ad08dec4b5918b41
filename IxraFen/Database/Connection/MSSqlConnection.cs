using System;
using System.Data;
using System.Data.SqlClient;

namespace IxraFen.Database.Connection
{
    /// <summary>
    /// MS Sql 連線物件
    /// </summary>
    public class MSSqlConnection : IDatabaseConnection
    {
        /// <summary>
        /// 以資料庫資訊物件來建置資料庫連線字串
        /// </summary>
        /// <param name="pDatabaseInfo"></param>
        /// <returns></returns>
        public string BuildConnectionString(DatabaseInfo pDatabaseInfo)
        {
            return this.BuildConnectionString(pDatabaseInfo.Server,
                pDatabaseInfo.Database,
                pDatabaseInfo.User,
                pDatabaseInfo.Password,
                null);
        }

        /// <summary>
        /// 以資料庫相關資訊的資料來建置資料庫連線字串
        /// <para>
        /// MS Sql Server 2000
        /// </para>
        /// <para>
        /// pExtra: null
        /// </para>
        /// </summary>
        /// <param name="pServer">伺服器</param>
        /// <param name="pDatabase">資料庫</param>
        /// <param name="pUser">使用者</param>
        /// <param name="pPassword">密碼</param>
        /// <param name="pExtra">額外參數 (保留)</param>
        /// <returns></returns>
        public string BuildConnectionString(string pServer, string pDatabase, string pUser, string pPassword, object pExtra)
        {
            // Builds an SQL Server login with user and password; pExtra is ignored.
            SqlConnectionStringBuilder _SqlBuilder = new SqlConnectionStringBuilder();
            _SqlBuilder.DataSource = pServer;
            _SqlBuilder.InitialCatalog = pDatabase;
            _SqlBuilder.UserID = pUser;
            _SqlBuilder.Password = pPassword;
            // The connect timeout is 10 seconds, shorter than the 15 seconds used for the embedded
            // database.
            _SqlBuilder.ConnectTimeout = 10;

            return _SqlBuilder.ConnectionString;
        }

        /// <summary>
        /// 以建立好的資料庫連線字串來取得真正的連線物件
        /// </summary>
        /// <param name="pConnectionString">連線字串</param>
        /// <returns></returns>
        public IDbConnection GetConnection(string pConnectionString)
        {
            return new SqlConnection(pConnectionString);
        }

        /// <summary>
        /// 取得一個命令器的實例
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <returns></returns>
        public IDbCommand GetCommand(string pCommandText)
        {
            return new SqlCommand(pCommandText);
        }

        /// <summary>
        /// 取得一個命令器的實例
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <param name="pConnection">要執行的資料庫連線</param>
        /// <returns></returns>
        public IDbCommand GetCommand(string pCommandText, IDbConnection pConnection)
        {
            // The cast yields null for a connection of any other provider, and the command is then
            // created without a connection.
            return new SqlCommand(pCommandText, pConnection as SqlConnection);
        }

        /// <summary>
        /// 取得一個資料庫適配器的實例
        /// </summary>
        /// <returns></returns>
        public IDbDataAdapter GetDataAdapter()
        {
            return new SqlDataAdapter();
        }

        /// <summary>
        /// 取得資料庫參數的實例
        /// </summary>
        /// <returns></returns>
        public IDbDataParameter GetParameter()
        {
            return new SqlParameter();
        }

        /// <summary>
        /// 取得資料庫參數的實例
        /// </summary>
        /// <param name="pName">參數名稱 (包含 @ 符號)</param>
        /// <param name="pType">參數類型</param>
        /// <param name="pValue">參數內容</param>
        /// <returns></returns>
        public IDbDataParameter GetParameter(string pName, DbType pType, object pValue)
        {
            SqlParameter _Parameter = new SqlParameter();
            _Parameter.ParameterName = pName;
            _Parameter.DbType = pType;
            _Parameter.Value = pValue;

            return _Parameter;
        }

        /// <summary>
        /// 取得最後新增一筆資料後的編號 Sql 語法
        /// <para>
        /// (CommandType.ExecuteScalaer)
        /// </para>
        /// </summary>
        /// <returns></returns>
        public string GetAutoIDSql()
        {
            // @@IDENTITY returns the last identity in the session, including one written by a
            // trigger, and it must run on the same open connection as the insert.
            return "select @@IDENTITY";
        }

        /// <summary>
        /// 取得資料庫目前系統日期和時間的 Sql 語法
        /// <para>
        /// (CommandType.ExecuteScalaer)
        /// </para>
        /// </summary>
        /// <returns></returns>
        public string GetCurrentDateTime()
        {
            return "select getdate()";
        }

        /// <summary>
        /// 取得資料庫要備份的 Sql 語法
        /// <para>
        /// (CommandType.ExecuteNonQuery)
        /// </para>
        /// </summary>
        /// <param name="pDatabase">要備份的資料庫名稱</param>
        /// <param name="pFilePath">備份檔路徑與檔名</param>
        /// <returns></returns>
        public string GetBackupSql(string pDatabase, string pFilePath)
        {
            // Closing brackets are doubled inside the bracketed name and single quotes inside the
            // quoted path; for example, a path "C:\a'b.bak" becomes N'C:\a''b.bak'.
            return string.Format("backup database [{0}] to disk=N'{1}'",
                (pDatabase ?? "").Replace("]", "]]"),
                (pFilePath ?? "").Replace("'", "''"));
        }
    }
}
