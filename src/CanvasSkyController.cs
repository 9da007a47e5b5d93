/*
 * Drives the skybox material's _Tex, _Tint, _Exposure and _Rotation properties from an XML node, a
 * resource name or a loaded image. SetXml handles document data: it loads a cubemap resource named
 * by the node text, then applies whichever optional attributes are present through the setters.
 * LoadSkyUrlCoroutine builds a cubemap from a downloaded cross image, or from a local file if the
 * download fails. setImage builds one by resampling an equirectangular texture through
 * CreateCubemapTexture and Project, which both read the shared source field. Update swaps in a
 * flat texture whenever go is set.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;
using System.IO;
using System.Xml;

public class CanvasSkyController : MonoBehaviour
{
    public XmlNode skyXml;
    public string url;
    public string nameIt;
    public Material skyMaterial;
    public Vector2 scale;
    public Vector2 position;
    public int rotation;
	public Texture texture1;
	public Texture texture2;

	private Texture2D source;
    /// <summary>
    /// The default tint is half gray at half alpha, the same value that CanvasSkyStyle's Reset
    /// writes back.
    /// </summary>
    public Color tint = new Color(0.5f, 0.5f, 0.5f, 0.5f);
    public float exposure = 1.0f;
	/// <summary>
	/// Edge length in pixels of each face that setImage builds; at 256, each face makes 65,536
	/// Project calls.
	/// </summary>
	public int CubemapResolution = 256;

	/// <summary>
	/// One-shot trigger polled by Update: setting it true loads the resource named by nameIt on the
	/// next frame and clears itself, so it fires once per set.
	/// </summary>
	public bool go;

	void Start()
	{
        nameIt = "foo";
	}
	
	void Update()
	{
        if (go)
        {
            go = false;
			// The cast yields null when no Texture resource of that name exists, and that null is
			// then assigned to _Tex.
			texture2 = Resources.Load(nameIt) as Texture;
			skyMaterial.SetTexture("_Tex", texture2);
		}
	}

	// Converting equirectangular to cube
	private Vector3[][] faces = new Vector3[][]
	{
		new Vector3[] { new Vector3(+1.0f, +1.0f, -1.0f), new Vector3(+1.0f, +1.0f, +1.0f), new Vector3(+1.0f, -1.0f, -1.0f), new Vector3(+1.0f, -1.0f, +1.0f) },	
		new Vector3[] { new Vector3(-1.0f, +1.0f, +1.0f), new Vector3(-1.0f, +1.0f, -1.0f), new Vector3(-1.0f, -1.0f, +1.0f), new Vector3(-1.0f, -1.0f, -1.0f) },	
		new Vector3[] { new Vector3(-1.0f, +1.0f, +1.0f), new Vector3(+1.0f, +1.0f, +1.0f), new Vector3(-1.0f, +1.0f, -1.0f), new Vector3(+1.0f, +1.0f, -1.0f) },	
		new Vector3[] { new Vector3(-1.0f, -1.0f, -1.0f), new Vector3(+1.0f, -1.0f, -1.0f), new Vector3(-1.0f, -1.0f, +1.0f), new Vector3(+1.0f, -1.0f, +1.0f) },	
		new Vector3[] { new Vector3(-1.0f, +1.0f, -1.0f), new Vector3(+1.0f, +1.0f, -1.0f), new Vector3(-1.0f, -1.0f, -1.0f), new Vector3(+1.0f, -1.0f, -1.0f) },	
		new Vector3[] { new Vector3(+1.0f, +1.0f, +1.0f), new Vector3(-1.0f, +1.0f, +1.0f), new Vector3(+1.0f, -1.0f, +1.0f), new Vector3(-1.0f, -1.0f, +1.0f) }	
	};

	/// <summary>
	/// Samples one cube face into a resolution-by-resolution pixel array, using the four corners in
	/// faces indexed by the CubemapFace value: corners [0] to [1] form the first edge and [2] to
	/// [3] the second. Each pixel is the direction between matching points on the two edges,
	/// normalized and looked up in source by Project. The rows pass through a temporary Texture2D
	/// and come back as one flat array in GetPixels order.
	/// </summary>
	private Color[] CreateCubemapTexture(int resolution, CubemapFace face)
	{
		var texture = new Texture2D(resolution, resolution, TextureFormat.RGB24, false);
		// Per-column step along each edge: on face 0 at resolution 256 the first edge runs from
		// z=-1 to z=+1, so each step adds 2/256 ≈ 0.0078 to z.
		Vector3 stepX = (faces[(int)face][1] - faces[(int)face][0]) / resolution;
		Vector3 stepY = (faces[(int)face][3] - faces[(int)face][2]) / resolution;
		// t is the row's blend between the two edges; at resolution 256 it runs 0, 1/256 …
		// 255/256, so it stops one step short of the second edge, just as each row's points stop
		// one step short of the far corner.
		float step = 1.0f / resolution;
		float t = 0.0f;
		// One row buffer is reused for every row; SetPixels copies it into the texture before the
		// next row overwrites it.
		var pixels = new Color[resolution];

		for (int i = 0; i < resolution; i++)
		{
			// Both edge walkers restart at their first corner on every row.
			Vector3 point = faces[(int)face][0];
			Vector3 point2 = faces[(int)face][2];
			for (int j = 0; j < resolution; j++)
			{
				pixels[j] = Project(Vector3.Lerp(point, point2, t).normalized);
				point += stepX;
				point2 += stepY;
			}
			// Loop row i is written at y=i, and Texture2D rows count from the bottom, so row 0
			// becomes the bottom row of the face.
			texture.SetPixels(0, i, resolution, 1, pixels);
			t += step;
		}
		texture.wrapMode = TextureWrapMode.Clamp;
		texture.Apply();

		Color[] outputPixels = texture.GetPixels();
		// DestroyImmediate frees the temporary texture at once, because setImage creates six of
		// them in a single pass.
		DestroyImmediate(texture);
		return outputPixels;
	}


	/// <summary>
	/// Maps a unit direction to one source pixel: the longitude from Atan2 of z and x picks the
	/// column, and the angle from +Y picks the row. For example, on a 2048×1024 source a longitude
	/// of π/2 gives (0.25 + 0.5) × 2048 = 1536, and a direction straight up has angle 0, so y = 0
	/// and the row read is 1023, the top. source must be assigned and readable.
	/// </summary>
	private Color Project(Vector3 direction)
	{
		float longitude = Mathf.Atan2(direction.z, direction.x) + Mathf.Deg2Rad;
		float angle = Mathf.Acos(direction.y);
		int x = (int)((longitude / Mathf.PI * 0.5f + 0.5f) * source.width);
		// A longitude at π or beyond maps to x ≥ width, so x is clamped into the edge columns.
		if (x < 0)
		{
			x = 0;
		}
		if (x >= source.width)
		{
			x = source.width - 1;
		}
		int y = (int)(angle / Mathf.PI * source.height);
		if (y < 0)
		{
			y = 0;
		}
		if (y >= source.height)
		{
			y = source.height - 1;
		}
		// y is flipped because y counts down from the top while texture row 0 is the bottom.
		return source.GetPixel(x, source.height - y - 1);
	}


	/// <summary>
	/// Loads the equirectangular source, waits one frame, fills all six faces of a new cubemap
	/// through CreateCubemapTexture, and assigns it to _Tex. It only runs when started as a
	/// coroutine.
	/// </summary>
	private IEnumerator setImage() {
		source = Resources.Load("foo") as Texture2D;
		yield return null;
		var cubemap = new Cubemap(CubemapResolution, TextureFormat.RGBA32, false);
		for (int i = 0; i < 6; i++)
		{
			cubemap.SetPixels(CreateCubemapTexture(CubemapResolution, (CubemapFace)i), (CubemapFace)i);	
		}
		cubemap.Apply();
		// The cubemap has its pixels after Apply, and Cubemap does not derive from Texture2D, so
		// the FindObjectsOfType sweep below does not destroy it.
		DestroyImmediate(source);
		foreach (Texture2D texture in FindObjectsOfType<Texture2D>())
		{
			DestroyImmediate(texture);
		}
		skyMaterial.SetTexture("_Tex", cubemap);
	}

    /// <summary>
    /// Scale and position are only stored; unlike tint, exposure and rotation, they are never
    /// written to the material.
    /// </summary>
    public void SetScale(Vector2 inV)
    {
        scale = inV;
    }

    public void SetPosition(Vector2 inV)
    {
        position = inV;
    }

    public void SetTint(Color inC)
    {
        tint = inC;
        skyMaterial.SetColor("_Tint", tint);
    }

    public void SetExposure(float inF)
    {
        exposure = inF;
        skyMaterial.SetFloat("_Exposure", exposure);
    }

    public void SetRotation(int inF)
    {
        rotation = inF;
        skyMaterial.SetInt("_Rotation", rotation);
    }
    
    /// <summary>
    /// Treats the value as a Resources path to a cubemap; a missing resource, or one of another
    /// type, makes the cast yield null, which clears _Tex. The log lines report the size of the
    /// previous texture before it is replaced.
    /// </summary>
    public void SetUrl(string inS)
    {
        url = inS;
        Debug.Log("Set SkyURL to" + url);
        if (skyMaterial.GetTexture("_Tex")!=null)
        {
            Debug.Log("_Tex=="+skyMaterial.GetTexture("_Tex").width+","+skyMaterial.GetTexture("_Tex").height);
        }
        skyMaterial.SetTexture("_Tex", Resources.Load(url) as Cubemap);
    }

    /// <summary>
    /// Cuts a 4-by-3 cross image into six faces with edge width/4. GetPixels counts rows from the
    /// bottom, so the middle row holds -Z, -X, +Z and +X from left to right, with +Y above +Z and
    /// -Y below it. For example, a 1024×768 cross gives 256-pixel faces, and +X is read from x
    /// 768..1023, y 256..511. The texture must be readable and at least 3×size tall.
    /// </summary>
    public static Cubemap CubemapFromTexture2D(Texture2D texture)
    {
        int size = texture.width / 4;
        Cubemap cube = new Cubemap(size, TextureFormat.RGB24, false);

        cube.SetPixels(texture.GetPixels(2 * size, 2 * size, size, size), CubemapFace.PositiveY);
        cube.SetPixels(texture.GetPixels(3 * size,     size, size, size), CubemapFace.PositiveX);
        cube.SetPixels(texture.GetPixels(2 * size,     size, size, size), CubemapFace.PositiveZ);
        cube.SetPixels(texture.GetPixels(size,         size, size, size), CubemapFace.NegativeX);
        cube.SetPixels(texture.GetPixels(0,            size, size, size), CubemapFace.NegativeZ);
        cube.SetPixels(texture.GetPixels(2 * size,     0, size, size),     CubemapFace.NegativeY);

        cube.Apply();

        return cube;
    }

	IEnumerator LoadSkyUrlCoroutine(string path) {
		using(UnityWebRequest uwr = UnityWebRequestTexture.GetTexture(path))
        {


			yield return uwr.SendWebRequest();
			if (uwr.result != UnityWebRequest.Result.Success)
			{
				// On any request failure the path is retried as a local file; if no file exists
				// there, nothing changes and _Tex keeps its old texture.
				if (File.Exists(path))
				{
					byte[] byteArray = File.ReadAllBytes(path);
					// LoadImage replaces the 4x4 size with the decoded image's dimensions, so
					// tmp.width below is the image width.
					Texture2D tmp = new Texture2D(4, 4);
					tmp.LoadImage(byteArray);
                    Debug.Log("tmp="+tmp.width);
					var cube = new Cubemap(tmp.width, TextureFormat.RGB24, false);
					// Copies the image into element 5 of the cube, so only that one face gets
					// pixels, and the cube edge equals the image width.
					Graphics.ConvertTexture(tmp, 0,cube,5);					
					skyMaterial.SetTexture("_Tex", cube);
				}
			}
			else
			{
				// A successful download is treated as a cross layout and split by
				// CubemapFromTexture2D.
				Cubemap cube = CubemapFromTexture2D(DownloadHandlerTexture.GetContent(uwr));
				if (cube.dimension != UnityEngine.Rendering.TextureDimension.Cube) cube.dimension = UnityEngine.Rendering.TextureDimension.Cube;
				skyMaterial.SetTexture("_Tex", cube);
			}
		}
    }


    
    /// <summary>
    /// Takes a sky node: its inner text names the cubemap resource, and each optional attribute is
    /// parsed only if present, so an absent one leaves the current value as it is. The node must
    /// have an Attributes collection, as element nodes do.
    /// </summary>
    public void SetXml(XmlNode inNode)
    {
        skyXml = inNode;
        SetUrl(skyXml.InnerText);

        if (skyXml.Attributes.GetNamedItem("scale") != null)
        {
            SetScale(Common.StringToVector2(skyXml.Attributes.GetNamedItem("scale").Value));
        }

        if (skyXml.Attributes.GetNamedItem("position") != null)
        {
            SetPosition(Common.StringToVector2(skyXml.Attributes.GetNamedItem("position").Value));
        }

        if (skyXml.Attributes.GetNamedItem("color") != null)
        {
            SetTint(Common.StringToColor(skyXml.Attributes.GetNamedItem("color").Value));
        }

        if (skyXml.Attributes.GetNamedItem("exposure") != null)
        {
            SetExposure(Common.StringToFloat(skyXml.Attributes.GetNamedItem("exposure").Value));
        }

        if (skyXml.Attributes.GetNamedItem("rotation") != null)
        {
            SetRotation(Common.StringToInt(skyXml.Attributes.GetNamedItem("rotation").Value));
        }
    }

}
