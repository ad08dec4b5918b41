// Stand-in for VistaDB.Provider: VistaDB is an embedded database engine that no registry serves
// here, and it is not rebuilt. The string builder builds the real string; the other classes hold
// what they are given, and opening a connection says that no engine is here.
using System;
using System.Collections;
using System.Data;
using System.Data.Common;

namespace VistaDB.Provider
{
    public class VistaDBConnectionStringBuilder : DbConnectionStringBuilder
    {
        public string DataSource
        {
            get { return TryGetValue("Data Source", out object value) ? (string)value : ""; }
            set { this["Data Source"] = value; }
        }

        public string Password
        {
            get { return TryGetValue("Password", out object value) ? (string)value : ""; }
            set { this["Password"] = value; }
        }

        public int ConnectTimeout
        {
            get { return TryGetValue("Connect Timeout", out object value) ? Convert.ToInt32(value) : 0; }
            set { this["Connect Timeout"] = value; }
        }
    }

    public class VistaDBConnection : IDbConnection
    {
        public VistaDBConnection(string connectionString) { ConnectionString = connectionString; }

        public string ConnectionString { get; set; }
        public int ConnectionTimeout { get { return new VistaDBConnectionStringBuilder { ConnectionString = ConnectionString }.ConnectTimeout; } }
        public string Database { get { return ""; } }
        /// <summary>
        /// In this stub the state is always Closed, unlike VistaDB, whose connection reports Open
        /// after a successful Open.
        /// </summary>
        public ConnectionState State { get { return ConnectionState.Closed; } }

        /// <summary>
        /// This stub always throws, unlike VistaDB, which opens the database named by Data Source.
        /// ChangeDatabase and both BeginTransaction overloads call it, so they throw too.
        /// </summary>
        public void Open()
        {
            throw new NotSupportedException("No VistaDB engine is here.");
        }

        public void Close() { }
        public void Dispose() { }
        public void ChangeDatabase(string databaseName) { Open(); }
        public IDbTransaction BeginTransaction() { Open(); return null; }
        public IDbTransaction BeginTransaction(IsolationLevel il) { Open(); return null; }
        public IDbCommand CreateCommand() { return new VistaDBCommand("", this); }
    }

    public class VistaDBCommand : IDbCommand
    {
        public VistaDBCommand(string commandText) : this(commandText, null) { }

        public VistaDBCommand(string commandText, VistaDBConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
        }

        public IDbConnection Connection { get; set; }
        public IDbTransaction Transaction { get; set; }
        public string CommandText { get; set; }
        public int CommandTimeout { get; set; }
        public CommandType CommandType { get; set; }
        public IDataParameterCollection Parameters { get; } = new VistaDBParameterCollection();
        public UpdateRowSource UpdatedRowSource { get; set; }

        public IDbDataParameter CreateParameter() { return new VistaDBParameter(); }
        public void Cancel() { }
        public void Prepare() { }
        public void Dispose() { }

        private InvalidOperationException NotOpen()
        {
            return new InvalidOperationException("The connection is not open.");
        }

        public int ExecuteNonQuery() { throw NotOpen(); }
        public object ExecuteScalar() { throw NotOpen(); }
        public IDataReader ExecuteReader() { throw NotOpen(); }
        public IDataReader ExecuteReader(CommandBehavior behavior) { throw NotOpen(); }
    }

    public class VistaDBParameterCollection : ArrayList, IDataParameterCollection
    {
        public object this[string parameterName]
        {
            get { return this[IndexOf(parameterName)]; }
            set { this[IndexOf(parameterName)] = value; }
        }

        public bool Contains(string parameterName) { return IndexOf(parameterName) >= 0; }

        public int IndexOf(string parameterName)
        {
            for (int i = 0; i < Count; i++)
                if (((IDataParameter)this[i]).ParameterName == parameterName) return i;
            return -1;
        }

        public void RemoveAt(string parameterName) { RemoveAt(IndexOf(parameterName)); }
    }

    public class VistaDBParameter : DbParameter
    {
        public override DbType DbType { get; set; }
        public override ParameterDirection Direction { get; set; }
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override object Value { get; set; }
        public override void ResetDbType() { DbType = DbType.String; }
    }

    public class VistaDBDataAdapter : DbDataAdapter
    {
    }
}
