/*
 * Encrypts UTF-8 text with AES under a Base64-encoded key and returns the ciphertext as uppercase
 * hex, which ToHexString produces.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Linq;
namespace GalraLin.Common {
  public class NZAES256  {
    public static string Encrypt(string clearText, string key) {
      var provider = new RijndaelManaged();
      provider.KeySize = 256;
      provider.BlockSize = 128;
      // ECB with PKCS7 padding: a 5-byte input becomes one 16-byte block, and a 16-byte input
      // becomes 32 bytes because a full padding block is added.
      provider.Mode = CipherMode.ECB;
      provider.Padding = PaddingMode.PKCS7;
      // The decoded key bytes become the AES key; 32 bytes matches the 256-bit KeySize set above.
      provider.Key = Convert.FromBase64String(key);
      provider.IV = new byte[16];
      var encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
      byte[] cypherArray = null;
      using (var outStream = new MemoryStream()) {
        using (var writer = new CryptoStream(outStream, encryptor, CryptoStreamMode.Write)) {
          var clearData = Encoding.UTF8.GetBytes(clearText);
          writer.Write(clearData, 0, clearData.Length);
        }
        // ToArray runs only after the CryptoStream is disposed, because disposing it writes the
        // final padded block.
        cypherArray = outStream.ToArray();
      }
      string encoded = NZAES256.ToHexString(cypherArray);
      return encoded;
    }




    static byte[] FromHexString(string hexString) {
      // Each byte takes two hex digits; with an odd-length string the last character is dropped.
      var bytes = new byte[hexString.Length / 2];
      for (var i = 0; i < bytes.Length; i++) {
        bytes[i] = Convert.ToByte(hexString.Substring(i * 2, 2), 16);
      }
      return bytes;
    }

    static string ToHexString(byte[] byteArray) {
      var sBuilder = new StringBuilder(byteArray.Length * 2);
      foreach (byte b in byteArray)
        sBuilder.AppendFormat("{0:x2}", b);

      // "{0:x2}" yields lowercase pairs such as "af", and ToUpper turns the whole string into
      // "AF".
      return sBuilder.ToString().ToUpper();
    }

  }
}
