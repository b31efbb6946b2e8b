using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Stubs;
using Xunit;

namespace Tests
{
    // Starts the two stand-ins once for all tests, which run one at a time: their ports are fixed.
    public class StandIns
    {
        public readonly SqliteConnection Db = Stubs.Program.OpenDatabase(Path.Combine(ProgramTests.Src, "RoutingInfo.sql"));
        public readonly PicassoDirectStandIn Service = new PicassoDirectStandIn();

        public StandIns()
        {
            new SqlServerStandIn(Db).Start();
            Service.Start();
        }
    }

    // Runs the built program under mono as users do, against the stand-ins.
    public class ProgramTests : IClassFixture<StandIns>
    {
        /// <summary>
        /// Climbs four levels from the test output folder (bin, configuration, framework) to the
        /// repository root, then into src.
        /// </summary>
        public static readonly string Src = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../src"));
        /// <summary>
        /// The configuration folder name, such as Debug, is taken from above the test output folder
        /// and reused to find the program's own net48 build.
        /// </summary>
        static readonly string Exe = Path.Combine(Src, "bin", new DirectoryInfo(AppContext.BaseDirectory).Parent.Name, "net48/OTABlockForWebUpdateUnblock.exe");
        const string Url = "http://localhost:8731/PicassoDirect";
        /// <summary>
        /// Names picasso1 in lower case, while H2 is stored as PICASSO1, so the tests expect the
        /// database name to be compared without regard to case.
        /// </summary>
        const string UserIdSys = "[Database]\nDatabaseName=picasso1\nServerName=localhost\n";

        StandIns standIns;

        // H1 and H2 are the active hotels of picasso1; H3 is inactive, H4 is of another database.
        public ProgramTests(StandIns standIns)
        {
            this.standIns = standIns;
            // Blocked and RoutingInfo live in the shared fixture, so both are reset before each
            // test.
            standIns.Service.Blocked.Clear();
            Execute("DELETE FROM RoutingInfo");
            AddHotel(1, "H1", "picasso1", Url, 1);
            AddHotel(2, "H2", "PICASSO1", Url, 1);
            AddHotel(3, "H3", "picasso1", Url, 0);
            AddHotel(4, "H4", "other", Url, 1);
        }

        void Execute(string sql, params object[] values)
        {
            SqliteCommand cmd = standIns.Db.CreateCommand();
            cmd.CommandText = sql;
            // Values bind by position as @p0, @p1 and so on, which the SQL text must use.
            for (int i = 0; i < values.Length; i++)
                cmd.Parameters.AddWithValue("@p" + i, values[i]);
            cmd.ExecuteNonQuery();
        }

        void AddHotel(int id, string hotelCode, string dbName, string url, int active)
        {
            Execute("INSERT INTO RoutingInfo (RoutingInfoID, HotelCode, PicassoDBName, PicassoIPAddress, HotelIsActive) VALUES (@p0, @p1, @p2, @p3, @p4)", id, hotelCode, dbName, url, active);
        }

        void Block(params string[] hotelCodes)
        {
            foreach (string hotelCode in hotelCodes)
                standIns.Service.Blocked[hotelCode] = "087101098";
        }

        // Lays out a lowercase folder with UserID.sys (unless null) and a subfolder, and runs the
        // program from the subfolder with standard input closed.
        static string Run(string userIdSys, string parameter = null, string exe = null)
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            // UserID.sys goes one level above the working directory, so the program has to look in
            // the parent folder to find it.
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            if (userIdSys != null)
                File.WriteAllText(Path.Combine(folder, "UserID.sys"), userIdSys);
            // Input is redirected only so that it can be closed, so any console read gets end of
            // input instead of waiting.
            ProcessStartInfo start = new ProcessStartInfo("mono") { WorkingDirectory = Path.Combine(folder, "sub"), RedirectStandardInput = true, RedirectStandardOutput = true };
            start.ArgumentList.Add(exe ?? Exe);
            if (parameter != null)
                start.ArgumentList.Add(parameter);
            // Lets mono match file names regardless of case in the lowercase temporary folder.
            start.Environment["MONO_IOMAP"] = "all";
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Close();
                // Reading all output before WaitForExit keeps a full pipe from stalling the child
                // process.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }

