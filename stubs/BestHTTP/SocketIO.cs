// Stand-in for the BestHTTP socket.io client. A SocketManager opens a real socket.io connection
// through the NuGet package SocketIOClient; what arrives on the package's threads is queued to the
// frame loop, where the game's callbacks run. JSON objects and arrays arrive as Dictionary / List
// subclasses whose ToString() holds hidden string 20489, since the game tests that string to tell
// them from text; numbers arrive as double. A connection that fails raises the Error event.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using UnityEngine;

namespace BestHTTP.SocketIO.Events
{
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes
    {
        Connect,
        Disconnect,
        Error
    }

    public sealed class SocketOptions
    {
        public bool AutoConnect { get; set; } = true;
        public bool Reconnection { get; set; } = true;
    }

    public sealed class Packet
    {
        internal Packet(string eventName)
        {
            EventName = eventName;
        }

        public string EventName { get; private set; }
    }

    public sealed class SocketManager
    {
        readonly SocketIOClient.SocketIO client;

        public SocketManager(Uri uri, SocketOptions options)
        {
            client = new SocketIOClient.SocketIO(uri, new SocketIOClient.SocketIOOptions { Reconnection = options.Reconnection });
            Socket = new Socket(client);
            client.OnConnected += (sender, e) => Socket.Raise("connect");
            client.OnDisconnected += (sender, reason) => Socket.Raise("disconnect", reason);
            // Errors, both from the client and from a failed connect, reach the Error callbacks as
            // a message string in this stub, while BestHTTP hands them an Error object as the
            // first argument.
            client.OnError += (sender, error) => Socket.Raise("error", error);
            client.OnAny((name, response) =>
                Socket.Raise(name, Enumerable.Range(0, response.Count).Select(i => Decode(response.GetValue(i))).ToArray()));
            if (options.AutoConnect)
                Open();
        }

        public Socket Socket { get; private set; }

        public void Open()
        {
            Task.Run(async () =>
            {
                try
                {
                    await client.ConnectAsync();
                }
                catch (Exception e)
                {
                    Socket.Raise("error", e.Message);
                }
            });
        }

        static object Decode(JsonElement value)
        {
            switch (value.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject obj = new JsonObject();
                    foreach (JsonProperty property in value.EnumerateObject())
                        obj[property.Name] = Decode(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    JsonArray array = new JsonArray();
                    array.AddRange(value.EnumerateArray().Select(Decode));
                    return array;
                case JsonValueKind.String:
                    return value.GetString();
                case JsonValueKind.Number:
                    return value.GetDouble();
                case JsonValueKind.True:
                case JsonValueKind.False:
                    return value.GetBoolean();
                default:
                    return null;
            }
        }

        sealed class JsonObject : Dictionary<string, object>
        {
            public override string ToString()
            {
                return ResourceLoader.GetCachedString(20489);
            }
        }

        sealed class JsonArray : List<object>
        {
            public override string ToString()
            {
                return ResourceLoader.GetCachedString(20489);
            }
        }
    }

    public sealed class Socket
    {
        readonly SocketIOClient.SocketIO client;
        readonly Dictionary<string, List<SocketIOCallback>> handlers = new Dictionary<string, List<SocketIOCallback>>();
        Task sending = Task.CompletedTask;

        internal Socket(SocketIOClient.SocketIO client)
        {
            this.client = client;
        }

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(type.ToString().ToLowerInvariant(), callback);
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!handlers.TryGetValue(eventName, out list))
                handlers[eventName] = list = new List<SocketIOCallback>();
            list.Add(callback);
        }

        // Sends in the order of the calls; a message that can't be sent is dropped.
        public Socket Emit(string eventName, params object[] args)
        {
            lock (client)
                sending = sending.ContinueWith(_ => client.EmitAsync(eventName, args)).Unwrap()
                    .ContinueWith(t => Engine.Later(0f, () => Debug.Log("socket: " + t.Exception.GetBaseException().Message)),
                        TaskContinuationOptions.OnlyOnFaulted);
            return this;
        }

        // Hands an event to its callbacks in the frame loop.
        internal void Raise(string eventName, params object[] args)
        {
            Engine.Later(0f, () =>
            {
                List<SocketIOCallback> list;
                if (handlers.TryGetValue(eventName, out list))
                    foreach (SocketIOCallback callback in list.ToList())
                        callback(this, new Packet(eventName), args);
            });
        }
    }
}
