// Stand-in for Microsoft.Data.SqlClient's SqlConnection and the SQL Server it reaches: the database named
// in the connection string is a folder of SQLite files beside the program (Server "." is this machine).
using System;
using System.Data.Common;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;

namespace Microsoft.Data.SqlClient
{
    public class SqlConnection : SqliteConnection
    {
        private readonly string folder;

        /// <summary>
        /// Only the Database key of the connection string is read, with no synonym such as Initial
        /// Catalog, and Server, credentials and all other keys are ignored; ConnectionString then
        /// reports the in-memory SQLite string, unlike SqlClient, which keeps the string it was
        /// given.
        /// </summary>
        public SqlConnection(string connectionString)
            : base("Data Source=:memory:;Pooling=False")
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)builder["Database"]);
        }

        // Each schema (Production.sql) is a SQLite database attached under its name, created from the
        // schema file and filled from its tables' data (Production.Product.tsv) when its file is missing.
        public override void Open()
        {
            base.Open();
            foreach (string schemaFile in Directory.GetFiles(folder, "*.sql"))
            {
                string schema = Path.GetFileNameWithoutExtension(schemaFile);
                string file = Path.Combine(folder, schema + ".db");
                bool missing = !File.Exists(file);
                using (SqliteCommand attach = new SqliteCommand("ATTACH DATABASE @file AS " + schema, this))
                {
                    attach.Parameters.AddWithValue("@file", file);
                    attach.ExecuteNonQuery();
                }
                if (missing)
                {
                    Fill(schemaFile, schema);
                }
            }
        }

        private void Fill(string schemaFile, string schema)
        {
            using (SqliteTransaction transaction = BeginTransaction())
            {
                using (SqliteCommand create = new SqliteCommand(File.ReadAllText(schemaFile), this, transaction))
                {
                    create.ExecuteNonQuery();
                }
                foreach (string dataFile in Directory.GetFiles(folder, schema + ".*.tsv"))
                {
                    string[] lines = File.ReadAllLines(dataFile);
                    string[] columns = lines[0].Split('\t');
                    string sql = "INSERT INTO " + Path.GetFileNameWithoutExtension(dataFile)
                        + " (" + string.Join(", ", columns) + ") VALUES (" + string.Join(", ", columns.Select(column => "@" + column)) + ")";
                    foreach (string line in lines.Skip(1))
                    {
                        using (SqliteCommand insert = new SqliteCommand(sql, this, transaction))
                        {
                            string[] values = line.Split('\t');
                            for (int i = 0; i < columns.Length; i++)
                            {
                                insert.Parameters.AddWithValue("@" + columns[i], values[i]);
                            }
                            insert.ExecuteNonQuery();
                        }
                    }
                }
                transaction.Commit();
            }
        }
    }
}
