/*
 * On Awake, writes a short string to a checksum file under persistent data, then reads it back.
 */
using Beldaria.Files;
using UnityEngine;

namespace ProjectSwing.Tests
{
	public class ChecksumTest : MonoBehaviour
	{
		// Use this for initialization
		void Awake()
		{
			var file = new ChecksumFile(Application.persistentDataPath + "/checksumtest.txt", "CHECKSUM_SECRET_PLACEHOLDER", false);
			file.WriteAllText("test-data");

			var text = file.ReadAllText();
		}
	}
}
