/*
 * Keeps a text file whose last line holds a hash of the trimmed text combined with a secret, and
 * verifies that hash when the file is read. WriteAllText appends a newline and the checksum to the
 * data. ReadAllText takes the last line as the stored checksum and strips it off, then recomputes
 * the hash over the trimmed remainder and throws ChecksumFailedException if the two differ. With
 * useResources set, reads go through Unity Resources and writes go to the Resources folder under
 * Application.dataPath; otherwise both use the path directly.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using UnityEngine;
using Beldaria.Utility;

namespace Beldaria.Files
{
    public class ChecksumFile
    {
        public readonly string path;
        readonly string _secret;
        readonly bool _useResources;
        MD5 _md5;

        public ChecksumFile(string path, string secret, bool useResources = false)
        {
            this.path = path;
            _secret = secret;
            _useResources = useResources;
        }

        public string ReadAllText()
        {
            string fileContents = string.Empty;

            if (_useResources)
            {
                // Resources.Load takes the path under Resources without its extension, so only the
                // extension is dropped here.
                var textAsset = Resources.Load<TextAsset>(Path.ChangeExtension(path, null));
                if (textAsset == null)
                {
                    throw new FileNotFoundException("Could not find file with Resources.Load!");
                }
                fileContents = textAsset.text;
            }
            else
            {
                fileContents = File.ReadAllText(path);
            }

            // For a file "hello\nabc", the split gives ["hello", "abc"], so the stored checksum is
            // "abc".
            var lines = fileContents.Split(new char[] { '\r', '\n' });
            var storedChecksum = lines.Last();
            LogIfPlaying("Read data with stored checksum: " + storedChecksum);
            // Only the checksum characters are removed, so the returned string keeps the separator
            // newline ("hello\n"); trimming is applied just to the hash input, matching the Trim
            // in WriteAllText.
            var dataString = fileContents.Substring(0, fileContents.Length - storedChecksum.Length);
            var trimmedData = dataString.Trim();
            var correctChecksum = CreateChecksum(trimmedData);

            if (storedChecksum != correctChecksum)
            {
                throw new ChecksumFailedException();
            }

            LogIfPlaying("Checksums matched!");
            return dataString;
        }

        public void WriteAllText(string data)
        {
            // Resource writes go under the project's Resources folder, where the read path looks
            // them up by the same path.
            var finalPath = _useResources ? Application.dataPath + "/Resources/" + path : path;
            if (_useResources)
            {
                LogIfPlaying($"Writing data to resources: {path}");
            }
            // Whitespace around the data does not change the checksum; with null data the hash
            // covers only the secret and the file holds just the newline and checksum.
            var checksum = CreateChecksum(data?.Trim());
            File.WriteAllText(finalPath, data + "\n" + checksum);
        }

        private string CreateChecksum(string data)
        {
            // The secret is appended before hashing, so the checksum cannot be reproduced from the
            // data alone.
            return Cryptography.CreateMD5(data + _secret);
        }

        private void LogIfPlaying(string message)
        {
            if (Application.isPlaying)
            {
                Logging.Log.Info(message);
            }
        }
    }
}
