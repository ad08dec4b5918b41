/*
 * Enumerates three command execution kinds, numbered zero to two.
 */
using System.Data;

namespace IxraFen.Database
{
    public enum CommandType
    {
        DataTable = 0,
        ExecuteNonQuery = 1,
        ExecuteScalar = 2
    }


}
