/*
 * Reads the database name from the nearest UserID.sys file found above the working directory,
 * loads every active hotel row routed to that database, and blocks or unblocks each hotel through
 * a remote service call. Main runs the whole sequence: it checks the single argument, has
 * FindUserIDSys locate the file, parses it as INI, then copies matching RoutingInfo table rows
 * into a list. The connection and reader are closed before any service call starts, so the
 * per-hotel loop works only from the in-memory list. BlockHotel and UnBlockHotel each build their
 * own client from a row's PicassoIPAddress and return the service's reply string, which Main
 * prints for each hotel.
 */
using System;
using System.IO;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Data.SqlClient;
using System.Configuration;
using OTABlockForWebUpdateUnblock.PicassoDirectService;
using IniParser;
using IniParser.Model;

namespace OTABlockForWebUpdateUnblock
{
    /// <summary>
    /// One row of the RoutingInfo table, filled column by column in Main and then handed to
    /// BlockHotel or UnBlockHotel.
    /// </summary>
    public class RoutingInfo
    {
        public int RoutingInfoID { get; set; }
        public string BrandCode { get; set; }
        public string ChainCode { get; set; }
        public string HotelCode { get; set; }
        public string HotelName { get; set; }
        public string PicassoIPAddress { get; set; }
        public string PicassoTransportType { get; set; }
        public string PicassoDBName { get; set; }
        public string PicassoWCFAction { get; set; }
        public string PicassoWCFSecurityMode { get; set; }
        public string PicassoWCFTransportClientCredentialType { get; set; }
        public string DBServer { get; set; }
        public string DBUser { get; set; }
        public string DBPwd { get; set; }
        public string HotelCodeAlt { get; set; }
        /// <summary>
        /// Main never leaves this null: a database NULL is stored as 0.
        /// </summary>
        public short? BWOtaPing { get; set; }
        public short? BWRewardPing { get; set; }
        public string PicassoOTA_DLL { get; set; }
        public int NumberOfRunningThreads { get; set; }
        public int HotelIsActive { get; set; }
        public int Resent { get; set; }
    }

    class Program
    {
        /// <summary>
        /// Static so the finally block in Main can close the connection and reader whichever way
        /// the try block exits.
        /// </summary>
        static SqlConnection conn = null;
        static SqlDataReader sqlReader = null;

