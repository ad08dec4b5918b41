using System;

namespace IxraFen.Database
{
    /// <summary>
    /// 資料庫資訊
    /// </summary>
    public class DatabaseInfo
    {
        /// <summary>
        /// 資料庫類型
        /// <para>
        /// VistaDB
        /// </para>
        /// <para>
        /// MSSql
        /// </para>
        /// <para>
        /// MySql
        /// </para>
        /// </summary>
        public string Type = "";

        /// <summary>
        /// 伺服器名稱
        /// </summary>
        public string Server = "";

        /// <summary>
        /// 資料庫名稱
        /// </summary>
        public string Database = "";

        /// <summary>
        /// 連線帳號
        /// </summary>
        public string User = "";

        /// <summary>
        /// 連線密碼
        /// </summary>
        public string Password = "";
    }
}
