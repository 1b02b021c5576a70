/*
 * RSA-encrypts a string with the server's public key and returns the ciphertext as Base64. Both
 * methods read the key from publicClassApi.ServerPublicKey, or fall back to the built-in
 * production key when that is null. They Base64-decode the key into UTF-8 XML, load it with
 * FromXmlString, trim the input and encrypt it. Encrypt turns the text into UTF-16 bytes and
 * EncryptV2 into UTF-8 bytes, so the two give ciphertext the server must decode differently. Input
 * for which IsNotNull fails returns null, and any failure surfaces as one generic exception.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace CustomerApp.Utilitys.Extensions
{
    public static class EncryptExtention
    {
        /// <summary>
        /// Base64 text of an RSA public key in XML form, which the methods decode to UTF-8 and pass
        /// to FromXmlString.
        /// </summary>
        private const string PublicKey_Production = "PFJTQUtleVZhbHVlPjxNb2R1bHVzPjIyZk8zaWtEalhWdHNUTmR2dFYrdldNUVRqK3RyYk5UK0xkbzYwUUxURUhoOTA4c0dGWXlVaFBYN0dDaGNIUzFGVjMzVk91aXBsSld4dXU3aFY1dmM3OW5Oc0pGaVVZWm50c3JkRUo5ZkNXRENISFBVaEtUd1FuU2wxVFkyS09tY1MxVG9ZbmtFYVpqa1NYa2VRTy9pUFhxWHZOcTFuNEJVa1I0Rld1RlpEaz08L01vZHVsdXM+PEV4cG9uZW50PkFRQUI8L0V4cG9uZW50PjwvUlNBS2V5VmFsdWU+";
        private const string PublicKey_NonProduction = "PFJTQUtleVZhbHVlPjxNb2R1bHVzPjAyTVUrbWZYOXhyUm1DNGVST3NmOW5ySW93dWRnbXltdE1qTVZHL3JvdUErRnpFNlJpeEZhWVdEUUJXai85M3NMNm9hVWNUSENNMy9PcE4wZnppa3dhUFFGb1dXYlN3YUo5RUEyTjRyS3BBdmR1THdzUCtLRGd0VTlHM3Vmb2FuR2F6alBxN2JtbGZLZmcrMmFEZTB2VmRSK1NCOWx2dDhLSVJIV2VlMURudmozeDdkem8vNG04Vkh1UHZ3cWxhYmpEdjQ4Z1hkQ2x5NXhSRld5YVZ3amc3b0Q2ejdsRlJ0aVIyL3F2aXlvM3RscUdoWkZFcnkrKzIwUHFuNzhadDB2R3cxUE1xK29Zd0ZpTTA2V1k1M1k1dk1iOG44RGVzT3J2R3kwS1NUNFZtbFZIOUQvYVFiSlB4V0pRVU9pSUhhODlkRTZPMWtmbDJGZkhxOG1NQ01LUT09PC9Nb2R1bHVzPjxFeHBvbmVudD5BUUFCPC9FeHBvbmVudD48L1JTQUtleVZhbHVlPg==";
        public static String Encrypt(this String input)
        {
            try
            {
                // The server-supplied key wins whenever it is set; the constant is used only when
                // ServerPublicKey is null.
                String PublicKey = PublicClass.publicClassApi.ServerPublicKey ?? PublicKey_Production;
                if (input.IsNotNull())
                {
                    // Trimming means leading and trailing whitespace never reaches the ciphertext,
                    // so " 1234 " and "1234" encrypt the same plaintext.
                    input = input.Trim();
                    var PublicKeyHex = Convert.FromBase64String(PublicKey);
                    var PublicKeyFull = (System.Text.Encoding.UTF8.GetString(PublicKeyHex));

                    CspParameters cspParams = new CspParameters { ProviderType = 1 };
                    RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider();
                    rsaProvider.FromXmlString(PublicKeyFull);

                    // Encoding.Unicode is UTF-16LE, two bytes per ordinary character: "1234"
                    // becomes 8 bytes.
                    var inputBytes = System.Text.Encoding.Unicode.GetBytes(input);
                    // The false argument selects PKCS#1 v1.5 padding. This padding is random, so
                    // the same input gives different ciphertext on each call, and the input may be
                    // at most the key length in bytes minus 11.
                    var encryptedData = rsaProvider.Encrypt(inputBytes, false);
                    // We must encode the result as a Base64 string or we'll 
                    // have horrible encoding problems.
                    return Convert.ToBase64String(encryptedData);
                }
                else
                {
                    return null;
                }
            }
            catch
            {
                // Bad Base64, bad key XML and over-long input all end here, and callers see only
                // this message.
                throw new Exception("Can't EncryptData");
            }
        }
        /// <summary>
        /// Same steps as Encrypt, but the plaintext is taken as UTF-8 bytes.
        /// </summary>
        public static String EncryptV2(this String input)
        {
            try
            {
                String PublicKey = PublicClass.publicClassApi.ServerPublicKey ?? PublicKey_Production;
                if (input.IsNotNull())
                {
                    input = input.Trim();
                    var PublicKeyHex = Convert.FromBase64String(PublicKey);
                    var PublicKeyFull = (Encoding.UTF8.GetString(PublicKeyHex));

                    // The 2048 size is replaced by whatever key FromXmlString imports next, so the
                    // server key sets the real key length.
                    RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(2048);
                    rsaProvider.FromXmlString(PublicKeyFull);

                    // UTF-8 uses one byte per ASCII character, so "1234" becomes 4 bytes, half of
                    // what Encrypt produces. Longer ASCII inputs therefore fit under the padding
                    // limit here.
                    var inputBytes = Encoding.UTF8.GetBytes(input);
                    var encryptedData = rsaProvider.Encrypt(inputBytes, false);
                    // We must encode the result as a Base64 string or we'll 
                    // have horrible encoding problems.
                    return Convert.ToBase64String(encryptedData);
                }
                else
                {
                    return null;
                }
            }
            catch (Exception e)
            {
                // Every failure is rethrown as this one generic exception, as in Encrypt.
                throw new Exception("Can't EncryptData");
            }
        }
    }
}
