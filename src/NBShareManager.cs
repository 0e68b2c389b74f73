using UnityEngine;
using System.IO;
using Device;

/// <summary>
/// Shares a picture with a text: the texture is written as a PNG under
/// Application.persistentDataPath and handed, with the text, to the device's share sheet.
/// </summary>
public class NBShareManager {
	public static void Share(string text, Texture2D tex) {
		string path = Path.Combine(Application.persistentDataPath, "share.png");
		File.WriteAllBytes(path, tex.EncodeToPNG());
		ShareSheet.Share(text, path);
	}
}