        string[] BlockedHotels()
        {
            // Sorted so the tests can compare exact arrays whatever the dictionary order.
            return standIns.Service.Blocked.Keys.OrderBy(k => k).ToArray();
        }

        [Fact]
        public void UnBlockLiftsTheBlockOnTheActiveHotelsOfTheDatabase()
        {
            Block("H1", "H2", "H3", "H4");
            string output = Run(UserIdSys);
            Assert.Contains("true - Hotelcode: H1", output);
            Assert.Contains("true - Hotelcode: H2", output);
            // H3 is inactive and H4 belongs to another database, so only H1 and H2 are expected to
            // be unblocked when no parameter is given.
            Assert.Equal(new[] { "H3", "H4" }, BlockedHotels());
        }

        [Fact]
        public void BlockBlocksTheActiveHotelsOfTheDatabase()
        {
            string output = Run(UserIdSys, "Block");
            Assert.Contains("true - Hotelcode: H1", output);
            Assert.Contains("true - Hotelcode: H2", output);
            Assert.Equal(new[] { "H1", "H2" }, BlockedHotels());
        }

        [Fact]
        public void AnUnknownParameterShowsTheHelpAndCallsNoServer()
        {
            // An unrecognised parameter is expected to print the help before the path lookup that
            // would print currentPath.
            string output = Run(UserIdSys, "/?");
            Assert.Contains("Block     : Is Blocking", output);
            Assert.Contains("UnBlock   : Is removing", output);
            Assert.DoesNotContain("currentPath", output);
            Assert.Empty(BlockedHotels());
        }

        [Fact]
        public void WithoutUserIdSysUpTheTreeNothingIsCalled()
        {
            string output = Run(null, "Block");
            Assert.Contains("Could not find UserID.sys file.", output);
            Assert.DoesNotContain("Before select", output);
            Assert.Empty(BlockedHotels());
        }

        [Fact]
        public void SemicolonCommentsAndABracketedMixedCaseNameAreRead()
        {
            // A comment line, no ServerName and a bracketed mixed-case name: the brackets are
            // expected to be stripped and both picasso1 hotels still found.
            string output = Run("; the database\n[Database]\nDatabaseName=[PicAsso1]\n", "Block");
            Assert.Contains("After: picassoDBName = PicAsso1", output);
            Assert.Equal(new[] { "H1", "H2" }, BlockedHotels());
        }

        [Fact]
        public void AHotelWithoutServiceGivesFalseAndTheNextHotelIsStillCalled()
        {
            Execute("DELETE FROM RoutingInfo");
            // Nothing listens on port 1, so H1's call fails; the program is expected to print
            // false for it and still go on to H2.
            AddHotel(1, "H1", "picasso1", "http://localhost:1/PicassoDirect", 1);
            AddHotel(2, "H2", "picasso1", Url, 1);
            Block("H2");
            string output = Run(UserIdSys);
            Assert.Contains("false - Hotelcode: H1", output);
            Assert.Contains("true - Hotelcode: H2", output);
        }

        [Fact]
        public void WithoutSqlServerTheErrorIsPrintedAndNoHotelIsCalled()
        {
            // A copy of the program whose settings name a closed port.
            string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(copy);
            foreach (string file in Directory.GetFiles(Path.GetDirectoryName(Exe)))
                File.Copy(file, Path.Combine(copy, Path.GetFileName(file)));
            string config = Path.Combine(copy, "OTABlockForWebUpdateUnblock.exe.config");
            // The host,port form aims SqlClient at port 1, where nothing listens; only the copy is
            // changed, so the other tests keep the real settings.
            File.WriteAllText(config, File.ReadAllText(config).Replace("\"localhost\"", "\"localhost,1\""));
            string output = Run(UserIdSys, "Block", Path.Combine(copy, "OTABlockForWebUpdateUnblock.exe"));
            // The server name from UserID.sys is expected before the connection attempt, followed
            // by at least one more line.
            Assert.Matches("serverName = localhost\n.+", output);
            Assert.DoesNotContain("Before select", output);
            Assert.DoesNotContain("Hotelcode", output);
            Assert.Empty(BlockedHotels());
        }
    }
}
