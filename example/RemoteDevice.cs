/*
 * Plays the far side of a multiplayer match once per frame. It drains Room.ReceiveAtRemote and
 * reacts to three message kinds; then, unless Quiet is set, it sends timed move and shot messages.
 * Every message is a byte array whose first byte is a MultiplayerController.Messages value, the
 * layout Send builds. Incoming health values are remembered per drone so that only changes are
 * printed.
 */
using System;
using Rooms;
using UnityEngine;

/// <summary>
/// The other device of a multiplayer match, played by the host part over the room stand-in: it sends what
/// that device's game would (its answer to ReadyToFight, its drone's moves and shots) and prints what it receives.
/// </summary>
public class RemoteDevice
{
    public readonly Room Room;
    public bool Quiet;

    private readonly Action<string> print;
    private float nextMove;
    /// <summary>
    /// The first shot waits until Time.time reaches 4, while moves start at once.
    /// </summary>
    private float nextShot = 4;
    /// <summary>
    /// Last health seen per drone index; -1 until the first HealthSync, so the first value always
    /// prints.
    /// </summary>
    private readonly int[] healths = { -1, -1 };

    public RemoteDevice(Room room, Action<string> print)
    {
        Room = room;
        this.print = print;
    }

    public void Frame()
    {
        foreach (byte[] message in Room.ReceiveAtRemote())
        {
            var kind = (MultiplayerController.Messages)message[0];
            if (kind == MultiplayerController.Messages.ReadyToFight)
            {
                print("Other device: got ReadyToFight, answering GetReadyToFight");
                Send(MultiplayerController.Messages.GetReadyToFight);
            }
            else if (kind == MultiplayerController.Messages.HealthSync && healths[message[2]] != (message[1] + message[3] * 256) * 2)
            {
                healths[message[2]] = (message[1] + message[3] * 256) * 2;
                print("Other device: health of " + (message[2] == 1 ? "the host's drone " : "its own drone ") + healths[message[2]]);
            }
            else if (kind == MultiplayerController.Messages.RoundEnded)
            {
                // In RoundEnded, byte 1 equal to 0 means this device's drone is down; any other
                // value means the host's drone is down.
                print("Other device: round ended, " + (message[1] == 0 ? "its own drone is down" : "the host's drone is down"));
            }
        }
        if (Quiet)
        {
            return;
        }
        if (Time.time >= nextMove)
        {
            // The height swings 10 ± 6 (4..16) and is sent as one byte scaled over 0..20; y = 10
            // gives (byte)127.5 = 127.
            float y = 10 + 6 * Mathf.Sin(Time.time * 0.4f);
            Send(MultiplayerController.Messages.PlayerMove, (byte)(y / 20 * 255));
            nextMove = Time.time + 0.1f;
        }
        if (Time.time >= nextShot)
        {
            // A shot goes every 1.5 seconds, with one data byte of 0.
            Send(MultiplayerController.Messages.PlayerShot, 0);
            nextShot = Time.time + 1.5f;
        }
    }

    public void Send(MultiplayerController.Messages kind, params byte[] data)
    {
        // Layout: the kind byte, then the data bytes; with no data the message is a single byte.
        var message = new byte[data.Length + 1];
        message[0] = (byte)kind;
        data.CopyTo(message, 1);
        Room.SendFromRemote(message);
    }
}