        static void Main(string[] args)
        {
            // Stays "false" when no hotel row matches. Otherwise it holds the reply for the last
            // hotel processed, which is what the final line of output prints.
            string ReturnValue = "false";

            // No parameter, or UnBlock, removes the block; Block blocks; anything else shows the help.
            string parameter = args.Length > 0 ? args[0].ToLower() : "unblock";
            // The argument is already lower-cased, so "Block", "BLOCK" and "block" are treated the
            // same.
            if (parameter != "block" && parameter != "unblock")
            {
                HelpText();
                return;
            }

            //Find UserID.sys file
            string userIdPath = FindUserIDSys(Directory.GetCurrentDirectory());
            // FindUserIDSys returns "" both when the file is not found and when the lookup throws.
            if (userIdPath == "")
            {
                Console.WriteLine("Could not find UserID.sys file.");
                return;
            }
            // Create IniParser object
            var fileIniData = new FileIniDataParser();
            // Create get data object
            IniData parsedFileData = new IniData();
            // The file is parsed up to three times, with "#", "'" and ";" as the comment marker in
            // that order. The first marker that parses without an exception supplies the data.
            bool error = false;
            //Set comment to #
            try
            {
                fileIniData.Parser.Configuration.CommentString="#";
                parsedFileData = fileIniData.ReadFile(userIdPath);
            }
            catch (Exception)
            {
                error = true;
            }
            if (error)
            {
                //Set comment to '
                try
                {
                    fileIniData.Parser.Configuration.CommentString="'";
                    parsedFileData = fileIniData.ReadFile(userIdPath);
                    error = false;
                }
                catch (Exception)
                {
                    error = true;
                }
            }
            if (error)
            {
                //Set comment to ;
                try
                {
                    fileIniData.Parser.Configuration.CommentString = ";";
                    parsedFileData = fileIniData.ReadFile(userIdPath);
                    error = false;
                }
                catch (Exception ex)
                {
                    // All three comment markers failed, so only the last parser error is shown and
                    // the run stops.
                    Console.WriteLine(ex.Message);
                    return;
                }
            }
            // Only the Database section's DatabaseName and ServerName keys are read. A value such
            // as "[HotelDb]" becomes "HotelDb" on the next line.
            string picassoDBName = parsedFileData["Database"]["DatabaseName"];
            picassoDBName = picassoDBName.Replace("[", "").Replace("]", "");
            Console.WriteLine("After: picassoDBName = " + picassoDBName);
            // serverName is only printed. The routing database connection below uses the app
            // settings instead.
            string serverName = parsedFileData["Database"]["ServerName"];
            Console.WriteLine("After: serverName = " + serverName);

            //Create list of routings
            List<RoutingInfo> routingInfo = new List<RoutingInfo>();

            //open database and read routing.info
            try
            {
                // Keys missing from the config become empty strings, so the connection string is
                // still built and any failure shows up at Open.
                string ConnServer = ConfigurationManager.AppSettings["PicassoDirectServer"] ?? "";
                string ConnDB = ConfigurationManager.AppSettings["PicassoDirectDatabase"] ?? "";
                string ConnUser = ConfigurationManager.AppSettings["PicassoDirectUser"] ?? "";
                string ConnPW = ConfigurationManager.AppSettings["PicassoDirectPW"] ?? "";

                // Each value is wrapped in single quotes. Connect Timeout is in seconds.
                string conn_string = String.Format("server='{0}'; Database='{1}'; uid='{2}'; pwd='{3}'; Connect Timeout=30", ConnServer, ConnDB, ConnUser, ConnPW);
                conn = new SqlConnection(conn_string);

                //Connect
                if (conn.State == ConnectionState.Closed)
                    conn.Open();
                //Execute Query
                Console.WriteLine("Before select: " + "select * from RoutingInfo where lower(PicassoDBName) = '" + picassoDBName.ToLower() + "' and HotelIsActive = 1");
                // Both sides are lower-cased, so a stored "HOTELDB" matches "HotelDb" from the
                // file. Only rows with HotelIsActive = 1 are returned.
                SqlCommand cmd = new SqlCommand("select * from RoutingInfo where lower(PicassoDBName) = @picassoDBName and HotelIsActive = 1", conn);
                cmd.Parameters.AddWithValue("@picassoDBName", picassoDBName.ToLower());
                //Fetch
                Console.WriteLine("Before ExecuteReader");
                sqlReader = cmd.ExecuteReader();
                Console.WriteLine("After ExecuteReader");

                //Output
                while (sqlReader != null && sqlReader.Read())
                {
                    RoutingInfo ri = new RoutingInfo();
                    ri.BrandCode = sqlReader["BrandCode"].ToString();
                    // A DBNull, or any boxed type other than short, fails the "as" cast and
                    // becomes 0. The int columns below follow the same rule with int.
                    ri.BWOtaPing = sqlReader["BWOtaPing"] as short? ?? default(short);
                    ri.BWRewardPing = sqlReader["BWRewardPing"] as short? ?? default(short);
                    ri.ChainCode = sqlReader["ChainCode"].ToString();
                    ri.DBPwd = sqlReader["DBPwd"].ToString();
                    ri.DBServer = sqlReader["DBServer"].ToString();
                    ri.DBUser = sqlReader["DBUser"].ToString();
                    ri.HotelCode = sqlReader["HotelCode"].ToString();
                    ri.HotelCodeAlt = sqlReader["HotelCodeAlt"].ToString();
                    ri.HotelIsActive = sqlReader["HotelIsActive"] as int? ?? default(int);
                    ri.HotelName = sqlReader["HotelName"].ToString();
                    ri.NumberOfRunningThreads = sqlReader["NumberOfRunningThreads"] as int? ?? default(int);
                    ri.PicassoDBName = sqlReader["PicassoDBName"].ToString();
                    ri.PicassoIPAddress = sqlReader["PicassoIPAddress"].ToString();
                    ri.PicassoOTA_DLL = sqlReader["PicassoOTA_DLL"].ToString();
                    ri.PicassoTransportType = sqlReader["PicassoTransportType"].ToString();
                    ri.PicassoWCFAction = sqlReader["PicassoWCFAction"].ToString();
                    ri.PicassoWCFSecurityMode = sqlReader["PicassoWCFSecurityMode"].ToString();
                    ri.PicassoWCFTransportClientCredentialType = sqlReader["PicassoWCFTransportClientCredentialType"].ToString();
                    ri.Resent = sqlReader["Resent"] as int? ?? default(int);
                    ri.RoutingInfoID = sqlReader["RoutingInfoID"] as int? ?? default(int);
                    routingInfo.Add(ri);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                // Waits for a key so the error stays visible. The finally block still runs after
                // the return.
                Console.ReadKey();
                return;
            }
            finally
            {
                // Closed on both paths, before any hotel is called.
                if (sqlReader != null)
                    sqlReader.Close();
                if (conn != null)
                    conn.Close();
            }
            Console.WriteLine("After While loop");

            if (routingInfo != null && routingInfo.Count > 0)
            {
                foreach (RoutingInfo ri in routingInfo)
                {
                    // The parameter can only be "block" or "unblock" here, so every other value
                    // means unblock.
                    ReturnValue = parameter == "block" ? BlockHotel(ri) : UnBlockHotel(ri);
                    Console.WriteLine(ReturnValue + " - Hotelcode: " + ri.HotelCode);
                }
            }
            Console.WriteLine(ReturnValue);
        }

        /// <summary>
        /// Returns the full path of the first UserID.sys found while walking up from currentPath,
        /// or "" if none is found.
        /// </summary>
        public static string FindUserIDSys(string currentPath)
        {
            string findPath = "";
            try
            {
                // The path is lower-cased before it is searched, so the path returned is in lower
                // case too.
                currentPath = currentPath.ToLower();

                Console.WriteLine(String.Format("currentPath: {0}", currentPath));

                // A local path becomes a file URI. For "c:\a\b" the Segments are "/", "c:/", "a/"
                // and "b".
                Uri uriResult = new Uri(currentPath);

                Console.WriteLine("IsAbsoluteUri : {0}", uriResult.IsAbsoluteUri);
                Console.WriteLine("IsUnc : {0}", uriResult.IsUnc);

                bool isfile = false;
                // Walks up one directory per pass, longest path first, and stops at the first hit.
                // With 4 segments it tries 4, 3 and 2 segments, and the first segment alone is never
                // tried.
                for (int i = uriResult.Segments.Length; i > 1 && !isfile; i--)
                {
                    // Path.Combine drops everything before a rooted part, so "/", "c:/", "a/", "b"
                    // gives "c:/a/b". That yields "c:/a/b\UserID.sys", then "c:/a/UserID.sys" on
                    // the next pass.
                    findPath = Path.Combine(uriResult.Segments.Take(i).ToArray());

                    if (!uriResult.IsUnc)
                    {
                        if (!findPath.EndsWith("/"))
                        {
                            findPath = findPath + @"\UserID.sys";
                        }
                        else
                            findPath = findPath + "UserID.sys";
                    }
                    else
                    {
                        // For a UNC path the host is not among the Segments. "\\srv\share\dir"
                        // gives "/share/dir", and the host is put back in front to give
                        // "//srv/share/dir".
                        findPath = "//" + uriResult.Host + findPath;

                        if (!findPath.EndsWith("/"))
                        {
                            findPath = findPath + @"\UserID.sys";
                        }
                        else
                            findPath = findPath + "UserID.sys";
                    }
                    //Remove %20 from path
                    findPath = findPath.Replace("%20", " ");
                    // URI segments keep spaces escaped as %20, so they are turned back into spaces
                    // before the file check.
                    Console.WriteLine(String.Format("Looking(lookinPath) for UserID.sys file in {0}", findPath));

                    //Test if current path exist
                    isfile = File.Exists(findPath);
                }
                //If not found - Return ""
                if (!isfile)
                {
                    Console.WriteLine(String.Format("Not found: UserID.sys file in {0}", findPath));
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Any exception, for example from building the Uri, is reported and treated as not
                // found.
                Console.WriteLine("Fejl: " + ex.Message);
                return "";
            }
            return findPath;
        }
        public static void HelpText()
        {
            Console.WriteLine("Parameter :");
            Console.WriteLine("Block     : Is Blocking not started request and unloads the PicassoOTA.dll");
            Console.WriteLine("UnBlock   : Is removing the request block and starts normal running for the hotel.");
        }
        /// <summary>
        /// Exceptions are not caught here, so a failing call ends the run at that hotel and the
        /// remaining hotels are not processed.
        /// </summary>
        public static string BlockHotel(RoutingInfo ri)
        {

            // Uses a plain BasicHttpBinding with no security. The endpoint is the row's
            // PicassoIPAddress, which must be an absolute URI or EndpointAddress throws.
            BasicHttpBinding wcfbinding = new BasicHttpBinding();
            wcfbinding.Security.Mode = BasicHttpSecurityMode.None;

            EndpointAddress endpointAddress = new EndpointAddress(ri.PicassoIPAddress);
            PicassoDirectClient picassoClient = new PicassoDirectClient(wcfbinding, endpointAddress);

            // Passes the hotel code, a fixed ID and the reason "WebUpdate", and returns the
            // service's reply unchanged.
            return picassoClient.OTA_BlockHotel(ri.HotelCode, "087101098", "WebUpdate");
        }
        public static string UnBlockHotel(RoutingInfo ri)
        {
            // Any exception from building the client or from the call prints its cause and leaves
            // "false". The loop in Main then goes on with the next hotel.
            string retVal = "false";
            try
            {
                BasicHttpBinding wcfbinding = new BasicHttpBinding();
                wcfbinding.Security.Mode = BasicHttpSecurityMode.None;

                EndpointAddress endpointAddress = new EndpointAddress(ri.PicassoIPAddress);
                PicassoDirectClient picassoClient = new PicassoDirectClient(wcfbinding, endpointAddress);

                // On success retVal holds the service's reply. Otherwise it keeps the initial
                // "false".
                retVal = picassoClient.OTA_RemoveBlockOnHotel(ri.HotelCode, "087101098");
            }
            catch (Exception ex)
            {
                // GetBaseException prints the innermost cause rather than the outer wrapper's
                // message.
                Console.WriteLine(ex.GetBaseException().Message);
            }

            return retVal;
        }
        /// <summary>
        /// Paths starting with "/" or "\" count as network paths without further checks. Any other
        /// path, such as "c:\x", is judged by the drive type of its root.
        /// </summary>
        public static bool IsNetworkPath(string path)
        {
            if (!path.StartsWith("/") && !path.StartsWith("\\"))
            {

                DriveInfo drive = new DriveInfo(Path.GetPathRoot(path));
                return drive.DriveType == DriveType.Network;
            }
            else
            {
                return true;
            }
        }
    }
}
