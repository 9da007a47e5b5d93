/*
 * Pulls an image off the system clipboard in two ways and shows it in UI RawImages.
 * ClipboardImage.Copy reads raw pixels through a native plugin and turns them into a texture.
 * ClipboardTest instead uses a file handshake: it deletes the old PNG, writes a trigger file,
 * waits for the trigger to vanish and a new PNG to appear, then loads that PNG. Start loads
 * whatever PNG is already on disk and grabs a screenshot, and Update starts the handshake on
 * Command+V or when doIt is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;
using UnityEngine.Experimental.Rendering;
using UnityEngine.Networking;
using UnityEngine.UI;

public static class ClipboardImage
{
	[DllImport( "UnityClipboard" )]
	private static extern bool Open();

	[DllImport( "UnityClipboard" )]
	private static extern int Width();

	[DllImport( "UnityClipboard" )]
	private static extern int Height();

	[DllImport( "UnityClipboard" )]
	private static extern int BitsPerPixel();

	[DllImport( "UnityClipboard" )]
	private static extern IntPtr Read();

	/// <summary>
	/// Returns a new clamp-wrapped sRGB RGBA texture of the clipboard image. It returns null when
	/// Open reports failure, or when any step throws, after logging the exception.
	/// </summary>
	public static Texture2D Copy()
	{
		try
		{
			if ( Open() == false )
			{
				return null;
			}

			int width = Width();
			int height = Height();
			// Depth comes in bits, so 24 gives 3 bytes and 32 gives 4; the loops below add row
			// padding only for 3 and read an alpha byte only for 4.
			int bytesPerPixel = BitsPerPixel() / 8;
			IntPtr dataPtr = Read();

			var texture = new Texture2D( width, height, GraphicsFormat.R8G8B8A8_SRGB, 0, TextureCreationFlags.None );
			texture.wrapMode = TextureWrapMode.Clamp;

			var data = new byte[width * height * bytesPerPixel];
			if ( bytesPerPixel == 3 )
			{
				// Rows are padded to a multiple of four bytes, which is width % 4 bytes after each row.
				// For width 10, 2 bytes are skipped after each 30-byte row; for width 8, none.
				int padding = width % 4;

				int offset = 0;
				bool shouldPad = false;
				int bytesPerScanline = ( width * bytesPerPixel );
				// shouldPad is set after the last byte of each scanline, so the skip happens just
				// before the first byte of the next row. For width 10, after i = 29 the next read
				// is at offset 32, not 30.
				for ( int i = 0; i < data.Length; i++ )
				{
					if ( shouldPad )
					{
						offset += padding;
					}

					data[i] = Marshal.ReadByte( dataPtr, offset++ );
					shouldPad = ( i + 1 ) % bytesPerScanline == 0;
				}
			}
			else
			{
				Marshal.Copy( dataPtr, data, 0, ( width * height * bytesPerPixel ) );
			}

			var colors = new Color32[width * height];
			int index = 0;
			// Source rows are walked from last to first while colors fills from index 0, so the
			// vertical order is reversed, since SetPixels32 treats index 0 as the bottom row. Each
			// pixel's bytes are blue, green, red, then alpha when there are 4.
			for ( int y = height - 1; y >= 0; y-- )
			{
				for ( int x = 0; x < width; x++ )
				{
					int pixelOffset = ( y * width + x ) * bytesPerPixel;
					byte blue = data[pixelOffset];
					byte green = data[pixelOffset + 1];
					byte red = data[pixelOffset + 2];
					// Three-byte pixels carry no alpha and come out fully opaque.
					byte alpha = ( bytesPerPixel == 4 ) ? data[pixelOffset + 3] : ( byte )255;
					colors[index] = new Color32( red, green, blue, alpha );
					index++;
				}
			}

			texture.SetPixels32( colors );
			// Apply uploads the new pixels to the GPU; until then the texture draws without them.
			texture.Apply();

			return texture;
		}
		catch ( Exception exception )
		{
			Debug.LogError( string.Format( "Can't past image from clipboard {0}", exception ) );
		}

		return null;
	}
}

public class ClipboardTest : MonoBehaviour
{
	public RawImage clipboardTextureImage;
	public RawImage screenshotTextureImage;
	public RawImage testTextureImage;
	public Texture2D fileTexture;

	/// <summary>
	/// Set from the inspector or by Command+V; Update clears it and starts one clipboard fetch each
	/// time it is set.
	/// </summary>
	public bool doIt = false;

	// Start is called before the first frame update
	private void Start()
	{
		// Shows the PNG left from an earlier fetch, if any, without running the handshake.
		StartCoroutine( GetLastClipboardImage() );
		screenshotTextureImage.texture = ScreenCapture.CaptureScreenshotAsTexture();
	}

	// Update is called once per frame
	private void Update()
	{
		if ( Input.GetKeyDown( KeyCode.V ) )
		{
			if ( Input.GetKey( KeyCode.LeftCommand ) || Input.GetKey( KeyCode.RightCommand ) )
				doIt = true;
		}
		if ( doIt )
		{
			doIt = false;
			StartCoroutine( GetClipboardImage() );
		}
	}
	private IEnumerator GetLastClipboardImage()
	{
		fileTexture = new Texture2D( 2, 2 );
		string url = "/Users/bramevik/AI/clipboard/clipboard.png";
		var uri = new Uri( url );

		// The path is requested as a file URI; if that fails but the file exists, its bytes are
		// decoded directly. Either way the RawImage is sized to the texture's pixel dimensions.
		using ( UnityWebRequest uwr = UnityWebRequestTexture.GetTexture( uri ) )
		{
			yield return null;
			yield return uwr.SendWebRequest();
			if ( uwr.result != UnityWebRequest.Result.Success )
			{
				if ( File.Exists( url ) )
				{
					Debug.Log( "AA" );
					fileTexture.LoadImage( File.ReadAllBytes( url ) );
					clipboardTextureImage.texture = fileTexture;
					clipboardTextureImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( clipboardTextureImage.texture.width, clipboardTextureImage.texture.height );
				}
			}
			else
			{
				Debug.Log( "BB" );
				clipboardTextureImage.texture = DownloadHandlerTexture.GetContent( uwr );
				clipboardTextureImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( clipboardTextureImage.texture.width, clipboardTextureImage.texture.height );
			}
		}
		Debug.Log( "HERE WE END" );
	}

	private IEnumerator GetClipboardImage()
	{
		fileTexture = new Texture2D( 2, 2 );
		string url = "/Users/bramevik/AI/clipboard/clipboard.png";
		string trigger = "/Users/bramevik/AI/clipboard/trigger.txt";

		// Removing the old PNG first means the later existence check can only succeed on a new
		// one.
		File.Delete( url );
		while ( File.Exists( url ) )
		{
			yield return null;
			Debug.Log( "Waiting for delete" );
		}

		// Nothing in this class deletes the trigger, so the loop below waits, with no timeout,
		// until something else removes it.
		File.WriteAllText( trigger, "HI" );

		while ( File.Exists( trigger ) )
		{
			Debug.Log( "Waiting for trigger to delete" );
			yield return null;
		}

		while ( File.Exists( url ) == false )
		{
			Debug.Log( "Waiting for clipboard png to be made" );
			yield return null;
		}
		yield return null;
		var uri = new Uri( url );

		using ( UnityWebRequest uwr = UnityWebRequestTexture.GetTexture( uri ) )
		{
			yield return null;
			yield return uwr.SendWebRequest();
			if ( uwr.result != UnityWebRequest.Result.Success )
			{
				if ( File.Exists( url ) )
				{
					Debug.Log( "AA" );
					fileTexture.LoadImage( File.ReadAllBytes( url ) );
					clipboardTextureImage.texture = fileTexture;
					clipboardTextureImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( clipboardTextureImage.texture.width, clipboardTextureImage.texture.height );
				}
			}
			else
			{
				Debug.Log( "BB" );
				clipboardTextureImage.texture = DownloadHandlerTexture.GetContent( uwr );
				clipboardTextureImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( clipboardTextureImage.texture.width, clipboardTextureImage.texture.height );
			}
		}
		Debug.Log( "HERE WE END" );
	}

	private Texture2D MakeCanvas( int width, int height, Color color )
	{
		// Row-major fill where index x + width * y is pixel (x, y); 100 by 100 gives 10000
		// entries.
		var cols = new Color[width * height];
		for ( var y = 0; y < height; y++ )
			for ( var x = 0; x < width; x++ )
				cols[x + width * y] = color;

		var result = new Texture2D( width, height );
		result.SetPixels( cols );
		result.Apply();

		return result;
	}

	private IEnumerator LoadImgCoroutine()
	{
		testTextureImage.texture = MakeCanvas( 100, 100, Color.black );
		int width = 100, height = 100;
		string url = "/Users/bramevik/AI/clipboard/clipboard.png";
		// This local hides the field of the same name, so the component's fileTexture is untouched
		// here.
		var fileTexture = new Texture2D( width, height );
		MakeCanvas( 500, 800, Color.green );
		using ( UnityWebRequest uwr = UnityWebRequestTexture.GetTexture( url ) )
		{
			yield return uwr.SendWebRequest();
			if ( uwr.result != UnityWebRequest.Result.Success )
			{
				if ( File.Exists( url ) )
				{
					fileTexture.LoadImage( File.ReadAllBytes( url ) );
				}
			}
			else
			{
				fileTexture = DownloadHandlerTexture.GetContent( uwr );
			}
			testTextureImage.texture = fileTexture;
			testTextureImage.transform.GetComponent<RectTransform>().sizeDelta = new Vector2( fileTexture.width, fileTexture.height );
		}
	}
}
