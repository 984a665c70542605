// Stand-in for the Unity engine, not its code: colours, particles, animation, sound and meshes, with no renderer,
// animation system or audio output behind them.
namespace UnityEngine;

public record struct Color(float r, float g, float b, float a = 1) {
	public static Color red => new Color(1, 0, 0);
}

public class Material {
	public Color color;
}

public class Renderer : Component {
	public Material material = new Material();
}

public class ParticleSystem : Component {
	// Plays once added, as play on awake starts it before Start.
	public bool playOnAwake = true, isPlaying = true;
	public void Play(bool withChildren) => isPlaying = true;
	public void Stop() => isPlaying = false;
}

public class AnimationClip : Object {}

public class AudioClip : Object {}

// Counts as playing once told to play.
public class Animation : Component {
	string playing;
	public bool isPlaying => playing != null;
	public bool IsPlaying(string name) => name == playing;
	public void Play(string animation) => playing = animation;
	public void CrossFade(string animation) => playing = animation;
}

public class AudioSource : Component {
	public AudioClip clip;
	public bool loop, isPlaying;
	public void Play() => isPlaying = true;
}

public class Mesh : Object {
	public Vector3[] vertices;
	public int[] triangles;
	public Vector2[] uv, uv2;
}
