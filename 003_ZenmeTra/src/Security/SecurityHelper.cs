/*
 * Holds the application's current security behaviour and the crypto mode that files use by
 * default. PathDefinitions reads both to decide whether a data file carries the ".enc" suffix.
 */
namespace ZenmeTra.Security
{
	public static class SecurityHelper
	{
		public static SecurityBehaviour CurrentBehaviour { get; set; } = SecurityBehaviour.NONE;

		public static CryptoMode DefaultCryptoMode { get; set; } = CryptoMode.NONE;
	}
}
