// Starts the stand-ins for the two servers that the program needs and can't be had here: SQL
// Server (SqlServerStandIn) and the hotel system's web service (PicassoDirectStandIn).
using System;
using System.IO;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace Stubs
{
    class Program
    {
        static void Main(string[] args)
        {
            // Each given .sql file runs on one in-memory SQLite database, in the order given.
            SqliteConnection db = new SqliteConnection("Data Source=:memory:");
            db.Open();
            foreach (string file in args)
            {
                SqliteCommand cmd = db.CreateCommand();
                cmd.CommandText = File.ReadAllText(file);
                cmd.ExecuteNonQuery();
            }
            new SqlServerStandIn(db).Start();
            new PicassoDirectStandIn().Start();
            Console.WriteLine("SQL Server stand-in on 127.0.0.1:1433, web service stand-in on " + PicassoDirectStandIn.Prefix);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
