/*
 * Wraps the current room as a singleton created on first use. It exposes the host flag and both
 * names, sends raw byte messages whose first byte is a Messages code, and passes every received
 * message on to OnMessageReceived subscribers. On a non-host device, a ReadyToFight message is
 * answered with GetReadyToFight before subscribers see it.
 */
using Rooms;

public class MultiplayerController : IRoomListener
{
    private static MultiplayerController instance;

    public static MultiplayerController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new MultiplayerController();
            }
            return instance;
        }
    }

    /// <summary>
    /// Byte values follow declaration order, from None as 0 and PlayerMove as 1 up to RoundEnded as
    /// 10, so both peers must share this order.
    /// </summary>
    public enum Messages : byte
    {
        None,
        PlayerMove,
        PlayerShot,
        InGamePowerupSpawn,
        PowerupConsume,
        SwitchToInitialWeapon,
        ReadyToFight,
        GetReadyToFight,
        LogicReadyToFight,
        HealthSync,
        RoundEnded
    }

    public delegate void MessageReceivedDelegate(byte[] data);
    public event MessageReceivedDelegate OnMessageReceived;

    public Opponent Opponent;

    public bool IsHost
    {
        get { return Room.Current.LocalIsHost; }
    }

    public string ParticipantName
    {
        get { return Room.Current.LocalName; }
    }

    public string OpponentName
    {
        get { return Room.Current.RemoteName; }
    }

    public void SendMessage(byte[] data, bool reliable)
    {
        Room.Current.Send(data, reliable);
    }

    public void LeaveRoom()
    {
        Room.Current.Leave();
    }

    void IRoomListener.OnMessageReceived(byte[] data)
    {
        // The length check keeps an empty message from being read for its code byte.
        if (!IsHost && data.Length > 0 && data[0] == (byte)Messages.ReadyToFight)
        {
            // The reply is flagged reliable and goes out before subscribers handle the same
            // message.
            SendMessage(new byte[] { (byte)Messages.GetReadyToFight }, true);
        }
        if (OnMessageReceived != null)
        {
            OnMessageReceived(data);
        }
    }
}
