using System;
using System.Data;

namespace IxraFen.Database
{
    /// <summary>
    /// 快速開啟資料庫連線
    /// <para>
    /// using (new ConnectionOpen(xxxConnection)) {
    /// }
    /// </para>
    /// </summary>
    public class ConnectionOpen : IDisposable
    {
        /// <summary>
        /// 要開啟的連線
        /// </summary>
        private IDbConnection _Connection = null;

        /// <summary>
        /// 使用完應用程式之後是否應該關閉連線
        /// </summary>
        private bool _ShouldClose = false;

        /// <summary>
        /// 快速開啟連線的物件
        /// </summary>
        /// <param name="pConnection"></param>
        public ConnectionOpen(IDbConnection pConnection)
        {
            _Connection = pConnection;

            // 連線為關閉時，才需要關閉
            if (pConnection.State == ConnectionState.Closed)
            {
                // Only a connection this object opened is closed later, so nested opens on a
                // connection that is already open leave it open for the outer owner.
                _ShouldClose = true;
                pConnection.Open();
            }
        }

        /// <summary>
        /// 釋放資料庫連線
        /// </summary>
        public void Dispose()
        {
            // A connection that was already open on entry is left open; the outer scope that
            // opened it closes it.
            if (_ShouldClose && _Connection != null)
            {
                _Connection.Close();
            }
        }
    }
}
