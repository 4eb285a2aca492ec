// Stand-in for the engine's textures, cameras, renderers and sound. Nothing is drawn or played:
// each part keeps its state, and textures read and write real PNG data.
using System.Collections.Generic;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine {

	public enum TextureFormat { RGB24 = 3, RGBA32 = 4 }

	public class Texture2D : Object {
		Color[] pixels;

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D (int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}

		public Color GetPixel (int x, int y) {
			return pixels [Mathf.Clamp (x, 0, width - 1) + Mathf.Clamp (y, 0, height - 1) * width];
		}

		public void SetPixel (int x, int y, Color color) {
			pixels [x + y * width] = color;
		}

		public void ReadPixels (Rect source, int destX, int destY) {
			// With no active render texture this throws; Unity then reads from the screen instead.
			RenderTexture from = RenderTexture.active;
			for (int y = 0; y < (int)source.height; y++) {
				for (int x = 0; x < (int)source.width; x++)
					SetPixel (destX + x, destY + y, from.pixels [(int)source.x + x + ((int)source.y + y) * from.width]);
			}
		}

		// Rows run bottom up here and top down in the image file.
		public bool LoadImage (byte[] data) {
			ImageResult image;
			try {
				image = ImageResult.FromMemory (data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
			} catch {
				return false;
			}
			width = image.Width;
			height = image.Height;
			pixels = new Color[width * height];
			for (int i = 0; i < pixels.Length; i++) {
				int p = (i % width + (height - 1 - i / width) * width) * 4;
				pixels [i] = new Color (image.Data [p] / 255f, image.Data [p + 1] / 255f, image.Data [p + 2] / 255f, image.Data [p + 3] / 255f);
			}
			return true;
		}

		public byte[] EncodeToPNG () {
			var data = new byte[width * height * 4];
			for (int i = 0; i < pixels.Length; i++) {
				Color c = pixels [i % width + (height - 1 - i / width) * width];
				data [i * 4] = (byte)(Mathf.Clamp01 (c.r) * 255);
				data [i * 4 + 1] = (byte)(Mathf.Clamp01 (c.g) * 255);
				data [i * 4 + 2] = (byte)(Mathf.Clamp01 (c.b) * 255);
				data [i * 4 + 3] = (byte)(Mathf.Clamp01 (c.a) * 255);
			}
			var stream = new MemoryStream ();
			new ImageWriter ().WritePng (data, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
			return stream.ToArray ();
		}
	}

	public class RenderTexture : Object {
		public static RenderTexture active;

		internal Color[] pixels;
		public int width, height;

		public RenderTexture (int width, int height, int depth) {
			this.width = width;
			this.height = height;
			pixels = new Color[width * height];
		}
	}

	public class Sprite : Object {
		public Texture2D texture;

		public static Sprite Create (Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { texture = texture };
		}
	}

	public class Camera : Behaviour {
		public float aspect = 1;
		public RenderTexture targetTexture;

		public static Camera main {
			get {
				// Unity gives the first enabled camera tagged MainCamera; this one ignores enabled
				// and takes the first active object so tagged.
				GameObject go = Engine.objects.Find (o => o.inScene && o.tag == "MainCamera" && o.activeInHierarchy);
				return go ? go.GetComponent<Camera> () : null;
			}
		}

		// There is no renderer: the target keeps what it holds.
		public void Render () {
		}
	}

	public class Animator : Behaviour {
		Dictionary<string, float> parameters = new Dictionary<string, float> ();

		public void SetBool (string name, bool value) {
			parameters [name] = value ? 1 : 0;
		}

		public void SetFloat (string name, float value) {
			parameters [name] = value;
		}

		public float GetFloat (string name) {
			return parameters.GetValueOrDefault (name);
		}

		internal override Component Copy () {
			var copy = (Animator)base.Copy ();
			copy.parameters = new Dictionary<string, float> (parameters);
			return copy;
		}
	}

	public static class Shader {
		static Dictionary<string, int> ids = new Dictionary<string, int> ();

		public static int PropertyToID (string name) {
			if (!ids.ContainsKey (name))
				ids [name] = ids.Count + 1;
			return ids [name];
		}
	}

	public class Material : Object {
		Dictionary<int, Color> colors = new Dictionary<int, Color> ();

		public Color GetColor (int id) {
			return colors.GetValueOrDefault (id, Color.white);
		}

		public void SetColor (int id, Color color) {
			colors [id] = color;
		}
	}

	public class Renderer : Component {
		public int sortingOrder;
	}

	public class SkinnedMeshRenderer : Renderer {
		public Material[] sharedMaterials;
	}

	public class TrailRenderer : Renderer {
		public float time = 5;
	}

	public class ParticleSystem : Component {
		public int particleCount;

		public void Emit (int count) {
			// The count only grows, as particles never expire here.
			particleCount += count;
		}
	}

	public class Collider2D : Behaviour {
	}

	public class AudioSource : Behaviour {
		public void Play () {
			Debug.Log ("AudioSource.Play: " + name);
		}
	}
}

namespace UnityEngine.Audio {

	public class AudioMixer : Object {
		Dictionary<string, float> values = new Dictionary<string, float> ();

		public bool SetFloat (string name, float value) {
			// Any name is stored and true returned; Unity returns false for a name that is not an
			// exposed parameter.
			values [name] = value;
			return true;
		}

		public bool GetFloat (string name, out float value) {
			return values.TryGetValue (name, out value);
		}
	}
}

namespace UnityEngine.SceneManagement {

	// The scripts import this namespace but call nothing in it.
	public static class SceneManager {
	}
}
