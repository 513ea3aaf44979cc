// Stand-in for the client program that the launcher starts: an IEntryPoint that lists its
// clients from clients.json beside it, starts one by opening a small window naming the client,
// the user and the system, hands out integration hosts, and runs robot schemes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using QuavoZa.Communication.Bumblebee;
using QuavoZa.Startup;
using QuavoZa.Startup.Bumblebee;
using QuavoZa.Startup.Bumblebee.Client;
using QuavoZa.Startup.Bumblebee.Testing;

namespace QuavoZa.StandInClient
{
    public class StandInEntryPoint : IEntryPoint
    {
        public const string CLIENTS_FILE = "clients.json";

        private class ClientsFile
        {
            public List<ClientItem> Clients { get; set; } = new List<ClientItem>();
            public List<string> Hosts { get; set; } = new List<string>();
        }

        private IOwnerProcess _ownerProcess;
        private IEntryPointParameters _parameters;
        private ClientsFile _clients = new ClientsFile();
        private readonly List<string> _failMessages = new List<string>();
        private volatile bool _busy;

        /// <summary>
        /// Reads clients.json in the background; IsBusyInitiating is true until it is read.
        /// </summary>
        public void BeginInit(IOwnerProcess ownerProcess, IEntryPointParameters parameters)
        {
            _ownerProcess = ownerProcess;
            _parameters = parameters;
            _busy = true;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                try
                {
                    var file = Path.Combine(Path.GetDirectoryName(typeof(StandInEntryPoint).Assembly.Location), CLIENTS_FILE);
                    _clients = JsonConvert.DeserializeObject<ClientsFile>(File.ReadAllText(file));
                    ownerProcess.InitProgressFeedback.FeedbackProgress(_clients.Clients.Count + " clients found");
                }
                catch (Exception ex)
                {
                    _failMessages.Add("The clients could not be read: " + ex.Message);
                }
                finally
                {
                    _busy = false;
                }
            });
        }

        public bool IsBusyInitiating()
        {
            return _busy;
        }

        public bool InitSuccess(out IEnumerable<string> failMessages)
        {
            failMessages = _failMessages.ToArray();
            return !_failMessages.Any();
        }

        public bool ClientExists(string clientId)
        {
            return _clients.Clients.Any(x => x.Id.Equals(clientId, StringComparison.OrdinalIgnoreCase));
        }

        public IEnumerable<IClientInfo> GetStartupClients()
        {
            return _clients.Clients.ToArray();
        }

        /// <summary>
        /// Opens the client's window; closing it ends the launcher's process.
        /// </summary>
        public void Start(string clientId, Action startCompleteCallback)
        {
            var client = _clients.Clients.First(x => x.Id.Equals(clientId, StringComparison.OrdinalIgnoreCase));
            var values = _parameters.LaunchingValues;
            var user = _parameters.UserInformation;
            var system = _parameters.UserAccess.System;
            var lines = new[]
            {
                "Client: " + client.Text + " (" + client.Id + ")",
                "User: " + values.Username + " (" + user.FirstName + " " + user.LastName + ")",
                "System: " + system.Text + " (" + system.Key + ")",
                "System user: " + (string.IsNullOrEmpty(values.ImpersonateUserID) ? _parameters.UserAccess.SystemUserID : values.ImpersonateUserID),
                "Permission: " + (values.FullPermission ? "All" : values.DefaultPermission ? "Default" : values.PermissionId),
                "Language: " + values.Language + ", culture " + values.CultureID
            };
            var window = new Form { Text = "QuavoZa " + client.Text, ClientSize = new Size(520, 200), StartPosition = FormStartPosition.CenterScreen, BackColor = Color.White };
            window.Controls.Add(new Label { Dock = DockStyle.Fill, Padding = new Padding(20), Font = new Font("Segoe UI", 11f), Text = string.Join(Environment.NewLine, lines) });
            window.FormClosed += (s, e) => _ownerProcess.Exit();
            window.Show();
            startCompleteCallback();
        }

        public IIntegrationHost LoadServiceHost(string hostId)
        {
            if (!_clients.Hosts.Contains(hostId, StringComparer.OrdinalIgnoreCase))
            {
                throw new ArgumentException("No integration host {" + hostId + "}");
            }
            return new StandInIntegrationHost(hostId, _ownerProcess);
        }

        /// <summary>
        /// Runs the scheme's actions in turn, one each pulse, on a background thread for as long
        /// as the scheme is Active (a Pause waits), tracing each action and its time; at Exit it
        /// ends the launcher's process, as closing the client's window does.
        /// </summary>
        public void ActivateRobot(IRobotScheme scheme)
        {
            new Thread(() =>
            {
                var actions = scheme.GetSimulatorActionSequence();
                var next = 0;
                SimulatorConfiguration.SimulatorStatusEnum status;
                while (actions.Length > 0 && (status = scheme.Status) != SimulatorConfiguration.SimulatorStatusEnum.Exit)
                {
                    if (status == SimulatorConfiguration.SimulatorStatusEnum.Active)
                    {
                        var action = actions[next++ % actions.Length];
                        var watch = Stopwatch.StartNew();
                        scheme.Trace(SimulatorConfiguration.TraceTypeEnum.PulseAction, action.ToString(), "Pulse " + next, watch.Elapsed);
                    }
                    Thread.Sleep(scheme.PulseInterval);
                }
                scheme.Trace(SimulatorConfiguration.TraceTypeEnum.Information, "Exit", "Robot stopped after " + next + " actions");
                _ownerProcess.Exit();
            }) { IsBackground = true, Name = "Robot" }.Start();
        }
    }

    /// <summary>
    /// An integration host that only records its state and reports it as progress.
    /// </summary>
    public class StandInIntegrationHost : IIntegrationHost
    {
        private readonly IOwnerProcess _ownerProcess;

        public StandInIntegrationHost(string hostId, IOwnerProcess ownerProcess)
        {
            HostID = hostId;
            _ownerProcess = ownerProcess;
        }

        public string HostID { get; private set; }

        public string State { get; private set; } = "Loaded";

        private void SetState(string state)
        {
            State = state;
            _ownerProcess.InitProgressFeedback.FeedbackProgress("Integration host " + HostID + ": " + state);
        }

        public void Start() { SetState("Started"); }
        public void Stop() { SetState("Stopped"); }
        public void Exit() { SetState("Exited"); }
    }
}
