// Stand-in for Plugin.BLE's CrossBluetoothLE and the phone's Bluetooth adapter (Plugin.BLE is not
// served). The radio is on unless ZALVIREN_BLUETOOTH=off; a scan finds the simulated fixtures
// listed in BLE/fixtures.json next to the program (ZALVIREN_FIXTURES names another file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Plugin.BLE.Abstractions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace Plugin.BLE
{
    public static class CrossBluetoothLE
    {
        static readonly Lazy<IBluetoothLE> implementation = new Lazy<IBluetoothLE>(() => new SimulatedBluetoothLE());

        public static IBluetoothLE Current => implementation.Value;
    }

    class SimulatedBluetoothLE : IBluetoothLE
    {
        public SimulatedBluetoothLE()
        {
            State = Environment.GetEnvironmentVariable("ZALVIREN_BLUETOOTH") == "off" ? BluetoothState.Off : BluetoothState.On;
            Adapter = new SimulatedAdapter(this);
        }

        // The setting is read once at start, so the state never changes while the program runs.
        public event EventHandler<BluetoothStateChangedArgs> StateChanged;

        public BluetoothState State { get; }

        public bool IsOn => State == BluetoothState.On;

        public IAdapter Adapter { get; }
    }

    class SimulatedAdapter : IAdapter
    {
        readonly SimulatedBluetoothLE ble;
        readonly List<IDevice> connected = new List<IDevice>();
        List<SimulatedFixture> fixtures;
        CancellationTokenSource scanStop;

        public SimulatedAdapter(SimulatedBluetoothLE ble)
        {
            this.ble = ble;
        }

        public event EventHandler<DeviceEventArgs> DeviceDiscovered;

        // Fixtures stay in range, so no connection is ever lost.
        public event EventHandler<DeviceErrorEventArgs> DeviceConnectionLost;

        public int ScanTimeout { get; set; } = 10000;

        public bool IsScanning { get; private set; }

        public IReadOnlyList<IDevice> ConnectedDevices
        {
            get { lock (connected) return connected.ToList(); }
        }

        /// <summary>
        /// Each fixture answers the scan once, a little after the one before it; the scan ends after
        /// ScanTimeout or when stopped.
        /// </summary>
        public async Task StartScanningForDevicesAsync()
        {
            if (!ble.IsOn)
                return;

            scanStop = new CancellationTokenSource();
            var token = scanStop.Token;
            IsScanning = true;
            try
            {
                foreach (var fixture in loadFixtures())
                {
                    await Task.Delay(200, token);
                    DeviceDiscovered?.Invoke(this, new DeviceEventArgs { Device = fixture });
                }
                await Task.Delay(ScanTimeout, token);
            }
            catch (TaskCanceledException)
            {
            }
            finally
            {
                IsScanning = false;
            }
        }

        public Task StopScanningForDevicesAsync()
        {
            scanStop?.Cancel();
            return Task.CompletedTask;
        }

        public async Task ConnectToDeviceAsync(IDevice device)
        {
            await Task.Delay(100);
            ((SimulatedFixture)device).OnConnected();
            lock (connected) connected.Add(device);
        }

        public Task DisconnectDeviceAsync(IDevice device)
        {
            lock (connected) connected.Remove(device);
            ((SimulatedFixture)device).OnDisconnected();
            return Task.CompletedTask;
        }

        List<SimulatedFixture> loadFixtures()
        {
            if (fixtures == null)
            {
                string path = Environment.GetEnvironmentVariable("ZALVIREN_FIXTURES");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(AppContext.BaseDirectory, "BLE", "fixtures.json");
                fixtures = JObject.Parse(File.ReadAllText(path))["fixtures"].Select(f => new SimulatedFixture((JObject)f)).ToList();
            }
            return fixtures;
        }
    }
}
