/*
 * Performs elliptic-curve Diffie-Hellman over the brainpoolp512r1 curve. GenerateKeyPair returns
 * an encoded public point and a private scalar as bytes; GetSharedKey combines one's own private
 * key with the other party's public key through GetSharedSecret and hashes the result with SHA-256
 * into a 32-byte key, the length Aes.Encrypt and Aes.Decrypt require. Each method rebuilds the
 * domain parameters from the same curve name, so generation and agreement use one curve.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Asn1.X9;
using System;


namespace Jalbebex.Ttg.Warden.Tomorrowland
{

	public static class Ecc
	{
		/// <summary>
		/// Key generation and agreement both read this name; keys made on one curve do not decode
		/// on another.
		/// </summary>
		const string CurveName = "brainpoolp512r1";

		/// <summary>
		/// Generates a pair of keys.
		/// </summary>
		/// <returns>Ecc keypair (public key/private key)</returns>
		public static (byte[] publicKey, byte[] privateKey) GenerateKeyPair()
		{
			X9ECParameters curveInfo = TeleTrusTNamedCurves.GetByName(CurveName);
			ECDomainParameters domainParameters = new ECDomainParameters(curveInfo.Curve, curveInfo.G, curveInfo.N, curveInfo.H, curveInfo.GetSeed());
			
			// Keys are drawn from a SecureRandom backed by the system cryptographic generator.
			var secureRandom = new SecureRandom(new CryptoApiRandomGenerator());
			var keyGenerationParameters = new ECKeyGenerationParameters(domainParameters, secureRandom);
			var keyPairGenerator = new ECKeyPairGenerator();
			keyPairGenerator.Init(keyGenerationParameters);
			AsymmetricCipherKeyPair asymmetricCipherKeyPair = keyPairGenerator.GenerateKeyPair();

			var publicKeyParameters = (ECPublicKeyParameters)asymmetricCipherKeyPair.Public;
			var privateKeyParameters = (ECPrivateKeyParameters)asymmetricCipherKeyPair.Private;

			byte[] publicKey = publicKeyParameters.Q.GetEncoded();
			// The private scalar is written as a signed big-endian BigInteger, whose length can
			// vary; GetSharedSecret reads it back with the matching BigInteger constructor.
			byte[] privateKey = privateKeyParameters.D.ToByteArray();

			return (publicKey, privateKey);
		}

		/// <summary>
		/// Returns the shared secret.
		/// </summary>
		/// <param name="ownPrivateKey">The own private Ecc key</param>
		/// <param name="foreignPublicKey">The foreign public Ecc key</param>
		/// <returns>Shared secret</returns>
		public static byte[] GetSharedKey(byte[] ownPrivateKey, byte[] foreignPublicKey)
		{
			if (ownPrivateKey == null)
			{
				throw new ArgumentNullException(nameof(ownPrivateKey));
			}
			// Only null and empty keys are rejected here; malformed bytes fail later during point
			// decoding or agreement.
			if (ownPrivateKey.Length == 0)
			{
				throw new ArgumentException(nameof(ownPrivateKey));
			}
			if (foreignPublicKey == null)
			{
				throw new ArgumentNullException(nameof(foreignPublicKey));
			}
			if (foreignPublicKey.Length == 0)
			{
				throw new ArgumentException(nameof(foreignPublicKey));
			}

			byte[] sharedSecret = GetSharedSecret(CurveName, ownPrivateKey, foreignPublicKey);
			// The raw secret's length varies with leading zeros and sign bytes; SHA-256 turns it
			// into a fixed 32-byte key.
			byte[] sharedKey = Sha.Generate256(sharedSecret);

			return sharedKey;
		}

		static byte[] GetSharedSecret(string curveName, byte[] ownPrivateKey, byte[] foreignPublicKey)
		{
			X9ECParameters curveInfo = TeleTrusTNamedCurves.GetByName(curveName);
			ECDomainParameters domainParameters = new ECDomainParameters(curveInfo.Curve, curveInfo.G, curveInfo.N, curveInfo.H, curveInfo.GetSeed());

			// DecodePoint parses the foreign key in the point encoding that GenerateKeyPair
			// produced with GetEncoded.
			ECPublicKeyParameters publicKeyParameters = new ECPublicKeyParameters(domainParameters.Curve.DecodePoint(foreignPublicKey), domainParameters);
			ECPrivateKeyParameters privateKeyParameters = new ECPrivateKeyParameters(new BigInteger(ownPrivateKey), domainParameters);

			IBasicAgreement basicAgreement = AgreementUtilities.GetBasicAgreement("ECDH");
			basicAgreement.Init(privateKeyParameters);
			// The ECDH agreement returns the x coordinate of the shared point, the same value for
			// both parties.
			byte[] sharedSecret = basicAgreement.CalculateAgreement(publicKeyParameters).ToByteArray();

			return sharedSecret;
		}
	}
	
}
