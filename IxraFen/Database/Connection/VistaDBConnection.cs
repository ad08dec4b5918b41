using System.Data;
using VistaDB.Provider;

namespace IxraFen.Database.Connection
{
    /// <summary>
    /// VistaDB 連線物件
    /// </summary>
    public class VistaDBConnection : IDatabaseConnection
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
        /// VistaDB 3.10.2 for .NET Framework 2.0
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
            // Only the data source and the password are used; the database name and the user are
            // ignored for this provider.
            VistaDBConnectionStringBuilder _SqlBuilder = new VistaDBConnectionStringBuilder();
            _SqlBuilder.DataSource = pServer;
            _SqlBuilder.Password = pPassword;
            _SqlBuilder.ConnectTimeout = 15;

            return _SqlBuilder.ConnectionString;
        }

        /// <summary>
        /// 以建立好的資料庫連線字串來取得真正的連線物件
        /// </summary>
        /// <param name="pConnectionString">連線字串</param>
        /// <returns></returns>
        public IDbConnection GetConnection(string pConnectionString)
        {
            return new VistaDB.Provider.VistaDBConnection(pConnectionString);
        }

        /// <summary>
        /// 取得一個命令器的實例
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <returns></returns>
        public IDbCommand GetCommand(string pCommandText)
        {
            return new VistaDBCommand(pCommandText);
        }

        /// <summary>
        /// 取得一個命令器的實例
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <param name="pConnection">要執行的資料庫連線</param>
        /// <returns></returns>
        public IDbCommand GetCommand(string pCommandText, IDbConnection pConnection)
        {
            // The cast yields null for a connection that is not a VistaDB one, and the command is
            // then created without a connection.
            return new VistaDBCommand(pCommandText, pConnection as VistaDB.Provider.VistaDBConnection);
        }

        /// <summary>
        /// 取得一個資料庫適配器的實例
        /// </summary>
        /// <returns></returns>
        public IDbDataAdapter GetDataAdapter()
        {
            return new VistaDBDataAdapter();
        }

        /// <summary>
        /// 取得資料庫參數的實例
        /// </summary>
        /// <returns></returns>
        public IDbDataParameter GetParameter()
        {
            return new VistaDBParameter();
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
            VistaDBParameter _Parameter = new VistaDBParameter();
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
            // An empty string tells BackupDatabase that backup is not supported here, so it
            // returns false without running anything.
            return "";
        }
    }
}
