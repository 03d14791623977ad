using System.Security.Cryptography;
using System.Text;

namespace Beldaria.Utility
{
    /// <summary>
    /// Class used in <see cref="UserSave"/> to calculate a hash signature to keep player saves tamper proof
    /// </summary>
    public static class Cryptography
    {
        /// <summary>
        /// Helper function for creating a MD5 hash.
        /// When someone wants to temper with the savedata, they won't be able to properly resign the data because
        /// the proper keys are compiled in into <see cref="UserSave.Save"/>
        /// The method creates a hash straight out of the JsonString -> string based MD5.
        /// Fixated length output, with decent collission rate from the little we have.
        /// </summary>
        /// <param name="input">Json string</param>
        /// <returns>Md5 made out of the JsonString which will be stored, and after loading it's used to verify that the player hasn't edited the data</returns>
        public static string CreateMD5(string input)
        {
            using (var md5 = MD5.Create())
            {
                // ASCII turns every non-ASCII character into '?', so inputs that differ only in
                // such characters hash the same.
                var inputBytes = Encoding.ASCII.GetBytes(input);
                var hashBytes = md5.ComputeHash(inputBytes);

                var sb = new StringBuilder();
                foreach (byte t in hashBytes)
                {
                    // X2 gives two uppercase hex digits per byte, so the 16-byte MD5 becomes a
                    // 32-character string.
                    sb.Append(t.ToString("X2"));
                }
                return sb.ToString();
            }
        }
    }
}
