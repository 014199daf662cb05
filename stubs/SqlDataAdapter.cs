// Stand-in for Microsoft.Data.SqlClient's SqlDataAdapter: DbDataAdapter opens the connection when it is
// closed, runs the select command, loads its rows and closes the connection again.
using System.Data.Common;

namespace Microsoft.Data.SqlClient
{
    public class SqlDataAdapter : DbDataAdapter
    {
        public SqlDataAdapter(string selectCommandText, SqlConnection selectConnection)
            : this(new SqlCommand(selectCommandText, selectConnection))
        {
        }

        public SqlDataAdapter(SqlCommand selectCommand)
        {
            SelectCommand = selectCommand;
        }
    }
}
