// Stands in for the JPGEncoder script plugin: the texture's pixels are handed to the served
// JPEG encoder package StbImageWriteSharp.
using System;
using System.IO;
using StbImageWriteSharp;
using UnityEngine;

public class JPGEncoder {
	readonly Texture2D texture;
	readonly int quality;
	byte[] bytes;

	public JPGEncoder(Texture2D texture, float quality) {
		this.texture = texture;
		this.quality = Math.Max(1, Math.Min(100, (int)Math.Round(quality)));
	}

	// GetPixels gives rows from the bottom; JPEG wants the top row first.
	public void doEncoding() {
		int w = texture.width, h = texture.height;
		Color[] pixels = texture.GetPixels();
		var rgb = new byte[w * h * 3];
		int i = 0;
		for (int y = h - 1; y >= 0; y--)
			for (int x = 0; x < w; x++) {
				Color c = pixels[y * w + x];
				rgb[i++] = ToByte(c.r);
				rgb[i++] = ToByte(c.g);
				rgb[i++] = ToByte(c.b);
			}
		using (var stream = new MemoryStream()) {
			new ImageWriter().WriteJpg(rgb, w, h, ColorComponents.RedGreenBlue, stream, quality);
			bytes = stream.ToArray();
		}
	}

	// The encoded JPEG, or null before doEncoding.
	public byte[] GetBytes() {
		return bytes;
	}

	static byte ToByte(float v) {
		return (byte)Math.Round(Math.Max(0f, Math.Min(1f, v)) * 255f);
	}
}
