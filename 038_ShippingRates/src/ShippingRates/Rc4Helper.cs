using System;
using System.Security.Cryptography;

namespace ShippingRates {
	/* Provides RC4 using the SymmetricAlgorithm class. */
	internal sealed class Rc4Helper {
		
		/* Applies a cipher to the specified data. */
		public static byte[] Rc4Transform(byte[] data, byte[] key) {
			// Always throws; RC4 is not available through this path.
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
		
		public static byte[] Rc4Process(byte[] data, byte[] key) {
			throw new Exception("RC4 is not supported unless UseCryptoAPI is true.");
		}
	}

}
