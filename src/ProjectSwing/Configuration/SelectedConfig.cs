/*
 * Records which BaseConfig subclass is active by storing its full type name in a checksummed text
 * file, and rebuilds that config by reflection. Set writes the name. Get reads it back, resolves
 * the type and creates it through its parameterless constructor. If the file is missing or
 * anything fails on the way, Get logs the problem and falls back to a new ReleaseConfig.
 */
using System;
using System.IO;
using Beldaria.Files;
using Beldaria.Logging;
using UnityEngine;

namespace ProjectSwing.Configuration
{
    public class SelectedConfig
    {
        private const string CHECKSUM_SECRET = "<checksum-secret>";

        private const string FILE_NAME = "selected-config.txt";
        private const string RELATIVE_RESOURCE_PATH = "Resources/selected-config.txt";

        private readonly ChecksumFile _file;

        /// <summary>
        /// With useResources, the file is addressed by its bare name and the last flag is true.
        /// Otherwise a full path is built under Application.dataPath ending in
        /// /Resources/selected-config.txt, and the flag is false.
        /// </summary>
        public SelectedConfig(bool useResources)
        {
            if (useResources)
            {
                _file = new ChecksumFile(FILE_NAME, CHECKSUM_SECRET, true);
            }
            else
            {
                string path = Application.dataPath + "/" + RELATIVE_RESOURCE_PATH;
                _file = new ChecksumFile(path, CHECKSUM_SECRET, false);
            }
        }

        public BaseConfig Get()
        {
            try
            {
                // Line breaks are trimmed from both ends so that a trailing newline in the file
                // does not reach Type.GetType.
                var typeString = _file.ReadAllText().Trim('\n', '\r');
                // With throwOnError set to true, an unknown name raises an exception, and the
                // general catch below turns that into the ReleaseConfig fallback.
                var type = Type.GetType(typeString, true);
                return (BaseConfig) Activator.CreateInstance(type);
            }
            catch (FileNotFoundException)
            {
                Log.Warning("Could not find selected configuration. Will default to ReleaseConfig.");
                return new ReleaseConfig();
            }
            catch (Exception e)
            {
                Log.Error("Problem reading selected configuration. Will default to ReleaseConfig. " + e.Message);
                return new ReleaseConfig();
            }
        }

        public void Set(Type type)
        {
            // FullName carries the namespace but no assembly name, so Type.GetType in Get can
            // resolve it only from the calling assembly or mscorlib.
            _file.WriteAllText(type.FullName);
        }
    }
}
