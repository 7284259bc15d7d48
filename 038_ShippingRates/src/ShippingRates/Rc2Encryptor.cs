using System.Security.Cryptography;
using nsoftware.InShip;

namespace ShippingRates {
	/* Provides RC2 encryption and decryption for OpenSSL
	 * PEM objects and SSH Keys in a CBC block cipher mode. */
	internal sealed class Rc2Encryptor {
		/* Applies a cipher to the specified data. */
		public static byte[] Rc2Encrypt(byte[] data, byte[] key, byte[] iv, int keySize) {
			// RC2 is refused in FIPS mode before any key material is used.
			if (IConfigurable.tl) {
				throw new CryptographicException("Symmetric algorithm \"RC2\" is not supported in FIPS compliance mode.");
			}
			ICryptoTransform transform = null;
			SymmetricAlgorithm algorithm = new nsoftware.InShip.Hr();
			((Hr)algorithm).KeySize = keySize;
			// PKCS7 padding makes output a whole number of blocks; full-block input gains one
			// extra block.
			algorithm.Padding = PaddingMode.PKCS7;
			transform = algorithm.CreateEncryptor(key, iv);
			return transform.TransformFinalBlock(data, 0, data.Length);

		}
	}

}
