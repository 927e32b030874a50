namespace Jalbebex.Gizmo.Security.Crypto;

using System;
using Org.BouncyCastle.Asn1.TeleTrust;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Prng;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;

/// <summary>
/// Elliptic Curve Cryptography helpers.
/// </summary>
public static class Ecc
{
    private const string CurveName = "brainpoolp512r1";

    /// <summary>
    /// Generates an "brainpoolp512r1" ECC key-pair.
    /// </summary>
    /// <returns>
    /// Public and private key.
    /// </returns>
    public static (byte[] publicKey, byte[] privateKey) GenerateKeyPair()
    {
        // The domain parameters are rebuilt from the named curve on every call. Keys from here
        // only work with GetSharedKey on this same curve.
        var curve = TeleTrusTNamedCurves.GetByName(CurveName);
        var domainParams = new ECDomainParameters(
            curve.Curve,
            curve.G,
            curve.N,
            curve.H,
            curve.GetSeed());

        // Backed by the platform's cryptographic random generator.
        var random = new SecureRandom(new CryptoApiRandomGenerator());

        var genParameters = new ECKeyGenerationParameters(domainParams, random);

        var generator = new ECKeyPairGenerator();
        generator.Init(genParameters);

        var keyPair = generator.GenerateKeyPair();
        var publicKeyParams = (ECPublicKeyParameters)keyPair.Public;
        var privateKeyParams = (ECPrivateKeyParameters)keyPair.Private;

        // GetSharedSecret reads this point encoding back with DecodePoint.
        var publicKey = publicKeyParams.Q.GetEncoded();
        // D is written as big-endian two's-complement bytes, which can start with an extra zero
        // sign byte, so the length can vary. GetSharedSecret reads it back with
        // BigInteger(byte[]), which uses the same format.
        var privateKey = privateKeyParams.D.ToByteArray();

        return (publicKey, privateKey);
    }

    /// <summary>
    /// Derives the shared secret using "own" private key and "foreign" public key,
    /// both encoded in their respective byte arrays, and returns the result
    /// as its SHA256 hash.
    /// </summary>
    /// <param name="ownPrivateKey">
    /// Own private key.
    /// </param>
    /// <param name="foreignPublicKey">
    /// "Foreign" public key.
    /// </param>
    /// <returns>
    /// A byte array.
    /// </returns>
    public static byte[] GetSharedKey(byte[] ownPrivateKey, byte[] foreignPublicKey)
    {
        if (ownPrivateKey == null)
        {
            throw new ArgumentNullException(nameof(ownPrivateKey));
        }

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

        // The raw agreement value is passed through Sha.Generate256 rather than returned directly.
        return Sha.Generate256(GetSharedSecret(CurveName, ownPrivateKey, foreignPublicKey));
    }

    private static byte[] GetSharedSecret(string curveName, byte[] ownPrivateKey, byte[] foreignPublicKey)
    {
        var curve = TeleTrusTNamedCurves.GetByName(curveName);
        var parameters = new ECDomainParameters(
            curve.Curve,
            curve.G,
            curve.N,
            curve.H,
            curve.GetSeed());

        // A foreign key that is not a valid point encoding for this curve fails here, before any
        // agreement is computed.
        var pm = new ECPublicKeyParameters(parameters.Curve.DecodePoint(foreignPublicKey), parameters); // Remote public key
        var priv = new ECPrivateKeyParameters(new BigInteger(ownPrivateKey), parameters); // Local private key
        var agreement = AgreementUtilities.GetBasicAgreement("ECDH");
        agreement.Init(priv);
        var result = agreement.CalculateAgreement(pm);

        // These are sign-prefixed bytes with no padding to a fixed width, so the length can differ
        // between key pairs. Both sides still get identical bytes because they compute the same
        // integer.
        return result.ToByteArray();
    }
}
