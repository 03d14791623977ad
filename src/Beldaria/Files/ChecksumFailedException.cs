/*
 * Thrown by ChecksumFile.ReadAllText when the stored checksum does not match the data.
 */
using System;
namespace Beldaria.Files
{
    public class ChecksumFailedException : Exception
    {
    }
}
