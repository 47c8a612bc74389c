/*
 * Security behaviour and crypto mode options; NONE is -1, so the rest count from 0.
 */
namespace ZenmeTra.Security
{
	public enum SecurityBehaviour
	{
		NONE = -1,

		DECRYPT_ON_THE_FLY,

		DECRYPT_AFTER_DOWNLOAD,

		AZURE_RMS,

		ALL_IS_ENCRYPTED_ALWAYS
	}

	public enum CryptoMode
	{
		NONE = -1,

		APPCMS,

		ASSETSCRAMBLER,

		RMS,

		NEVER
	}
}
