// Stand-in for the native phone-remote library (nlib / NativeComm): settings, callbacks, wire format, main-thread queue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using NativeComm.callback;

namespace nlib {
    public class GCore {
        static readonly GCore instance = new GCore();

        public static GCore get() { return instance; }

        public void initCore(InitCoreCallback callback) {
            NativeComm.core.Core.Post(callback.Invoke);
        }
    }

    public class CustomDiscoveryServiceInfo {
        public string gameId;
        public string name;
        public string address;
        public int port;
    }
}

namespace NativeComm {
    // Read at use time, so tests and two copies of the example can choose them.
    public static class NativeCommSettings {
        public static string Address { get { return Env("NATIVECOMM_ADDRESS", "127.0.0.1"); } }
        public static int Port { get { return int.Parse(Env("NATIVECOMM_PORT", "47800")); } }
        public static int DiscoveryPort { get { return int.Parse(Env("NATIVECOMM_DISCOVERY_PORT", "47801")); } }

        static string Env(string name, string value) {
            return Environment.GetEnvironmentVariable(name) ?? value;
        }
    }
}

namespace NativeComm.callback {
    public delegate void InitCoreCallback();

    public interface IRemoteHostListener {
        void onClientConnected(byte clientId);
        void onClientDisconnected(byte clientId);
        void onTouchDown(byte clientId, int touchId, DateTime eventTime);
        void onTouchUp(byte clientId, int touchId, DateTime eventTime);
    }

    public interface IRemoteClientListener {
        void onHostsDiscovered(List<nlib.CustomDiscoveryServiceInfo> hosts);
        void onStringData(string data);
        void onDisconnected();
    }
}

namespace NativeComm.core {
    // A line per message. TCP: "DOWN <touchId>", "UP <touchId>" to the host, "DATA <text>" to the client.
    // UDP: "DISCOVER", answered by "HOST\t<gameId>\t<name>\t<address>\t<port>".
    public static class Wire {
        public const string Discover = "DISCOVER", Down = "DOWN ", Up = "UP ", Data = "DATA ";

        public static string Answer(nlib.CustomDiscoveryServiceInfo i) {
            return string.Join("\t", "HOST", i.gameId, i.name, i.address, i.port.ToString());
        }

        public static nlib.CustomDiscoveryServiceInfo Parse(string answer) {
            string[] f = answer.Split('\t');
            return new nlib.CustomDiscoveryServiceInfo { gameId = f[1], name = f[2], address = f[3], port = int.Parse(f[4]) };
        }
    }

    // Network threads post listener calls, run on the main thread at EngineHost.EarlyUpdate.
    // EngineHost.Cleared closes every socket, waits for the threads and drops the queue.
    internal static class Core {
        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<IDisposable> sockets = new List<IDisposable>();
        static readonly List<Thread> threads = new List<Thread>();
        static bool hooked;

        static void Hook() {
            if (hooked) return;
            hooked = true;
            EngineHost.EarlyUpdate += Drain;
            EngineHost.Cleared += Clear;
        }

        public static void Post(Action a) {
            lock (gate) { Hook(); queue.Enqueue(a); }
        }

        public static T Track<T>(T socket) where T : IDisposable {
            lock (gate) { Hook(); sockets.Add(socket); }
            return socket;
        }

        public static void Close(IDisposable socket) {
            lock (gate) sockets.Remove(socket);
            socket.Dispose();
        }

        // A background thread; closing its socket ends it through an exception.
        public static void Start(ThreadStart body) {
            Thread t = new Thread(() => { try { body(); } catch (Exception) { } }) { IsBackground = true };
            lock (gate) { threads.RemoveAll(x => !x.IsAlive); threads.Add(t); }
            t.Start();
        }

        // Reads lines (with their arrival time) until the connection ends, then closes it and calls end.
        public static void Read(Socket s, Action<string, DateTime> line, Action end) {
            Start(() => {
                try {
                    StreamReader r = new StreamReader(new NetworkStream(s));
                    for (string l; (l = r.ReadLine()) != null; ) line(l, DateTime.Now);
                } finally {
                    Close(s);
                    end();
                }
            });
        }

        public static void Send(Socket s, string line) {
            try { s.Send(Encoding.UTF8.GetBytes(line + "\n")); } catch (Exception) { } // its reader reports the end
        }

        static void Drain() {
            Action[] run;
            lock (gate) { run = queue.ToArray(); queue.Clear(); }
            foreach (Action a in run)
                try { a(); } catch (Exception e) { Debug.LogError(e); } // as Unity logs a script's exception
        }

        static void Clear() {
            IDisposable[] s;
            Thread[] t;
            lock (gate) {
                s = sockets.ToArray();
                t = threads.ToArray();
                sockets.Clear();
                threads.Clear();
                hooked = false;
                EngineHost.EarlyUpdate -= Drain;
                EngineHost.Cleared -= Clear;
            }
            foreach (IDisposable x in s) x.Dispose();
            foreach (Thread x in t) x.Join(1000);
            lock (gate) queue.Clear();
        }
    }
}
