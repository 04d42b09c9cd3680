// Stand-in for the game-server SDK (AgoraGames.Hydra): the credentials of Client.Startup. A device
// id logs in to the account linked to that device (a new account without a username the first
// time); a username and password log in to that account; a recovery code logs in to the account
// that issued it. A device id given with either of the others links the device to that account.
namespace AgoraGames.Hydra
{
	public class HydraAuth
	{
		public HydraAuth(string username, string password)
		{
			Username = username;
			Password = password;
		}

		public static HydraAuth FromDevice(string deviceId)
		{
			return new HydraAuth(null, null) { DeviceId = deviceId };
		}

		public static HydraAuth FromRecoveryCode(string recoveryCode, string deviceId)
		{
			return new HydraAuth(null, null) { RecoveryCode = recoveryCode, DeviceId = deviceId };
		}

		public string Username { get; private set; }
		public string Password { get; private set; }
		public string DeviceId { get; set; }
		public string RecoveryCode { get; private set; }
	}
}
