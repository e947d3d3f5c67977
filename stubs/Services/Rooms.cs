// Stand-in for the real-time room service (a game's server, not rebuilt): a room of two participants on
// this machine. What this device sends is kept for the other device; what the other device sends reaches
// this device's listener; leaving closes the room.
using System;
using System.Collections.Generic;

namespace Rooms
{
    public interface IRoomListener
    {
        void OnMessageReceived(byte[] data);
    }

    public class Room
    {
        public static Room Current { get; private set; }

        public readonly string LocalName;
        public readonly string RemoteName;
        public readonly bool LocalIsHost;
        public bool IsOpen { get; private set; } = true;

        private readonly IRoomListener listener;
        private readonly Queue<byte[]> toRemote = new Queue<byte[]>();

        private Room(string localName, string remoteName, bool localIsHost, IRoomListener listener)
        {
            LocalName = localName;
            RemoteName = remoteName;
            LocalIsHost = localIsHost;
            this.listener = listener;
        }

        /// <summary>Opens a room between this device and another; the listener hears the other device.</summary>
        public static Room Open(string localName, string remoteName, bool localIsHost, IRoomListener listener)
        {
            Current = new Room(localName, remoteName, localIsHost, listener);
            return Current;
        }

        /// <summary>This device sends to the other.</summary>
        public void Send(byte[] data, bool reliable)
        {
            if (IsOpen)
            {
                toRemote.Enqueue((byte[])data.Clone());
            }
        }

        /// <summary>The other device takes what this device has sent it so far.</summary>
        public List<byte[]> ReceiveAtRemote()
        {
            var received = new List<byte[]>(toRemote);
            toRemote.Clear();
            return received;
        }

        /// <summary>The other device sends to this one.</summary>
        public void SendFromRemote(byte[] data)
        {
            if (IsOpen)
            {
                listener.OnMessageReceived((byte[])data.Clone());
            }
        }

        public void Leave()
        {
            IsOpen = false;
        }
    }
}
