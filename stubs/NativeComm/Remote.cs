// Stand-in for the native phone-remote library (nlib / NativeComm): the TV's RemoteHost and the phone's RemoteClient over TCP, with UDP discovery.
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using nlib;
using NativeComm.callback;
using NativeComm.core;

namespace NativeComm.remote {
    public class RemoteHost {
        readonly Dictionary<byte, Socket> clients = new Dictionary<byte, Socket>();
        byte nextId = 1;

        public RemoteHost(CustomDiscoveryServiceInfo info, IRemoteHostListener listener) {
            info.address = NativeCommSettings.Address;
            info.port = NativeCommSettings.Port;
            IPAddress address = IPAddress.Parse(info.address);
            Socket tcp = Core.Track(new Socket(SocketType.Stream, ProtocolType.Tcp));
            tcp.Bind(new IPEndPoint(address, info.port));
            tcp.Listen(8);
            UdpClient udp = Core.Track(new UdpClient(new IPEndPoint(address, NativeCommSettings.DiscoveryPort)));
            byte[] answer = Encoding.UTF8.GetBytes(Wire.Answer(info));
            Core.Start(() => {
                while (true) {
                    IPEndPoint from = null;
                    if (Encoding.UTF8.GetString(udp.Receive(ref from)) == Wire.Discover) udp.Send(answer, answer.Length, from);
                }
            });
            Core.Start(() => {
                while (true) {
                    Socket c = Core.Track(tcp.Accept());
                    c.NoDelay = true;
                    byte id;
                    lock (clients) clients[id = nextId++] = c;
                    Core.Post(() => listener.onClientConnected(id));
                    Core.Read(c, (line, time) => {
                        int touchId = int.Parse(line.Substring(line.IndexOf(' ') + 1));
                        if (line.StartsWith(Wire.Down)) Core.Post(() => listener.onTouchDown(id, touchId, time));
                        else Core.Post(() => listener.onTouchUp(id, touchId, time));
                    }, () => {
                        lock (clients) clients.Remove(id);
                        Core.Post(() => listener.onClientDisconnected(id));
                    });
                }
            });
        }

        Socket Client(int id) {
            Socket c;
            lock (clients) clients.TryGetValue((byte)id, out c);
            return c;
        }

        public void sendStringData(byte clientId, string data) {
            Socket c = Client(clientId);
            if (c != null) Core.Send(c, Wire.Data + data);
        }

        // The connection's reader then reports onClientDisconnected.
        public void disconnectClient(int clientId) {
            Socket c = Client(clientId);
            if (c != null) c.Dispose();
        }

        public void disconnectAllClients() {
            lock (clients) foreach (Socket c in clients.Values) c.Dispose();
        }
    }

    public class RemoteClient {
        readonly IRemoteClientListener listener;
        Socket tcp;

        public RemoteClient(IRemoteClientListener listener) {
            this.listener = listener;
        }

        // One query; the answers of the next 300 ms are reported (maybe none).
        public void discover() {
            UdpClient udp = Core.Track(new UdpClient(NativeCommSettings.Address, NativeCommSettings.DiscoveryPort));
            Core.Start(() => {
                List<CustomDiscoveryServiceInfo> hosts = new List<CustomDiscoveryServiceInfo>();
                byte[] query = Encoding.UTF8.GetBytes(Wire.Discover);
                udp.Send(query, query.Length);
                try {
                    udp.Client.ReceiveTimeout = 300;
                    for (IPEndPoint from = null; ; ) hosts.Add(Wire.Parse(Encoding.UTF8.GetString(udp.Receive(ref from))));
                } catch (SocketException) { }
                Core.Close(udp);
                Core.Post(() => listener.onHostsDiscovered(hosts));
            });
        }

        public void connect(CustomDiscoveryServiceInfo info) {
            Socket c = Core.Track(new Socket(SocketType.Stream, ProtocolType.Tcp) { NoDelay = true });
            try {
                c.Connect(info.address, info.port);
            } catch (SocketException) {
                Core.Close(c);
                Core.Post(listener.onDisconnected);
                return;
            }
            tcp = c;
            Core.Read(c, (line, time) => {
                string data = line.Substring(Wire.Data.Length);
                Core.Post(() => listener.onStringData(data));
            }, () => {
                // Still current: the host or the network ended it, not our disconnect().
                if (Interlocked.CompareExchange(ref tcp, null, c) == c) Core.Post(listener.onDisconnected);
            });
        }

        public void sendTouchDownEvent(int touchId) { Send(Wire.Down + touchId); }
        public void sendTouchUpEvent(int touchId) { Send(Wire.Up + touchId); }

        void Send(string line) {
            Socket c = tcp;
            if (c != null) Core.Send(c, line);
        }

        public void disconnect() {
            Socket c = Interlocked.Exchange(ref tcp, null);
            if (c != null) c.Dispose();
        }
    }
}
