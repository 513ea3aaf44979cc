/*
 * Loads one simulator run's settings from the tConfiguration row that matches a key and serves
 * them as startup parameters, with fixed values for the remaining login options. The constructor
 * reads the row, optionally deletes that key's tLog rows, and derives the timeout, pulse interval,
 * credentials and action sequence. While running, Status reports whether the timeout has passed.
 * Trace writes one tLog row per call, tagged with the config key, a per-instance Guid and the
 * current total CPU reading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using QuavoZa.Communication;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.Testing;

namespace QuavoZa.Startup
{
    public class SimulatorConfiguration : IRobotScheme, IStartupParameters, ILaunchingValues
    {
        /// <summary>
        /// The enum name is stored as text in tLog.Action.
        /// </summary>
        public enum TraceTypeEnum
        {
            Information,
            Timing,
            Exception,
            PulseAction,
        }

        /// <summary>
        /// Steps a simulator run can take. The configuration lists them by name, matched ignoring
        /// case.
        /// </summary>
        public enum SimulatorActionEnum
        {
            MoveToNextSelection,
            Sleep,
            OpenCard,
            CloseCards,
            UpdateItem,
            UpdateBatch,
            LoadBatch,
            CreatePrintout,
            CompleteJob,
            FilterSelection,
            AddPicture,
            QuickSearch,
        }

        public string Username { get; private set; }
        public string Password { get; private set; }
        public string SystemId { get; private set; }
        public string WideUrl { get; private set; }

        public int ForcedCultureID { get; private set; }
        public LanguageEnum ForcedLanguage { get; private set; }

        public string DefaultSystemId { get; private set; }
        public string DefaultClientId { get; private set; }

        public int CultureID { get; private set; }
        public LanguageEnum Language { get; private set; }

        /// <summary>
        /// Tells apart log rows from separate instances that share one config key.
        /// </summary>
        Guid instanceID = Guid.NewGuid();
        private string connectionString;
        private string configKey;
        private string toString;
        private PerformanceCounter cpuCounter;
        /// <summary>
        /// Throws when no row matches the key; only the first matching row is used.
        /// </summary>
        public SimulatorConfiguration(string selectConnectionString, string selectConfigurationKey)
        {
            connectionString = selectConnectionString;
            configKey = selectConfigurationKey;

            // Only the data source and catalog go into the label, so other parts of the connection
            // string are left out of it.
            var cnnBld = new SqlConnectionStringBuilder(selectConnectionString);
            toString = selectConfigurationKey +
                "@" + cnnBld.DataSource + "." + cnnBld.InitialCatalog;

            DataTable data = new DataTable();
            using (var cnn = new SqlConnection(connectionString))
            {
                cnn.Open();
                SqlCommand dataCmd = new SqlCommand("select * from tConfiguration " +
                    "WHERE ConfigurationKey=@ConfigurationKey", cnn);
                dataCmd.Parameters.AddWithValue("ConfigurationKey", selectConfigurationKey);
                new SqlDataAdapter(dataCmd).Fill(data);
                if (data.Rows.Count == 0)
                    throw new Exception("Can not find simulation configuration for {" + selectConfigurationKey + "}");
                // The is-bool check makes a NULL ClearLogOnStart column count as false.
                if (data.Rows[0]["ClearLogOnStart"] is bool && (bool)data.Rows[0]["ClearLogOnStart"])
                {
                    SqlCommand cmd = new SqlCommand("DELETE FROM tLog WHERE ConfigKey=@ConfigKey", cnn);
                    cmd.Parameters.AddWithValue("ConfigKey", selectConfigurationKey);
                    cmd.ExecuteNonQuery();
                }
                cnn.Close();
            }
            // Measures total CPU across all processors and is sampled on each Trace.
            cpuCounter = new PerformanceCounter();
            cpuCounter.CategoryName = "Processor";
            cpuCounter.CounterName = "% Processor Time";
            cpuCounter.InstanceName = "_Total";

            timeOut = DateTime.Now.AddMinutes(Convert.ToDouble(data.Rows[0]["TimeOutMinutes"]));

            // Whole seconds only; a value of 90 gives 1 min 30 s.
            this.PulseInterval = new TimeSpan(0, 0, Convert.ToInt32(data.Rows[0]["PulseIntervalSeconds"]));

            this.Username = data.Rows[0]["UserName"].ToString();
            this.Password = data.Rows[0]["Password"].ToString();
            this.SystemId = data.Rows[0]["SystemKey"].ToString();
            this.DefaultSystemId = this.SystemId;
            // ClientId is the fixed "AdminClient" defined below.
            this.DefaultClientId = this.ClientId;
            this.WideUrl = data.Rows[0]["WideUrl"].ToString();
            // Language and culture are not read from the row. The language is English, and the
            // culture ID is the current UI culture's.
            this.Language = LanguageEnum.English;
            this.ForcedLanguage = LanguageEnum.English;
            this.CultureID = CultureInfo.CurrentUICulture.LCID;
            this.ForcedCultureID = CultureInfo.CurrentUICulture.LCID;
            List<SimulatorActionEnum> sequence = new List<SimulatorActionEnum>();
            // "update" picks the 90-step default and "default" leaves the list empty. Anything
            // else is read as a comma list of action names, so "OpenCard,closecards" gives
            // [OpenCard, CloseCards].
            if (data.Rows[0]["SimulatorActionSequence"].ToString().Trim().Equals("update", StringComparison.OrdinalIgnoreCase))
                sequence.AddRange(GetDefaultAllowUpdateActionSequence());
            else
                if (!data.Rows[0]["SimulatorActionSequence"].ToString().Trim().Equals("default", StringComparison.OrdinalIgnoreCase))
                {
                    string[] sequenceSplit = data.Rows[0]["SimulatorActionSequence"].ToString().Split(
                        new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (var action in sequenceSplit)
                        try
                        {
                            var value = (SimulatorActionEnum)Enum.Parse(
                                typeof(SimulatorActionEnum), action, true);
                            sequence.Add(value);
                        }
                        catch
                        {
                            // Rethrown with the offending name so a bad configuration is reported
                            // instead of silently skipped.
                            throw new Exception("Unknown action {" + action + "} in configuration");
                        }
                }
            // An empty list falls back to the shuffled update sequence. This happens with
            // "default", an empty column, or only commas.
            if (sequence.Count == 0)
                actionSequence = GetDefaultAllowUpdateActionSequence();
            else
                actionSequence = sequence.ToArray();
        }

        /// <summary>
        /// A fixed 16-step sequence of navigation, search, filter and printout actions with no
        /// updates, returned as a new array on each call.
        /// </summary>
        public static SimulatorActionEnum[] GetDefaultReadOnlyActionSequence()
        {
            return new SimulatorActionEnum[]
            {
                SimulatorActionEnum.MoveToNextSelection, 
                SimulatorActionEnum.LoadBatch, 
                SimulatorActionEnum.OpenCard, 
                SimulatorActionEnum.CloseCards, 
                SimulatorActionEnum.QuickSearch, 
                
                SimulatorActionEnum.MoveToNextSelection, 
                SimulatorActionEnum.FilterSelection, 
                SimulatorActionEnum.MoveToNextSelection, 
                SimulatorActionEnum.OpenCard, 
                SimulatorActionEnum.MoveToNextSelection, 
                SimulatorActionEnum.FilterSelection, 
                
                SimulatorActionEnum.LoadBatch, 
                SimulatorActionEnum.OpenCard, 
                SimulatorActionEnum.CloseCards, 
                SimulatorActionEnum.MoveToNextSelection,
                SimulatorActionEnum.CreatePrintout, 
            };
        }

        /// <summary>
        /// Five copies of the read-only sequence (80 steps) plus 6 UpdateItem, 3 CompleteJob and 1
        /// UpdateBatch, 90 steps in all. Sorting by a new Guid per element gives a fresh random
        /// order on each call.
        /// </summary>
        public static SimulatorActionEnum[] GetDefaultAllowUpdateActionSequence()
        {
            var sequence = new List<SimulatorActionEnum>();

            sequence.AddRange(GetDefaultReadOnlyActionSequence());
            sequence.AddRange(GetDefaultReadOnlyActionSequence());
            sequence.AddRange(GetDefaultReadOnlyActionSequence());
            sequence.AddRange(GetDefaultReadOnlyActionSequence());
            sequence.AddRange(GetDefaultReadOnlyActionSequence());

            sequence.AddRange(Enumerable.Range(0, 6).Select((x) => SimulatorActionEnum.UpdateItem));

            sequence.AddRange(Enumerable.Range(0, 3).Select((x) => SimulatorActionEnum.CompleteJob));

            sequence.Add(SimulatorActionEnum.UpdateBatch);

            return sequence.OrderBy((x) => Guid.NewGuid()).ToArray();

        }

        public override string ToString()
        {
            return toString;
        }


        public TimeSpan PulseInterval
        { get; private set; }

        public enum SimulatorStatusEnum
        {
            Active,
            Pause,
            Exit
        }

        /// <summary>
        /// Returns only Active or Exit, switching once the clock passes timeOut.
        /// </summary>
        public SimulatorStatusEnum Status
        {
            get { return DateTime.Now < timeOut ? SimulatorStatusEnum.Active : SimulatorStatusEnum.Exit; }
        }

        /// <summary>
        /// This overload stores NULL in TraceTimeMilliseconds.
        /// </summary>
        public void Trace(TraceTypeEnum selectTraceType, string selectTraceKey, string selectInformation)
        {
            trace(selectTraceType, selectTraceKey, selectInformation, null);
        }

        /// <summary>
        /// The span is rounded to whole milliseconds, so 1234.6 ms is stored as 1235.
        /// </summary>
        public void Trace(TraceTypeEnum selectTraceType, string selectTraceKey, string selectInformation, TimeSpan selectTimeSpan)
        {
            trace(selectTraceType, selectTraceKey, selectInformation,
                Convert.ToInt32(selectTimeSpan.TotalMilliseconds));
        }

        /// <summary>
        /// Opens a new connection per call, and database errors propagate to the caller. GETDATE()
        /// stamps the row with the database server's clock, not this machine's.
        /// </summary>
        private void trace(TraceTypeEnum selectTraceType, string selectTraceKey, string selectInformation, int? milliseconds)
        {
            using (var cnn = new SqlConnection(connectionString))
            {
                cnn.Open();
                SqlCommand cmd = new SqlCommand(
                "INSERT INTO tLog (AtTime,ConfigKey,InstanceID,Action,TraceKey,TraceInfo,TraceTimeMilliseconds, CPU) VALUES (GETDATE(),@ConfigKey,@InstanceID,@Action,@TraceKey,@TraceInfo,@TraceTimeMilliseconds,@CPU)",
                cnn);

                cmd.Parameters.AddWithValue("InstanceID", instanceID);
                cmd.Parameters.AddWithValue("ConfigKey", configKey);
                cmd.Parameters.AddWithValue("Action", selectTraceType.ToString());
                cmd.Parameters.AddWithValue("TraceKey", selectTraceKey);
                cmd.Parameters.AddWithValue("TraceInfo", selectInformation);
                cmd.Parameters.AddWithValue("CPU", cpuCounter.NextValue());
                if (milliseconds.HasValue)
                    cmd.Parameters.AddWithValue("TraceTimeMilliseconds", milliseconds.Value);
                else
                    cmd.Parameters.AddWithValue("TraceTimeMilliseconds", DBNull.Value);
                cmd.ExecuteNonQuery();
                cnn.Close();
            }
        }

        DateTime timeOut;
        SimulatorActionEnum[] actionSequence;

        /// <summary>
        /// Returns the stored array itself, so a caller's changes to it show up in later calls.
        /// </summary>
        public SimulatorActionEnum[] GetSimulatorActionSequence()
        {
            return actionSequence;
        }


        /// <summary>
        /// Fixed answers for the remaining interface members: no URL prompt, no advanced options,
        /// debug info download on, terms accepted, default permission only, and no options.
        /// </summary>
        public IEnumerable<string> DefaultUserNames { get { return Enumerable.Empty<string>(); } }

        public bool QueryWideUrl
        {
            get { return false; }
        }

        public bool ShowAdvancedOptions
        {
            get { return false; }
        }

        public bool KillPreviousProcessSilent
        {
            get { return false; }
        }

        public bool DownloadDebugInfo
        {
            get { return true; }
        }

        public bool DownloadIntegrationFiles
        {
            get { return false; }
        }

        public bool ClearLocalCache
        {
            get { return false; }
        }

        public bool AcceptTermsOfService
        {
            get { return true; }
        }

        public bool SkipClientFileUpdate
        {
            get { return false; }
        }

        public string ClientId
        {
            get { return "AdminClient"; }
        }

        public string ImpersonateUserID
        {
            get { return string.Empty; }
        }

        public string PermissionId
        {
            get { return string.Empty; }
        }

        public bool DefaultPermission
        {
            get { return true; }
        }

        [Obsolete("Elevated permissions was removed with job #142154")]
        public bool ElevatedPermission
        {
            get { return false; }
        }

        public bool FullPermission
        {
            get { return false; }
        }

        public string IntegrationServiceHostId => string.Empty;

        public KeyValuePair<string, string>[] Options
        {
            get
            {
                return new KeyValuePair<string, string>[] { };
            }
        }
    }
}
