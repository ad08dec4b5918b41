/*
 * Runs SQL against a database whose provider is picked at runtime; an IDatabaseConnection creates
 * the provider's connections, commands, adapters and parameters. Init picks the provider and
 * builds one IDbConnection that every later call shares, so Init must succeed before anything else
 * works. Fill, ExecuteQuery and ExecuteScalar each wrap their SQL in a CommandInfo and pass it to
 * Execute(List). Execute runs each command by its Type on that connection and writes results or
 * errors back onto the CommandInfo. Wrapping several calls in Open keeps the one connection open
 * across all of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using IxraFen.Database.Connection;

namespace IxraFen.Database
{
    /// <summary>
    /// 與資料庫溝通
    /// </summary>
    public class DBController
    {
        /// <summary>
        /// 資料庫連線物件的介面
        /// </summary>
        private IDatabaseConnection _DatabaseConnection = null;

        /// <summary>
        /// 資料庫連線物件
        /// </summary>
        private IDbConnection _Connection = null;

        /// <summary>
        /// 使用的資料庫類型
        /// </summary>
        private DatabaseType _Type = DatabaseType.VistaDB;

        /// <summary>
        /// 與資料庫溝通
        /// </summary>
        public DBController()
        {
        }

        /// <summary>
        /// 以資料庫資訊來初始化資料庫物件
        /// </summary>
        /// <param name="pDatabaseInfo">資料庫資訊</param>
        public void Init(DatabaseInfo pDatabaseInfo)
        {
            // 連線字串
            string _ConnectionString = "";

            // 資料庫類型預設設為 MSSql
            DatabaseType _Type = DatabaseType.MSSql;

            // 使用 C#4.0 Enum 的 TryParse
            Enum.TryParse<DatabaseType>(pDatabaseInfo.Type, out _Type);

            // 依照類型來取得相呼的資料庫連線實例
            switch (_Type)
            {
                // A provider instance is made here only to build the string; VistaDBConnection
                // uses only Server and Password, while MSSqlConnection uses Server, Database, User
                // and Password with a 10 second connect timeout.
                case DatabaseType.VistaDB:
                    _ConnectionString = new VistaDBConnection().BuildConnectionString(pDatabaseInfo);
                    break;
                case DatabaseType.MSSql:
                    _ConnectionString = new MSSqlConnection().BuildConnectionString(pDatabaseInfo);
                    break;
                // No string is built for MySql, so it stays empty and the call below returns
                // without setting up a connection.
                case DatabaseType.MySql:
                    break;
            }

            // The parsed type is passed on, and the overload below chooses the provider again from
            // that type.
            this.Init(_ConnectionString, _Type);
        }

        /// <summary>
        /// 初始化資料庫物件
        /// </summary>
        /// <param name="pConnectionString">資料庫連結字串</param>
        /// <param name="pType">資料庫類型</param>
        public void Init(string pConnectionString, DatabaseType pType)
        {
            // Nothing is set up while Main.IsReady is false, and any connection from an earlier
            // Init is left as it was.
            if (!Main.IsReady)
                return;

            // An empty string leaves the controller without a connection, so Execute later returns
            // false.
            if (string.IsNullOrEmpty(pConnectionString))
                return;

            // 設定資料庫類型
            this._Type = pType;

            // 依照類型來取得相呼的資料庫連線實例
            switch (pType)
            {
                case DatabaseType.VistaDB:
                    this._DatabaseConnection = new VistaDBConnection();
                    break;
                case DatabaseType.MSSql:
                    this._DatabaseConnection = new MSSqlConnection();
                    break;
                // No provider is created for MySql in this call.
                case DatabaseType.MySql:
                    break;
            }

            // 取得真正的資料庫連線物件
            if (this._DatabaseConnection != null)
            {
                // _Connection is only ever assigned here, after a provider is set, so a non-null
                // _Connection always has a matching _DatabaseConnection for Execute to use.
                this._Connection = this._DatabaseConnection.GetConnection(pConnectionString);
            }
        }

        /// <summary>
        /// 取得資料庫連線物件
        /// <para>
        /// IDbConnection con = DBController.GetConnection();
        /// using (new ConnectionOpen(con)) {
        /// }
        /// </para>
        /// </summary>
        /// <returns></returns>
        public IDbConnection GetConnection()
        {
            // Returns null until Init has succeeded.
            return this._Connection;
        }

        /// <summary>
        /// 開啟資料庫連線，需搭配 using 實作
        /// <para>
        /// using (DBController.Open()) {
        /// }
        /// </para>
        /// </summary>
        /// <returns></returns>
        public ConnectionOpen Open()
        {
            // ConnectionOpen opens the connection only if it is closed and closes it on Dispose
            // only if it opened it, so nested Open or Execute calls inside this scope leave the
            // connection open.
            return new ConnectionOpen(this._Connection);
        }

        /// <summary>
        /// 開啟資料庫連線，需搭配 Delegate 實作
        /// <para>
        /// DBController.Open((result) => {
        /// });
        /// </para>
        /// </summary>
        /// <param name="pAction">執行中的相關動作</param>
        public void Open(Action<DBController> pAction)
        {
            // The connection stays open for every Fill, ExecuteQuery or Execute run inside
            // pAction, and is closed afterwards only if it was closed when this call began.
            using (new ConnectionOpen(this._Connection))
            {
                pAction.Invoke(this);
            }
        }

        #region ==============================  執行語法，回傳 DataTable  ==============================

        /// <summary>
        /// 執行語法，回傳 DataTable
        /// <para>
        /// using (DBController.Open()) {
        ///     DBController.Fill("select * from xxx");
        /// }
        /// </para>
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <returns></returns>
        public virtual DataTable Fill(string pCommandText)
        {
            // ResultDataTable stays null when the query fails, when no connection is set, or when
            // it returns no result set, so callers must check for null.
            CommandInfo _Command = new CommandInfo(pCommandText, CommandType.DataTable);
            this.Execute(_Command);

            return _Command.ResultDataTable;
        }
        #endregion ==============================  執行語法，回傳 DataTable  ==============================

        #region ==============================  執行語法，回傳影響的資料量；傳入參數  ==============================

        /// <summary>
        /// 執行語法，回傳影響的資料量
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <returns></returns>
        public virtual bool ExecuteQuery(string pCommandText)
        {
            // The bool says only whether the command ran without an exception; the affected row
            // count stays on the CommandInfo and is not returned.
            CommandInfo _Command = new CommandInfo(pCommandText, CommandType.ExecuteNonQuery);
            return this.Execute(_Command);
        }

        /// <summary>
        /// 執行語法，回傳影響的資料量，傳入語法的參數
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <param name="pParameterList">語法的參數集合</param>
        /// <returns></returns>
        public virtual bool ExecuteQuery(string pCommandText, params IDbDataParameter[] pParameterList)
        {
            // A null array leaves the CommandInfo with its empty parameter list, so the SQL runs
            // with no parameters.
            CommandInfo _Command = new CommandInfo(pCommandText, CommandType.ExecuteNonQuery);

            // 給出語句的參數
            if (pParameterList != null)
                _Command.ParameterList = new List<IDbDataParameter>(pParameterList);

            return this.Execute(_Command);
        }
        #endregion ==============================  執行語法，回傳影響的資料量；傳入參數  ==============================

        #region ==============================  執行語法，回傳單一物件；傳入參數  ==============================

        /// <summary>
        /// 執行語法，回傳單一物件
        /// </summary>
        /// <typeparam name="T">回傳物件的類型</typeparam>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <returns></returns>
        public virtual T ExecuteScalar<T>(string pCommandText)
        {
            // With default(T), a NULL result gives 0 for numeric types and null for reference
            // types.
            return this.ExecuteScalar<T>(pCommandText, default(T));
        }

        /// <summary>
        /// 執行語法，回傳單一物件
        /// </summary>
        /// <typeparam name="T">回傳物件的類型</typeparam>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <param name="pDefaultValue">當查詢到的資料為 (null) 或是 (System.DBNull) 時，預設回傳的物件 (default value)</param>
        /// <returns></returns>
        public virtual T ExecuteScalar<T>(string pCommandText, T pDefaultValue)
        {
            CommandInfo _Command = new CommandInfo(pCommandText, CommandType.ExecuteScalar);
            this.Execute(_Command);

            // A query that ran and failed is reported, not passed off as the default value.
            if (_Command.IsError)
                throw new DataException(_Command.ErrorMessage);

            // When no connection is set, Execute returns false without marking IsError, so
            // ResultObject is still null and the default value is returned. For example, on an
            // uninitialised controller ExecuteScalar<int>("select 1", 5) returns 5.
            if (_Command.ResultObject != null && _Command.ResultObject != DBNull.Value)
            {
                // A value of another type is converted; for example, COUNT(*) returns int, and
                // asking for long gives a long.
                return _Command.ResultObject is T ? (T)_Command.ResultObject : (T)Convert.ChangeType(_Command.ResultObject, typeof(T));
            }

            return pDefaultValue;
        }
        #endregion ==============================  執行語法，回傳單一物件；傳入參數  ==============================

        #region ==============================  執行語法  ==============================

        /// <summary>
        /// 執行資料庫語法
        /// </summary>
        /// <param name="pCommand">命令器實例</param>
        /// <returns>執行的結果是否無誤</returns>
        public virtual bool Execute(CommandInfo pCommand)
        {
            // A single command goes through the same path as a batch, so it gets the same open and
            // close handling and the same error capture.
            return this.Execute(new List<CommandInfo>(new CommandInfo[] { pCommand }));
        }

        /// <summary>
        /// 執行資料庫語法 (多個語法一同執行)
        /// </summary>
        /// <param name="pCommandList">包含所有命令器的集合</param>
        /// <returns>執行的結果是否無誤</returns>
        public virtual bool Execute(List<CommandInfo> pCommandList)
        {
            // 當連線為 null 直接回傳失敗
            if (this._Connection == null)
                return false;

            // 執行成功與否 (預設為成功)
            bool _Result = true;

            // 快速開啟-關閉資料庫連線
            using (this.Open())
            {
                // 執行多個語法
                pCommandList.ForEach(_CommandInfo =>
                {
                    // Each command has its own try, so one failing command does not stop later
                    // ones in the list; its error lands on its own CommandInfo.
                    try
                    {
                        // 判斷執行類型
                        switch (_CommandInfo.Type)
                        {
                            // 查詢資料型態
                            case CommandType.DataTable:
                                {
                                    // 取得資料庫適配器
                                    IDbDataAdapter _DataAdapter = this._DatabaseConnection.GetDataAdapter();
                                    // The command is bound to the shared connection, which the
                                    // using scope above has already opened.
                                    _DataAdapter.SelectCommand = this._DatabaseConnection.GetCommand(_CommandInfo.CommandText, this._Connection);
                                    this.GenerateParameter(_DataAdapter.SelectCommand, _CommandInfo);

                                    DataSet _DataSet = new DataSet();
                                    // For Fill, AffectedCount is the number of rows added to the
                                    // DataSet, not a count of changed rows.
                                    _CommandInfo.AffectedCount = _DataAdapter.Fill(_DataSet);
                                    _DataAdapter.SelectCommand.Dispose();

                                    // A statement that returns no result set leaves
                                    // ResultDataTable null.
                                    if (_DataSet.Tables.Count > 0)
                                    {
                                        _CommandInfo.ResultDataTable = _DataSet.Tables[0];
                                        // A DataTable can belong to only one DataSet, so it is
                                        // removed here to hand the caller a table that no longer
                                        // belongs to this DataSet.
                                        _DataSet.Tables.Remove(_DataSet.Tables[0]);
                                    }
                                }
                                break;

                            // 執行動作型態
                            case CommandType.ExecuteNonQuery:
                                {
                                    // 取得資料庫命令器
                                    IDbCommand _Command = this._DatabaseConnection.GetCommand(_CommandInfo.CommandText, this._Connection);
                                    this.GenerateParameter(_Command, _CommandInfo);

                                    // 影響的資料行數
                                    _CommandInfo.AffectedCount = _Command.ExecuteNonQuery();
                                    _Command.Dispose();

                                    // 使用自動編號
                                    if (_CommandInfo.UseAutoID)
                                    {
                                        // The identity query runs on the same connection, which
                                        // the using scope keeps open, right after the insert; any
                                        // failure here is caught below like any other.
                                        _Command = this._DatabaseConnection.GetCommand(this._DatabaseConnection.GetAutoIDSql(), this._Connection);
                                        _CommandInfo.ResultAutoID = Convert.ToInt64(_Command.ExecuteScalar());
                                        _Command.Dispose();
                                    }
                                }
                                break;

                            // 執行純量型態
                            case CommandType.ExecuteScalar:
                                {
                                    // 取得資料庫命令器
                                    IDbCommand _Command = this._DatabaseConnection.GetCommand(_CommandInfo.CommandText, this._Connection);
                                    this.GenerateParameter(_Command, _CommandInfo);

                                    // 取得查詢內容
                                    _CommandInfo.ResultObject = _Command.ExecuteScalar();
                                    // ResultObject can be null or DBNull.Value; ExecuteScalar<T>
                                    // maps both to its default value.
                                    _Command.Dispose();
                                }
                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // 發生錯誤，顯示訊息
                        _CommandInfo.IsError = true;
                        // Only the first exception per command is recorded, because the switch
                        // stops at the throw.
                        _CommandInfo.ErrorMessage = ex.Message;
                        _CommandInfo.ErrorSource = ex.Source;

                        // 設定執行的結果為中斷
                        _Result = false;
                    }
                });
            }

            // True only if every command ran without throwing; false if any one threw or no
            // connection was set.
            return _Result;
        }
        #endregion ==============================  執行語法  ==============================

        /// <summary>
        /// 取得資料庫參數的實例
        /// </summary>
        /// <returns></returns>
        public IDbDataParameter GetParameter()
        {
            // Needs Init to have chosen a provider first; before that _DatabaseConnection is null
            // and this call throws a NullReferenceException.
            return this._DatabaseConnection.GetParameter();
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
            return this._DatabaseConnection.GetParameter(pName, pType, pValue);
        }

        #region ==============================  產生語法參數  ==============================

        /// <summary>
        /// 產生語法參數
        /// </summary>
        /// <param name="pCommand">要執行的命令器實例</param>
        /// <param name="pCommandInfo">包含執行命令的資訊集合</param>
        private void GenerateParameter(IDbCommand pCommand, CommandInfo pCommandInfo)
        {
            // Parameters are copied onto new ones created by the command, so one list can be
            // reused across commands; only name, DbType and Value carry over, and direction and
            // size do not.
            if (pCommandInfo.ParameterList.Count > 0)
            {
                pCommandInfo.ParameterList.ForEach(_Parameter =>
                {
                    IDbDataParameter _SqlParameter = pCommand.CreateParameter();
                    _SqlParameter.ParameterName = _Parameter.ParameterName; // 參數名稱
                    _SqlParameter.DbType = _Parameter.DbType; // 參數類型

                    _SqlParameter.Value = _Parameter.Value; // 參數內容
                    pCommand.Parameters.Add(_SqlParameter);
                });
            }
        }
        #endregion ==============================  產生語法參數  ==============================

        /// <summary>
        /// 取得資料庫目前系統日期和時間
        /// </summary>
        /// <returns></returns>
        public DateTime GetSystemDateTime()
        {
            // When the query fails this throws a DataException.
            return this.ExecuteScalar<DateTime>(this._DatabaseConnection.GetCurrentDateTime());
        }

        /// <summary>
        /// 備份資料庫
        /// </summary>
        /// <param name="pDatabase">要備份的資料庫名稱</param>
        /// <param name="pFilePath">備份的路置 (檔名必須包含副檔名)</param>
        /// <returns></returns>
        public bool BackupDatabase(string pDatabase, string pFilePath)
        {
            string _Sql = this._DatabaseConnection.GetBackupSql(pDatabase, pFilePath);
            // VistaDBConnection returns an empty string, so for VistaDB this returns false without
            // running anything. For MSSql the statement doubles ] in the name and ' in the path,
            // so a name like a]b becomes [a]]b].
            if (!string.IsNullOrEmpty(_Sql))
                return this.ExecuteQuery(_Sql);

            return false;
        }
    }
}
