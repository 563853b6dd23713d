/*
 * Tests for utility code under the Home scene: signed packets and key encryption in Security, a
 * CRC-32 with running per-block values, a scanner that reads a code picture named by an
 * environment variable, aspect scaling by three scale handlers, and avatar icon lookup. Each test
 * builds its own inputs and writes any files it needs into dataDir. The scanner test sets a
 * process-wide variable and clears it in a finally block, so later tests never find a picture to
 * scan.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Jalvavel;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;
using ZXing;
using ZXing.Common;
using ZXing.QrCode;

namespace Tordatia.Tests
{
	public class UtilityTests : EngineTest
	{
		public UtilityTests() : base("Home") {}

		[Fact]
		public void Job14_Security_EncodeAndEncryptRoundTrip_TamperedPacketDecodesEmpty()
		{
			string text = "<config><elog level=\"2\"/></config>";
			string packet = Security.Encode(text, Security.ConfigSalt);
			Assert.True(Security.IsEncoded(packet));
			Assert.False(Security.IsEncoded(text));
			Assert.Equal(text, Security.Decode(packet, Security.ConfigSalt, false));
			// plain text that is not a packet comes back from Decode unchanged.
			Assert.Equal(text, Security.Decode(text, Security.ConfigSalt, false));

			// the packet keeps the text readable, so editing it in place must break its check.
			string tampered = packet.Replace("level=\"2\"", "level=\"5\"");
			Assert.Equal("", Security.Decode(tampered, Security.ConfigSalt, false));
			Assert.Equal("", Security.Decode(packet, "other salt", false));
			// with true as the third argument the check is skipped and the altered text is
			// returned.
			Assert.Equal(text.Replace("2", "5"), Security.Decode(tampered, Security.ConfigSalt, true));

			string secret = Security.Encrypt("Tordatia player 42", "Key8Byte");
			Assert.NotEqual("Tordatia player 42", secret);
			Assert.Equal("Tordatia player 42", Security.Decrypt(secret, "Key8Byte"));
			// a failure reaches the caller, not an empty or partial text
			Assert.ThrowsAny<Exception>(() => Security.Encrypt("Tordatia player 42", "Key7Byt"));
			Assert.ThrowsAny<Exception>(() => Security.Decrypt(secret, "OtherKey"));
		}

		[Fact]
		public void Job15_Crc_StandardCrc32_SameFromDataAndFile_WithRunningBlockCrcs()
		{
			CalculateCRC crc = new CalculateCRC();
			crc.Init();
			uint[] blocks;
			// nine bytes in blocks of 4 make three blocks ("1234", "5678", "9"); the result is the
			// standard CRC-32 check value for "123456789".
			Assert.Equal(0xCBF43926u, crc.calculateCRCFromData(Encoding.ASCII.GetBytes("123456789"), 4, 3, out blocks));
			// each block value is a running CRC, so finalCRC of it gives the CRC of everything up
			// to that block's end.
			Assert.Equal(0x9BE3E0A3u, crc.finalCRC(blocks[0]));	// "1234"
			Assert.Equal(0xCBF43926u, crc.finalCRC(blocks[2]));

			// files over several read buffers (512 blocks each), ending on a block boundary or not
			string path = Path.Combine(dataDir, "data.bin");
			Directory.CreateDirectory(dataDir);
			foreach (int size in new[] { 4096, 5001 })
			{
				byte[] data = Enumerable.Range(0, size).Select(i => (byte)(i * 7 % 251)).ToArray();
				File.WriteAllBytes(path, data);
				// rounds up: 4096 bytes give 1024 full blocks, two whole buffers; 5001 bytes give
				// 1251 blocks, the last holding one byte, spread over three buffers.
				uint numBlocks = (uint)(size + 3) / 4;
				uint[] dataBlocks, fileBlocks;
				uint fromData = crc.calculateCRCFromData(data, 4, numBlocks, out dataBlocks);
				using (FileStream file = File.OpenRead(path))
					Assert.Equal(fromData, crc.calculateCRCFromFile(file, 4, numBlocks, out fileBlocks));
				// the file path must give the same running values as the in-memory path, not only
				// the same final CRC.
				Assert.Equal(dataBlocks, fileBlocks);
			}
		}

		[Fact]
		public void Job16_CodeScanning_ScanGivesCodeText_NullWhenClosedOrReplaced()
		{
			BitMatrix matrix = new QRCodeWriter().encode("TORDATIA-42", BarcodeFormat.QR_CODE, 200, 200);
			// one grey byte per pixel, row by row: set modules black (0), the rest white (255).
			byte[] pixels = new byte[200 * 200];
			for (int y = 0; y < 200; y++)
				for (int x = 0; x < 200; x++)
					pixels[y * 200 + x] = matrix[x, y] ? (byte)0 : (byte)255;
			Directory.CreateDirectory(dataDir);
			string picture = Path.Combine(dataDir, "code.png");
			using (FileStream stream = File.Create(picture))
				new ImageWriter().WritePng(pixels, 200, 200, ColorComponents.Grey, stream);

			// the singleton must exist before Scanner.Instance is used.
			MonoSingleton<Scanner>.InitSingleton();
			List<string> results = new List<string>();
			try
			{
				// no picture: the scanner closes
				Environment.SetEnvironmentVariable("TORDATIA_SCAN_IMAGE", null);
				Scanner.Instance.Scan(data => results.Add("closed:" + data));
				Host.Frames(2);
				// a null result prints as nothing after the prefix.
				Assert.Equal(new[] { "closed:" }, results);

				// a new scan replaces the waiting one, which gets null; the new one gets the code's text
				Environment.SetEnvironmentVariable("TORDATIA_SCAN_IMAGE", picture);
				Scanner.Instance.Scan(data => results.Add("first:" + data));
				Scanner.Instance.Scan(data => results.Add("second:" + data));
				// the replaced scan is answered at once, before any frame runs.
				Assert.Equal("first:", results.Last());
				Host.Frames(2);
				Assert.Equal(new[] { "closed:", "first:", "second:TORDATIA-42" }, results);
			}
			finally
			{
				Environment.SetEnvironmentVariable("TORDATIA_SCAN_IMAGE", null);
			}
		}

		[Fact]
		public void Job18_FitToScreen_ScaledByAspectAgainstReference()
		{
			Host.SetScreen(2048, 1152);	// 16:9 against the 4:3 reference: 4/3 wider
			GameObject home = Make("HomeBackground", null, typeof(ScaleHandler));
			GameObject luck = Make("LuckBoard", null, typeof(Luck.ScaleHandler));
			GameObject draw = Make("DrawCanvas", null, typeof(Draw.ScreenResolutionController));
			Set(luck.GetComponent<Luck.ScaleHandler>(), "evenScale", true);
			foreach (GameObject go in new[] { home, luck, draw })
				go.transform.localScale = new Vector3(3, 2, 5);
			Host.Frame();

			// x grows by 4/3 (3 to 4), y stays 2 and z is set to 1.
			Assert.Equal(new Vector3(4, 2, 1), home.transform.localScale);
			// with evenScale y grows by 4/3 too: 2 × 4/3 = 8/3.
			Assert.Equal(new Vector3(4, 8f / 3f, 1), luck.transform.localScale);
			Assert.Equal(new Vector3(4, 2, 1), draw.transform.localScale);
		}

		[Fact]
		public void Job19_AvatarIcons_FindByIdOrDefault_ChildAndAdultLists()
		{
			UserAvatarIcons.Icon boy = new UserAvatarIcons.Icon { ID = "boy", IsChild = true };
			UserAvatarIcons.Icon girl = new UserAvatarIcons.Icon { ID = "girl", IsChild = true };
			UserAvatarIcons.Icon dad = new UserAvatarIcons.Icon { ID = "dad", IsChild = false };
			UserAvatarIcons.Icon fallback = new UserAvatarIcons.Icon { ID = "default" };
			GameObject go = new GameObject("Icons");
			// inactive, so the fields are set before Awake runs and the component becomes Inst.
			go.SetActive(false);
			UserAvatarIcons icons = go.AddComponent<UserAvatarIcons>();
			Set(icons, "icons", new[] { boy, girl, dad });
			Set(icons, "Default", fallback);
			go.SetActive(true);

			Assert.Same(icons, UserAvatarIcons.Inst);
			Assert.Equal("girl", icons.Find("girl").ID);
			// an unknown id gives Default, not null.
			Assert.Equal("default", icons.Find("ghost").ID);
			Assert.Equal(new[] { "boy", "girl", "dad" }, icons.AllIcons.Select(i => i.ID));
			Assert.Equal(new[] { "boy", "girl" }, icons.ChildIcons.Select(i => i.ID));
			Assert.Equal(new[] { "dad" }, icons.AdultIcons.Select(i => i.ID));
		}
	}
}
