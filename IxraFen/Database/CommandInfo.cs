using System;
using System.Collections.Generic;
using System.Data;

namespace IxraFen.Database
{
    /// <summary>
    /// 執行命令的資訊
    /// </summary>
    public class CommandInfo
    {
        /// <summary>
        /// 執行的語法
        /// </summary>
        public string CommandText = "";

        /// <summary>
        /// 語法的類型
        /// </summary>
        public CommandType Type = CommandType.DataTable;

        /// <summary>
        /// 是否使用自動編號
        /// </summary>
        public bool UseAutoID = false;

        /// <summary>
        /// 語法執行的參數集合列表
        /// </summary>
        public List<IDbDataParameter> ParameterList = new List<IDbDataParameter>();

        /// <summary>
        /// 語法執行影響的資料行數
        /// </summary>
        public int AffectedCount = -1;

        /// <summary>
        /// 語法查詢的 DataTable
        /// </summary>
        public DataTable ResultDataTable = null;

        /// <summary>
        /// 語法執行的結果 (未定義類型的單筆資料)
        /// </summary>
        public object ResultObject = null;

        /// <summary>
        /// 新增一筆資料後，自動編號的值
        /// </summary>
        public long ResultAutoID = -1;

        /// <summary>
        /// 是否發生錯誤
        /// </summary>
        public bool IsError = false;

        /// <summary>
        /// 錯誤訊息的來源
        /// </summary>
        public string ErrorSource = "";

        /// <summary>
        /// 錯誤訊息
        /// </summary>
        public string ErrorMessage = "";

        /// <summary>
        /// 執行命令的相關資訊
        /// </summary>
        public CommandInfo()
        {
        }

        /// <summary>
        /// 執行命令的相關資訊
        /// </summary>
        /// <param name="pCommandText">要執行的語法內容</param>
        /// <param name="pType">語法的類型</param>
        /// <param name="pUseAutoID">是否使用自動 ID</param>
        public CommandInfo(string pCommandText, CommandType pType, bool pUseAutoID = false)
        {
            // Only the text, the execution type and the auto-id flag are set here; results stay at
            // their sentinels (-1, null) until DBController.Execute fills them, so -1 means the
            // command was not run or failed.
            CommandText = pCommandText;
            // Type decides which result field is filled: DataTable fills ResultDataTable,
            // ExecuteScalar fills ResultObject, ExecuteNonQuery fills AffectedCount.
            Type = pType;
            // UseAutoID only has effect with ExecuteNonQuery, where a second scalar query reads
            // the new id into ResultAutoID.
            UseAutoID = pUseAutoID;
        }
    }
}
