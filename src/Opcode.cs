public enum Opcode : byte
{
    PlayerMessage = (byte)MultiplayerController.Messages.PlayerMove,
    PlayerShot = (byte)MultiplayerController.Messages.PlayerShot,
    PlayerHealth = (byte)MultiplayerController.Messages.HealthSync,
    WeaponReset = (byte)MultiplayerController.Messages.SwitchToInitialWeapon,
    PowerupConsumed = (byte)MultiplayerController.Messages.PowerupConsume
}
