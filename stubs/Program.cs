// Starts the stand-ins for the two servers that the program needs and can't be had here: SQL
// Server (SqlServerStandIn) and the hotel system's web service (PicassoDirectStandIn).
using System;
using System.IO;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    public class Program
    {
        static void Main(string[] args)
        {
            new SqlServerStandIn(OpenDatabase(args)).Start();
            new PicassoDirectStandIn().Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:1433, web service stand-in on " + PicassoDirectStandIn.Prefix);
            Thread.Sleep(Timeout.Infinite);
        }

        // Runs each given .sql file on one in-memory SQLite database, in the order given.
        public static SqliteConnection OpenDatabase(params string[] files)
        {
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (string file in files)
            {
                SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = File.ReadAllText(file);
                cmd.ExecuteNonQuery();
            }
            return db;
        }
    }
}
