// Stand-in for Microsoft.Data.SqlClient's SqlCommand: a SQLite command on the stand-in SqlConnection.
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    public class SqlCommand : SqliteCommand
    {
        public SqlCommand(string cmdText, SqlConnection connection)
            : base(cmdText, connection)
        {
        }
    }
}
